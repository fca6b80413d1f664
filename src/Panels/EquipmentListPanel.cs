/*
 * Lists equipment for a market screen and keeps a single selected row. SetMode chooses purchase or
 * sell, and this affects the graying and the price shown when SetItems builds the rows. SetItems
 * rebuilds the grid with one EquipmentListItem per item, in the same order as the list, so indices
 * match between items and itemsPanels. Every selection path (a row click, SelectItemAtIndex,
 * SelectFirstItem, TrySelectItem) goes through one handler that unselects all rows, selects one
 * and raises OnItemSelected.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Engine;

/* ===========================================================================
 * EquipmentListPanel
 * ---------------------------------------------------------------------------
 * 
 * Log of modifications:
 *  - 2017-08-28 Creada versión 1.6 (XQ4.2)
 *  - 2017-10-10 Actualizada versión 1.8 (XQ4.3)
 *   
 * ===========================================================================*/
namespace Zenvodor.XQuest1.Panels
{
    public class EquipmentListPanel : BaseUI
    {
        /// <summary>
        /// itemIdx is the position in the list given to SetItems, or -1 when SelectFirstItem finds
        /// no items.
        /// </summary>
        public delegate void OnItemSelectedDelegate(GameCardEquipment item, int itemIdx);

        private OnItemSelectedDelegate onItemSelected;


        /// <summary>
        /// Add and remove retry a compare-and-swap until no other thread has replaced the delegate
        /// in between.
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

        public enum ItemsListTypes
        {
            MarketPurchase,
            MarketSell
        }

        /// <summary>
        /// Defaults to MarketPurchase, the first enum value, if SetMode is never called.
        /// </summary>
        private ItemsListTypes listType;
        private List<GameCardEquipment> items;
        private List<EquipmentListItem> itemsPanels;

        private const int MIN_ITEMS_COUNT = 15;
        private const int MIN_ITEMS_COUNT_43 = 20;

        public GameObject GridItems;
        public GameObject ItemIconPrefab;
        public EquipmentDatabase iconsDb;


        /// <summary>
        /// Must be called before SetItems, because the mode is only read while the rows are being
        /// built.
        /// </summary>
        public void SetMode(ItemsListTypes lt)
        {
            this.listType = lt;
        }

        /// <summary>
        /// Returns false without raising the event when the list is missing or the index is out of
        /// range.
        /// </summary>
        public bool SelectItemAtIndex(int selectedItemIdx)
        {
            if (this.items != null && selectedItemIdx >= 0 && this.items.Count > selectedItemIdx)
            {
                this.ItemIcon_OnItemButtonClicked(this.items[selectedItemIdx], selectedItemIdx);
                return true;
            }

            return false;
        }

        /// <summary>
        /// With no items, the event is still raised with (null, -1), so subscribers can clear their
        /// detail view; the method returns false.
        /// </summary>
        public bool SelectFirstItem()
        {
            if (this.items != null && this.items.Count > 0)
            {
                this.ItemIcon_OnItemButtonClicked(this.items[0], 0);
                return true;
            }
            else
            {
                if (this.onItemSelected != null)
                    this.onItemSelected(null, -1);
            }

            return false;
        }

        /// <summary>
        /// Matches by EquipmentType, not by reference, and selects the first match; if nothing
        /// matches, the selection is left unchanged.
        /// </summary>
        public void TrySelectItem(GameCardEquipment item)
        {
            if (item != null && this.items != null && this.items.Count > 0)
            {
                for (int i = 0; i < this.items.Count; i++)
                {
                    if (this.items[i].EquipmentType == item.EquipmentType)
                    {
                        this.ItemIcon_OnItemButtonClicked(this.items[i], i);
                        break;
                    }
                }
            }
        }

        public void SetItems(List<GameCardEquipment> origItems)
        {
            try
            {
                // Keeps the caller's list itself, so the selection indices refer to positions in
                // that list.
                this.items = origItems;

                // remove all child game objects
                UIHelper.DestroyChildren(GridItems.transform);

                // prepare lists
                this.itemsPanels = new List<EquipmentListItem>();

                // fill the grid
                for (int idx = 0; idx < this.items.Count; idx++)
                {
                    GameCardEquipment item = this.items[idx];

                    // create new element
                    GameObject cardIconObj = Instantiate(this.ItemIconPrefab);

                    // get and prepare icon
                    EquipmentListItem cardIcon = cardIconObj.gameObject.GetComponent<EquipmentListItem>();
                    cardIcon.SetCurrentItem(item, idx);

                    Assets.Scripts.Domain.Database.GameCardDbItem iconItemDb = this.iconsDb.GetByImageName(item.GetImageFileNameNoPath());
                    // An image missing from the database leaves the icon without a sprite.
                    cardIcon.imgItemIcon.sprite = (iconItemDb == null ? null : iconItemDb.Icon);

                    // Grayed only when the cost is above the player's gold: with 100 gold, a cost
                    // of 100 is not grayed and a cost of 101 is; in sell mode the flag is left
                    // untouched.
                    if (this.listType == ItemsListTypes.MarketPurchase)
                        cardIcon.IsGrayed = (item.GoldCost > XQContext.Slot.QuestStatus.PlayerGold);

                    cardIcon.txtEquipName.text = item.Name;
                    cardIcon.txtEquipCategory.text = CardsHelper.GetEquipmentCategoryName(item);

                    if (this.listType == ItemsListTypes.MarketSell)
                        cardIcon.txtEquipValue.text = item.SellCost.ToString("#,##0");
                    else
                        cardIcon.txtEquipValue.text = item.GoldCost.ToString("#,##0");

                    // add the new card to grid
                    cardIcon.transform.SetParent(GridItems.transform);
                    // Reparenting can change the local scale, so it is forced back to 1.
                    cardIcon.transform.localScale = new Vector3(1, 1, 1);

                    // add click event
                    cardIcon.OnItemButtonClicked += ItemIcon_OnItemButtonClicked;

                    // rank the new items
                    this.itemsPanels.Add(cardIcon);
                }
            }
            catch (Exception exc)
            {
                LogHelper.LogException(exc);
            }
        }

        /// <summary>
        /// Requires SetItems to have run; before that, itemsPanels is null.
        /// </summary>
        public void UnselectAll()
        {
            for (int i = 0; i < this.itemsPanels.Count; i++)
            {
                this.itemsPanels[i].IsSelected = false;
            }
        }

        /// <summary>
        /// Returns -1 when no row is selected or the grid has not been built.
        /// </summary>
        public int GetSelectedIndex()
        {
            if (this.itemsPanels != null)
            {
                for (int i = 0; i < this.itemsPanels.Count; i++)
                {
                    if (this.itemsPanels[i].IsSelected)
                        return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Relies on items and itemsPanels sharing indices; a bad index is caught and logged, and
        /// the event is not raised.
        /// </summary>
        private void ItemIcon_OnItemButtonClicked(GameCard item, int itemIdx)
        {
            try
            {
                this.UnselectAll();

                // Unselecting all rows first keeps at most one row selected.
                this.itemsPanels[itemIdx].IsSelected = true;

                // forward event
                if (this.onItemSelected != null)
                    this.onItemSelected((GameCardEquipment)item, itemIdx);
            }
            catch (Exception exc)
            {
                Debug.Log("Error: " + exc);
            }
        }

    }
}
