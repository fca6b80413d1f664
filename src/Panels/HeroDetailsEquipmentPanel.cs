/*
 * Shows a hero's equipment in six slots, one per category, where slot i of equippedItemsPanels
 * matches uiCategories[i]. SetCurrentHero clears every slot and places each non-default item in
 * its category's slot. It then grays any empty slot for which the quest inventory holds nothing
 * equippable. Clicking a slot opens equipmentListDlg filtered to that slot's category. Picking an
 * entry hides the dialog, equips or unequips the item on the hero, and asks the parent scene to
 * refresh with that hero.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Scenes;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    // XQ: J #5(2/2)
    public class HeroDetailsEquipmentPanel : BaseUI
    {
        private HeroesManagementScene parentScene;
        private Hero currentHero;
        private List<GameCardEquipment> items;
        private XQConsts.HeroesModes mode;

        public List<ItemSelectableIconPanel> equippedItemsPanels;
        public EquipmentDatabase iconsDb;
        public EquipmentInventoryListPanel equipmentListDlg;
        /// <summary>
        /// This order must match the order of equippedItemsPanels, because the index is used in
        /// both directions: category to slot and slot to category.
        /// </summary>
        private XQConsts.EquipCategories[] uiCategories = { XQConsts.EquipCategories.Weapon, XQConsts.EquipCategories.Armor,
            XQConsts.EquipCategories.Shield, XQConsts.EquipCategories.Helmet, XQConsts.EquipCategories.Belt,
            XQConsts.EquipCategories.Accessories };

        /// <summary>
        /// Make the parent window aware of the details dialog, so it doesn't allow
        /// switching between heroes while the dialog is on.
        /// </summary>
        public bool IsDialogOpen()
        {
            // The parent checks this to block switching heroes while the item list is open.
            return (equipmentListDlg != null && equipmentListDlg.IsOpen);
        }


        private void Awake()
        {
            InitGUI();
        }


        /// <summary>
        /// Runs once from Awake, so each handler is subscribed a single time. Both
        /// equippedItemsPanels and equipmentListDlg must already be assigned, because this is
        /// outside any try block.
        /// </summary>
        private void InitGUI()
        {
            for (int i = 0; i < equippedItemsPanels.Count; i++)
            {
                equippedItemsPanels[i].OnItemButtonClicked += EquippedItem_OnItemButtonClicked;
            }

            equipmentListDlg.OnItemSelected += EquipmentListDlg_OnItemSelected1;
        }


        public void SetCurrentHero(HeroesManagementScene parentScene, Hero hero, XQConsts.HeroesModes mode)
        {
            try
            {
                this.parentScene = parentScene;
                currentHero = hero;
                this.mode = mode;

                // Reset every slot first, so nothing from the previously shown hero stays visible
                // or grayed.
                for (int i = 0; i < equippedItemsPanels.Count; i++)
                {
                    equippedItemsPanels[i].SetCurrentItem(null, i);
                    equippedItemsPanels[i].IsGrayed = false;
                    // XQ: #47, #48
                    equippedItemsPanels[i].DisplayEquipmentText(false, false);
                    //XQ: #57
                    equippedItemsPanels[i].DisplayCategory();
                }

                for (int i = 0; i < hero.Equipments.Count; i++)
                {
                    GameCardEquipment item = hero.Equipments[i];
                    // Hero-default items are not shown. Their slot stays empty and gets the gray
                    // check below.
                    if (!item.IsHeroDefault)
                    {
                        // A category missing from uiCategories maps to slot 0.
                        int categoryIndex = GetEquippedCategoryIndex(item.EquipmentCategory);
                        equippedItemsPanels[categoryIndex].SetCurrentItem(item, categoryIndex);

                        var iconImage = iconsDb.GetByImageName(item.GetImageFileNameNoPath()); //XQ: #48
                        // If no icon matches the image name, a null sprite is passed.
                        equippedItemsPanels[categoryIndex].DisplayIcon(iconImage == null ? null : iconImage.Icon, false);
                    }
                }

                // Only empty slots are checked. A slot is grayed with its text shown when
                // CardsHelper finds no equipment of that category the hero can take in this mode.
                // This loop indexes uiCategories by slot, so the panel count must not exceed six.
                for (int i = 0; i < equippedItemsPanels.Count; i++)
                {
                    if (equippedItemsPanels[i].Item == null)
                    {
                        var category = uiCategories[i];
                        List<GameCardEquipment> list = CardsHelper.GetEquippableEquipments(XQContext.Slot.QuestStatus.Equipments, mode, hero, category);
                        
                        //XQ: #35
                        if (list.Count == 0)
                        {
                            equippedItemsPanels[i].IsGrayed = true;
                            equippedItemsPanels[i].DisplayEquipmentText(true, false); //XQ: #47, #48
                        }
                        else
                        {
                            equippedItemsPanels[i].IsGrayed = false;
                            equippedItemsPanels[i].DisplayEquipmentText(false, false); //XQ: #47, #48
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }


        private int GetEquippedCategoryIndex(XQConsts.EquipCategories category)
        {
            for (int i = 0; i < uiCategories.Length; i++)
            {
                if (uiCategories[i] == category) { return i; }
            }

            return 0; // Should not happen.
        }


        /// <summary>
        /// Each slot was given its own index in SetCurrentHero, and here that index picks the
        /// category that filters the list dialog.
        /// </summary>
        private void EquippedItem_OnItemButtonClicked(GameCard item, int itemIdx)
        {
            try
            {
                equipmentListDlg.Initialize(mode, currentHero, uiCategories[itemIdx]);
                equipmentListDlg.Show();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }


        /// <summary>
        /// isEquippedItem chooses the action: an already equipped item is removed, and any other
        /// item is equipped.
        /// </summary>
        private void EquipmentListDlg_OnItemSelected1(GameCardEquipment item, int itemIdx, bool isEquippedItem)
        {
            try
            {
                equipmentListDlg.Hide();

                if (isEquippedItem)
                {
                    UnequipItem(item, itemIdx);
                }
                else
                {
                    EquipItem(item, itemIdx);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }


        /// <summary>
        /// The cast requires equipment cards. After the hero changes, the parent scene is refreshed
        /// so every panel shows the new state.
        /// </summary>
        private void EquipItem(GameCard item, int itemIdx)
        {
            GameCardEquipment equipment = (GameCardEquipment)item;
            currentHero.EquipItem(equipment, true);
            parentScene.RefreshData(currentHero);
        }


        private void UnequipItem(GameCard item, int itemIdx)
        {
            GameCardEquipment equipment = (GameCardEquipment)item;
            currentHero.UnequipItem(equipment);
            parentScene.RefreshData(currentHero);
        }
    }
}
