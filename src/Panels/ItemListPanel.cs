/*
 * Builds a grid of clickable icons for a list of consumable items and tracks which one is
 * selected. SetItems rebuilds the icons from the list. Each icon click comes back through
 * ItemIcon_OnItemButtonClicked, which clears every selection, marks the clicked icon and raises
 * OnItemSelected with the item and its index. SelectFirstItem drives the same path for index 0, or
 * reports no selection with a null item and index -1 when the list is empty.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Domain.Database;
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class ItemListPanel : BaseUI
    {
        public enum ItemsListTypes
        {
            Inventory,
        }

        public GameObject GridItems;
        public GameObject ItemIconPrefab;

        private ItemsListTypes          listType;
        /// <summary>
        /// Stored as given, not copied. Index i here matches index i in itemsIcons, which the click
        /// handler relies on to highlight the right icon.
        /// </summary>
        private List<GameCardItem>      items;
        private List<ItemSelectableIconPanel> itemsIcons;

        public delegate void OnItemSelectedDelegate(GameCardItem item, int itemIdx);

        public event OnItemSelectedDelegate OnItemSelected;

        public ItemsDatabase iconsDb;

        public void SetMode(ItemsListTypes lt)
        {
            listType = lt;
        }
        
        /// <summary>
        /// Returns true when an item was selected. With a null or empty list it raises
        /// OnItemSelected(null, -1) and returns false.
        /// </summary>
        public bool SelectFirstItem()
        {
            if (items != null && items.Count > 0)
            {
                ItemIcon_OnItemButtonClicked(items[0], 0);
                return true;
            }

            if (OnItemSelected != null)
            {
                OnItemSelected(null, -1);
            }

            return false;
        }

        public void SetItems(List<GameCardItem> origItems)
        {
            try
            {
                items = origItems;

                // Destroy the old buttoms
                UIHelper.DestroyChildren(GridItems.transform);

                // Create new items
                itemsIcons = new List<ItemSelectableIconPanel>();
                // Each icon is given its index i, which it sends back on click and which picks
                // both the item and the icon to highlight.
                for (int i = 0; i < items.Count; i++)
                {
                    GameCardItem itm = items[i];

                    ItemSelectableIconPanel uiItemIcon =
                        (Instantiate(ItemIconPrefab) as GameObject).
                            GetComponent<ItemSelectableIconPanel>();
                    uiItemIcon.SetCurrentItem(itm, i);
                    
                    GameCardDbItem iconData =
                        iconsDb.GetByImageName(
                            itm.GetImageFileNameNoPath());

                    // Cards without a matching icon get a null sprite but still use the framed
                    // display.
                    uiItemIcon.DisplayIcon(iconData == null
                                               ? null
                                               : iconData.Icon, true);

                    uiItemIcon.transform.SetParent(GridItems.transform);
                    // Scale is reset after parenting, because SetParent keeps the world scale by
                    // adjusting the local scale.
                    uiItemIcon.transform.localScale = new Vector3(1f, 1f, 1f);

                    uiItemIcon.OnItemButtonClicked +=
                        ItemIcon_OnItemButtonClicked;

                    itemsIcons.Add(uiItemIcon);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        public void UnselectAll()
        {
            // Requires SetItems to have run first, since itemsIcons is created there.
            for (int i = 0; i < itemsIcons.Count; i++)
            {
                itemsIcons[i].IsSelected = false;
            }
        }

        private void ItemIcon_OnItemButtonClicked(GameCard item, int itemIdx)
        {
            try
            {
                UnselectAll();
                itemsIcons[itemIdx].IsSelected = true;

                if (OnItemSelected != null)
                {
                    OnItemSelected((GameCardItem)item, itemIdx);
                }
            }catch(Exception ex)
            {
                Debug.Log("Error: " + ex);
            }
        }
    }
}
