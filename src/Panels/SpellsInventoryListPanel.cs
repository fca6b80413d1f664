/*
 * Fills a horizontal grid with one spell details panel per spell of a hero and scrolls to a chosen
 * spell. Initialize stores the mode, the hero and the preselected spell, activates the panel and
 * rebuilds the grid. In game mode it lists the hero's castable spells; otherwise it lists all of
 * the hero's spells. Each cell's cast click is passed on as OnSpellCastClicked, and after a short
 * delay a coroutine shifts the grid so the preselected spell's cell comes into view.
 */
namespace Zenvodor.XQuest1.Panels
{
    using Assets.Scripts.Engine;
    using Zenvodor.XQuest1.Common;
    using Zenvodor.XQuest1.Domain.Cards;
    using Zenvodor.XQuest1.Items;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class SpellsInventoryListPanel : BaseUIWindow
    {
        public GameObject GridItems;
        public GameObject ItemDetailsPrefab;
        private XQConsts.HeroesModes mode;
        private Hero hero;
        private GameCardSpell selectedSpell;
        public SpellsDatabase iconsDb;
        private List<GameCardSpell> items;
        private List<SpellDetailsPanel> itemsPanels;
        /// <summary>
        /// Cell width and gap in grid units; SelectCurrentSpell uses their sum, 460, as the step
        /// from one cell to the next.
        /// </summary>
        private const int CELL_WIDTH = 430;
        private const int CELL_SPACING = 30;

        public event OnSpellCastClickedDelegate OnSpellCastClicked;

        public void Initialize(XQConsts.HeroesModes mode, Hero hero, GameCardSpell selectedSpell)
        {
            this.mode = mode;
            this.hero = hero;
            this.selectedSpell = selectedSpell;
            base.gameObject.SetActive(true);
            this.LoadItem();
        }

        private void LoadItem()
        {
            try
            {
                if (this.mode == XQConsts.HeroesModes.Game)
                {
                    this.items = this.hero.GetCastableSpells(true);
                }
                else
                {
                    this.items = GameCardSpellHelper.GetHeroSpells(this.hero);
                }
                // Old cells are destroyed first, so calling Initialize again replaces the panels
                // instead of adding to them.
                UIHelper.DestroyChildren(this.GridItems.transform);
                int selectedIdx = -1;
                this.itemsPanels = new List<SpellDetailsPanel>();
                for (int i = 0; i < this.items.Count; i++)
                {
                    GameCardSpell item = this.items[i];
                    SpellDetailsPanel component = UnityEngine.Object.Instantiate<GameObject>(this.ItemDetailsPrefab).GetComponent<SpellDetailsPanel>();
                    // The mode must be set before the item, because SetCurrentItem reads it for
                    // the header and the cast button; only game mode shows cast buttons.
                    component.SetCurrentMode(this.mode != XQConsts.HeroesModes.Game ? SpellDetailsPanel.SpellDetailsModes.HeroManagement : SpellDetailsPanel.SpellDetailsModes.GameHeroSpell);
                    component.SetCurrentItem(item, i);
                    component.ButtonCastClicked += new SpellDetailsPanel.ButtonCastClickedDelegate(this.ItemDetails_ButtonCastClicked);
                    component.transform.SetParent(this.GridItems.transform);
                    // The scale is reset after SetParent, which by default keeps the world
                    // transform and can leave a local scale other than 1.
                    component.transform.localScale = new Vector3(1f, 1f, 1f);
                    this.itemsPanels.Add(component);
                    // Spells are matched by SpellType, not by reference, and if several match, the
                    // last index wins. With no match, selectedIdx stays -1 and the grid is not
                    // moved.
                    if ((this.selectedSpell != null) && (this.items[i].SpellType == this.selectedSpell.SpellType))
                    {
                        selectedIdx = i;
                    }
                }
                base.StartCoroutine(this.SelectCurrentSpell(selectedIdx));
            }
            catch (Exception exception)
            {
                LogHelper.LogException(exception);
            }
        }

        private IEnumerator SelectCurrentSpell(int selectedIdx)
        {
            // Waits 0.05 s, so the position is set some frames after the cells were added.
            yield return new WaitForSeconds(0.05f);
            if (selectedIdx >= 0)
            {
                // Example: selectedIdx 2 gives x = -215 - 460 * 2 = -1135; 215 is half of
                // CELL_WIDTH.
                int x = -215 - (CELL_WIDTH + CELL_SPACING) * selectedIdx;
                this.GridItems.transform.localPosition = new Vector3((float) x, this.GridItems.transform.localPosition.y, 0f);
            }
        }

        private void ItemDetails_ButtonCastClicked(GameCardSpell item)
        {
            if (this.OnSpellCastClicked != null)
            {
                this.OnSpellCastClicked(item);
            }
        }

        public delegate void OnSpellCastClickedDelegate(GameCardSpell item);
    }
}
