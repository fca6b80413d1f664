/*
 * Runs an equipment shop screen with a Buy tab and a Sell tab that share one item list and one
 * details panel. Picking an item in the list shows it in the details panel, and the panel's action
 * button leads to a purchase or a sale. Each action first opens a confirmation dialog; the item
 * under confirmation and the dialog are kept in fields until the dialog closes. After a confirmed
 * trade the gold display and the list are rebuilt from the player's quest status.
 */
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Controls;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Panels;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes
{
    public class ShopEquipmentScene : BaseUIScene
    {
        private enum ShopEquipmentTabs
        {
            Buy, Sell
        }

        /// <summary>
        /// Decides which list is loaded, which mode the list and details panels use, and whether
        /// the action button buys or sells.
        /// </summary>
        private ShopEquipmentTabs currentTab;

        public EquipmentListPanel listPanel;
        public ItemDetailsPanel detailsPanel;

        /// <summary>
        /// Holds the list built by the last LoadEquipmentsList call, which is rebuilt on every tab
        /// switch, filter change or trade.
        /// </summary>
        private List<GameCardEquipment> items;

        public Text txtGoldNoIAP;
        public GameObject playerGoldPanelNoIAP;

        public Transform btnBack;
        public Transform btnTabBuy;
        public Transform btnTabSell;
        public Transform btnTabBuySelected;
        public Transform btnTabSellSelected;
        public Transform panelFilterNotEquipped;
        public Toggle chkFilterNotEquipped;

        /// <summary>
        /// Item waiting for the user's answer in the open dialog; set when the dialog opens and
        /// cleared in the close handler's finally block.
        /// </summary>
        private GameCardEquipment confirmingItem;

        public AudioSource sfxCoins;

        /// <summary>
        /// While this dialog is open, the back action is ignored, so navigating away cannot leave
        /// it pending.
        /// </summary>
        private ConfirmDialog confirmDlg;

        public override void Start()
        {
            base.Start();
            InitUIWindow();
        }

        public override void ButtonBackClicked()
        {
            // Back is swallowed while a confirmation is pending; otherwise the scene navigates
            // back and the Escape key is marked as handled.
            if (confirmDlg != null && confirmDlg.IsOpen)
                return;

            base.ButtonBackClicked();
            InputContext.IsEscKeyConsumed = true;
        }

        private void InitUIWindow()
        {
            listPanel.OnItemSelected += PnlList_OnItemSelected;
            detailsPanel.ButtonSingleClicked += DetailsPanel_ButtonSingleClicked;

            // The item list is also loaded again by UpdateCurrentTab below once the tab is set
            // explicitly.
            LoadEquipmentsList();
            UpdateCurrentGold();

            currentTab = ShopEquipmentTabs.Buy;
            UpdateCurrentTab();
        }

        private void LoadEquipmentsList()
        {
            var playerEquipments = XQContext.Slot.QuestStatus.Equipments;
            var playerGold = XQContext.Slot.QuestStatus.PlayerGold;
            var heroes = XQContext.GetQuestHeroes();

            // The merchant list depends on the heroes, the current gold and what the player owns,
            // so it must be rebuilt after every purchase; the sell list depends only on owned
            // equipment and the not-equipped filter.
            if (currentTab == ShopEquipmentTabs.Buy)
                items = CardsHelper.GetMerchantEquipments(heroes, playerGold, playerEquipments, null);
            else
                items = CardsHelper.GetSellableEquipments(playerEquipments, chkFilterNotEquipped.isOn);

            // Clears the details panel before the list is replaced, so it does not go on showing
            // an item from the previous list.
            detailsPanel.SetCurrentItem(null, 0);

            var mode = EquipmentListPanel.ItemsListTypes.MarketSell;
            if (currentTab == ShopEquipmentTabs.Buy)
                mode = EquipmentListPanel.ItemsListTypes.MarketPurchase;
            listPanel.SetMode(mode);
            listPanel.SetItems(items);
            listPanel.SelectFirstItem();
        }

        private void UpdateCurrentGold()
        {
            // No IAP gold
            SetActive(playerGoldPanelNoIAP, true);
            txtGoldNoIAP.text = XQContext.Slot.QuestStatus.PlayerGold.ToString("#,##0");
        }

        private void UpdateCurrentTab()
        {
            try
            {
                // Each tab has a plain and a highlighted button; exactly one of each pair is
                // active, and the not-equipped filter appears only on the Sell tab.
                btnTabBuy.gameObject.SetActive(currentTab != ShopEquipmentTabs.Buy);
                btnTabBuySelected.gameObject.SetActive(currentTab == ShopEquipmentTabs.Buy);
                btnTabSell.gameObject.SetActive(currentTab != ShopEquipmentTabs.Sell);
                btnTabSellSelected.gameObject.SetActive(currentTab == ShopEquipmentTabs.Sell);
                panelFilterNotEquipped.gameObject.SetActive(currentTab == ShopEquipmentTabs.Sell);

                LoadEquipmentsList();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        // List

        private void PnlList_OnItemSelected(GameCardEquipment item, int itemIdx)
        {
            // The details panel's mode follows the current tab, so the same panel shows purchase
            // or sell information.
            var mode = XQConsts.ItemDetailsModes.MarketSell;
            if (currentTab == ShopEquipmentTabs.Buy)
                mode = XQConsts.ItemDetailsModes.MarketPurchase;

            detailsPanel.SetCurrentMode(mode, XQConsts.HeroesModes.Quest);
            detailsPanel.SetCurrentItem(item, itemIdx);
        }

        // Tabs events

        public void ButtonTabBuyClicked()
        {
            currentTab = ShopEquipmentTabs.Buy;
            UpdateCurrentTab();
        }

        public void ButtonTabSellClicked()
        {
            currentTab = ShopEquipmentTabs.Sell;
            UpdateCurrentTab();
        }

        // Actions

        private void DetailsPanel_ButtonSingleClicked(GameCard item, int itemIdx, XQConsts.ItemDetailsModes detailsMode)
        {
            // The button handler carries no buy or sell intent of its own; the current tab alone
            // picks the action.
            if (currentTab == ShopEquipmentTabs.Buy)
                PurchaseItem(item, itemIdx);
            else
                SellItem(item, itemIdx);
        }

        private void PurchaseItem(GameCard item, int itemIdx)
        {
            try
            {
                var domainItem = (GameCardEquipment)item;
                var playerGold = XQContext.Slot.QuestStatus.PlayerGold;

                // With too little gold, nothing happens: no dialog opens and no message is shown.
                if (playerGold < item.GoldCost)
                {
                    return;
                }

                confirmingItem = domainItem;
                confirmDlg = CreateConfirmDialog(XRes.GetString("stdDialogTitle"), GetConfirmPurchaseMessage(domainItem), 650f, 450f);
                // The handler is attached per dialog, and each dialog is destroyed when it closes,
                // so one handler runs per confirmation.
                confirmDlg.ConfirmDialogClosed += DlgPurchase_ConfirmDialogClosed;
                confirmDlg.Show();

            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void DlgPurchase_ConfirmDialogClosed(ConfirmDialog dlg, bool result)
        {
            try
            {
                // A cancelled dialog skips the trade but still reaches the finally block below,
                // which resets the state and destroys the dialog.
                if (result)
                {
                    if (confirmingItem != null)
                    {
                        XQContext.BuyEquipment(confirmingItem);
                        UpdateCurrentGold();
                        sfxCoins.Play();
                        // The list is rebuilt because the merchant list depends on gold and owned
                        // equipment, both of which the purchase changed.
                        LoadEquipmentsList();

                        // Re-selects the bought item in the new list; this must run before the
                        // finally block sets confirmingItem to null.
                        listPanel.TrySelectItem(confirmingItem);

                        // Analytics logging has its own try with an empty catch, so a logging
                        // failure cannot undo or hide a completed purchase.
                        try
                        {
                            string eventName = "Shop_EquipPurchase";
                            Dictionary<string, object> eventCustAttrs = new Dictionary<string, object>();
                            eventCustAttrs.Add("EquipmentType", confirmingItem.EquipmentType.ToString());
                            LogHelper.LogEvent(eventName, eventCustAttrs);
                        }
                        catch { }
                    }

                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                confirmingItem = null;
                confirmDlg = null;
                DestroyDialog(dlg);
            }
        }

        private void SellItem(GameCard item, int itemIdx)
        {
            try
            {
                var domainItem = (GameCardEquipment)item;

                // Items that are not sellable produce no dialog and no feedback.
                if (CardsHelper.IsEquipmentSellable(domainItem))
                {
                    confirmingItem = domainItem;
                    confirmDlg = CreateConfirmDialog(XRes.GetString("stdDialogTitle"), GetConfirmSellMessage(domainItem), 650f, 450f);
                    confirmDlg.ConfirmDialogClosed += DlgSell_ConfirmDialogClosed;
                    confirmDlg.Show();


                }
                else
                {
                    // Can't be sold
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void DlgSell_ConfirmDialogClosed(ConfirmDialog dlg, bool result)
        {
            try
            {
                if (result)
                {
                    if (confirmingItem != null)
                    {
                        // Unlike a purchase, no item is reselected after a sale.
                        XQContext.SellEquipment(confirmingItem);
                        UpdateCurrentGold();
                        sfxCoins.Play();
                        LoadEquipmentsList();

                        try
                        {
                            string eventName = "Shop_EquipSell";
                            Dictionary<string, object> eventCustAttrs = new Dictionary<string, object>();
                            eventCustAttrs.Add("EquipmentType", confirmingItem.EquipmentType.ToString());
                            LogHelper.LogEvent(eventName, eventCustAttrs);
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                confirmDlg = null;
                confirmingItem = null;
                DestroyDialog(dlg);
            }
        }

        private string GetConfirmPurchaseMessage(GameCardEquipment item)
        {
            // Starts as a single space, so if building the text fails on its first step the dialog
            // still gets non-empty text.
            string s = " ";

            try
            {
                s = XRes.GetString("shopBuyConfirm1") + Environment.NewLine;
                s = s + CardsHelper.GetAllowedHeroesString(item) + Environment.NewLine;
                // Gold cost is formatted with group separators, e.g. 1234567 becomes "1,234,567"
                // under a culture that uses commas.
                s = s + Environment.NewLine + XQHelper.FormatString(XRes.GetString("shopBuyConfirm3"), new object[] { item.GoldCost.ToString("#,##0") });
            }
            catch (Exception ex)
            {
                Debug.LogError("Error building message: " + ex);
            }

            return s;
        }

        private string GetConfirmSellMessage(GameCardEquipment item)
        {
            string s = string.Empty;

            try
            {
                // If the item is equipped on any hero, a warning naming those heroes comes before
                // the sale price line.
                string equippedTo = CardsHelper.GetEquippedHeroesString(item, XQConsts.HeroesModes.Quest);
                if (!string.IsNullOrEmpty(equippedTo))
                    s = XRes.GetString("shopSellConfirmWarning") + " " + equippedTo + "\n";
                s += XQHelper.FormatString(XRes.GetString("shopSellConfirm"), new object[] { item.SellCost.ToString("#,##0") });
            }
            catch (Exception ex)
            {
                Debug.LogError("Error building message: " + ex);
            }

            // Fix for Android and iOS: the text of the message is empty, 
            // if we show a confirm dialog it will crash
            if (string.IsNullOrEmpty(s))
                s = " ";

            return s;
        }

        public void FilterNotEquippedChanged(bool value)
        {
            try
            {
                // The value parameter is unused: LoadEquipmentsList reads the toggle directly, and
                // only the Sell list uses the filter, so nothing is reloaded on the Buy tab.
                if (currentTab == ShopEquipmentTabs.Sell)
                    LoadEquipmentsList();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
    }
}
