/*
 * Inventory window for one hero during play. The list panel shows the hero's items, selecting one
 * loads it into the details panel, and the details buttons drop, use or pass the item through
 * GameScene. After a use or a successful drop, the list is rebuilt from the same items list and
 * the first item is selected again. All handlers act on currentHero, which is set by
 * SetCurrentHero.
 */
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Items;
using System;
using System.Collections.Generic;

namespace Zenvodor.XQuest1.Panels
{
    public class GameInventoryPanel : BaseUIWindow
    {
        private Hero currentHero;
        private List<GameCardItem> items;
        public ItemListPanel listPanel;
        public ItemDetailsPanel detailsPanel;
        /// <summary>
        /// Event wiring runs only in play mode.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (UnityEngine.Application.isPlaying)
            {
                this.InitGUI();
            }
        }

        private void InitGUI()
        {
            this.listPanel.SetMode(ItemListPanel.ItemsListTypes.Inventory);
            this.listPanel.OnItemSelected += ListPanel_OnItemSelected;
            // Double-left means drop, double-right means use, and the single button means pass.
            this.detailsPanel.ButtonDoubleLeftClicked += DetailsPanel_ButtonDropClicked;
            this.detailsPanel.ButtonDoubleRightClicked += DetailsPanel_ButtonUseClicked;
            this.detailsPanel.ButtonSingleClicked += DetailsPanel_ButtonPassClicked;
            this.detailsPanel.SetCurrentMode(XQConsts.ItemDetailsModes.GameConsumables, XQConsts.HeroesModes.Game);
            this.detailsPanel.SetCurrentItem(null, 0);
        }

        /// <summary>
        /// A null hero gets an empty list, so the list panel still has something to show.
        /// </summary>
        public void SetCurrentHero(Hero hero)
        {
            try
            {
                this.currentHero = hero;

                if (hero != null)
                {
                    this.items = hero.Items;
                }
                else
                {
                    this.items = new List<GameCardItem>();
                }

                this.listPanel.SetItems(this.items);
                this.listPanel.SelectFirstItem();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Hero and mode are passed to the details panel again before the item, each time a row is
        /// selected.
        /// </summary>
        private void ListPanel_OnItemSelected(GameCardItem item, int itemIdx)
        {
            try
            {
                this.detailsPanel.SetCurrentHero(this.currentHero);
                this.detailsPanel.SetCurrentMode(XQConsts.ItemDetailsModes.GameConsumables, XQConsts.HeroesModes.Game);
                this.detailsPanel.SetCurrentItem(item, itemIdx);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Errors from using or dropping go to GameScene.HandleException; the other handlers only
        /// log their errors.
        /// </summary>
        private void DetailsPanel_ButtonUseClicked(GameCard item, int itemIdx)
        {
            try
            {
                GameScene.Instance.UseItemOnTarget(this.currentHero, (GameCardItem)item);
                this.listPanel.SetItems(this.items);
                this.listPanel.SelectFirstItem();
            }
            catch (Exception ex)
            {
                GameScene.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// The item leaves this list only when GameScene reports that the drop succeeded.
        /// </summary>
        private void DetailsPanel_ButtonDropClicked(GameCard item, int itemIdx)
        {
            try
            {
                if (GameScene.Instance.DropCharacterItem(this.currentHero, (GameCardItem)item))
                {
                    this.items.Remove((GameCardItem)item);
                    this.listPanel.SetItems(this.items);
                    this.listPanel.SelectFirstItem();
                }
            }
            catch (Exception ex)
            {
                GameScene.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// The window hides only when HighlightItemTargets returns true; otherwise it stays open.
        /// </summary>
        private void DetailsPanel_ButtonPassClicked(GameCard item, int itemIdx, XQConsts.ItemDetailsModes detailsMode)
        {
            try
            {
                if (GameScene.Instance.HighlightItemTargets(this.currentHero, (GameCardItem)item))
                {
                    this.Hide();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }
    }
}
