/*
 * Lists the equipment a hero can put into one equipment category, with the hero's current item of
 * that category first. Initialize stores the mode, hero and category and builds the grid at once.
 * The source is the dungeon equipment in Game mode and the quest equipment otherwise, filtered by
 * CardsHelper. The currently equipped item, if any, is placed at index 0 and shown in equipped
 * mode, and all other rows use inventory mode. Row clicks are forwarded with a flag that tells
 * whether the equipped item was chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Items;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Engine;

/* ===========================================================================
 * EquipmentInventoryListPanel
 * ---------------------------------------------------------------------------
 * 
 * Log of modifications:
 *  - 2017-09-04 Creada versión 1.6 (XQ4.2)
 *  - 2017-10-10 Actualizada versión 1.8 (XQ4.3)
 *   
 * ===========================================================================*/
namespace Zenvodor.XQuest1.Panels
{
    public class EquipmentInventoryListPanel : BaseUIWindow
    {
        /// <summary>
        /// isEquippedItem is true only for the row shown in equipped mode, which is index 0 when
        /// the hero has an item of the category.
        /// </summary>
        public delegate void OnItemSelectedDelegate(GameCardEquipment item, int itemIdx, bool isEquippedItem);

        private OnItemSelectedDelegate onItemSelected;


        /// <summary>
        /// Compare-and-swap loop: each add or remove retries until it applies to the delegate value
        /// it read.
        /// </summary>
        public event OnItemSelectedDelegate OnItemSelected
        {
            add
            {
                OnItemSelectedDelegate tmp = onItemSelected;
                OnItemSelectedDelegate comparand;
                do
                {
                    comparand = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange<OnItemSelectedDelegate>(ref onItemSelected, comparand + value, comparand);
                } while ((object)tmp != (object)comparand);
            }
            remove
            {
                OnItemSelectedDelegate tmp = onItemSelected;
                OnItemSelectedDelegate comparand;
                do
                {
                    comparand = tmp;
                    tmp = System.Threading.Interlocked.CompareExchange<OnItemSelectedDelegate>(ref onItemSelected, comparand - value, comparand);
                } while ((object)tmp != (object)comparand);
            }
        }

        private XQConsts.HeroesModes mode;
        private Hero hero;
        private XQConsts.EquipCategories equipCategory;

        private List<GameCardEquipment> items;
        private List<ItemDetailsPanel> itemsPanels;
        
        public GameObject GridItems;
        public GameObject ItemDetailsPrefab;
        public EquipmentDatabase iconsDb;
        
        /// <summary>
        /// The fields must be set before LoadItem, which reads all three.
        /// </summary>
        public void Initialize(XQConsts.HeroesModes mode, Hero hero, XQConsts.EquipCategories equipCategory)
        {
            this.mode = mode;
            this.hero = hero;
            this.equipCategory = equipCategory;

            LoadItem();
        }

        private void LoadItem()
        {
            try
            {
                if (mode == XQConsts.HeroesModes.Game)
                    this.items = CardsHelper.GetEquippableEquipments(XQContext.Slot.QuestStatus.PlayingDungeonStatus.Equipments, mode, hero, this.equipCategory);
                else
                    this.items = CardsHelper.GetEquippableEquipments(XQContext.Slot.QuestStatus.Equipments, mode, hero, equipCategory);

                // Only the first equipped item of the category is taken; if the hero has none, the
                // list keeps the filtered items only.
                GameCardEquipment equippedItem = hero.Equipments
                                .Where(x => x.EquipmentCategory == equipCategory)
                                .FirstOrDefault();

                // insert equipped item at first index (if any)
                if (equippedItem != null)
                    this.items.Insert(0, equippedItem);

                // remove all child game objects
                UIHelper.DestroyChildren(GridItems.transform);

                // prepare lists
                this.itemsPanels = new List<ItemDetailsPanel>();

                // fill the grid
                for (int idx = 0; idx < this.items.Count; idx++)
                {
                    GameCardEquipment item = items[idx];

                    // create new element
                    GameObject cardIconObj = Instantiate(this.ItemDetailsPrefab);

                    // get and prepare details panel
                    ItemDetailsPanel cardDetailsPanel = cardIconObj.gameObject.GetComponent<ItemDetailsPanel>();
                    cardDetailsPanel.SetCurrentHero(this.hero);

                    // if hero have an item of this type: set as EQUIPED, otherwise set as SELECTABLE
                    XQConsts.ItemDetailsModes detailsMode;

                    // Example: with an equipped item, row 0 gets HeroManagementEquipped and rows 1
                    // and up get HeroManagementInventory; without one, every row is inventory.
                    if (equippedItem == null || idx != 0)
                        detailsMode = XQConsts.ItemDetailsModes.HeroManagementInventory;
                    else
                        detailsMode = XQConsts.ItemDetailsModes.HeroManagementEquipped;

                    cardDetailsPanel.SetCurrentMode(detailsMode, this.mode);

                    // The index is stored on the panel and comes back with its click, matching the
                    // position in items.
                    cardDetailsPanel.SetCurrentItem(item, idx);
                    cardDetailsPanel.ButtonSingleClicked += ItemDetails_ButtonSingleClicked;
                    // add the new card to grid
                    cardDetailsPanel.transform.SetParent(GridItems.transform);
                    // Reparenting can change the local scale, so it is reset to 1.
                    cardDetailsPanel.transform.localScale = new Vector3(1, 1, 1);

                    // rank the new items
                    this.itemsPanels.Add(cardDetailsPanel);
                }

                // Moves the grid back to x = 0 and z = 0 while keeping its vertical position.
                GridItems.transform.localPosition = new Vector3(0, GridItems.transform.localPosition.y, 0);
            }
            catch (Exception exc)
            {
                LogHelper.LogException(exc);
            }
        }

        /// <summary>
        /// The cast holds because every row is built from a GameCardEquipment; the equipped flag
        /// comes from the details mode assigned when the row was built.
        /// </summary>
        private void ItemDetails_ButtonSingleClicked(GameCard item, int itemIdx, XQConsts.ItemDetailsModes detailsMode)
        {
            if (this.onItemSelected != null)
                this.onItemSelected((GameCardEquipment)item, itemIdx, detailsMode == XQConsts.ItemDetailsModes.HeroManagementEquipped);

        }

    }
}
