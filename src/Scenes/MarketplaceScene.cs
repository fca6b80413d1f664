/*
 * Shows the in-app store screen. On start it hides the product UI, shows a connecting text,
 * registers itself as IAPEngine's handler and asks the engine to initialise. The engine answers
 * through the IIAPHandler methods: a successful start looks up the single offered product and
 * shows it or a no-products text, and a failed start shows an alert. A purchase click in the
 * details panel starts a store purchase, and ProcessPurchase validates the receipt, unlocks the
 * item and reloads the list. The handler registration is cleared when the scene is destroyed.
 */
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Panels;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;


namespace Zenvodor.XQuest1.Scenes
{
    public class MarketplaceScene : BaseUIScene, IIAPHandler
    {
        public IAPProductDetailsPanel detailsPanel;
        public Text txtNoProducts, txtConnecting;
        public Button btnRestorePurchases;

        public override void Start()
        {
            base.Start();

            InitGUI();
            InitIAP();
        }


        /// <summary>
        /// Clears the engine's handler reference so IAP callbacks are no longer routed to this
        /// destroyed scene; any exception raised while doing so is ignored.
        /// </summary>
        private void OnDestroy()
        {
            try
            {
                IAPEngine.Instance.IAPHandler = null;
            }
            catch
            {
            }
        }


        public override void ButtonBackClicked()
        {
            base.ButtonBackClicked();

            // Runs after the base back navigation and marks the Escape key as already handled.
            InputContext.IsEscKeyConsumed = true;
        }

        #region Init

        /// <summary>
        /// Offers at most one product. The store catalogue is searched for "aq1_adspack1" by
        /// definition.id only while that product is unpurchased. The panel is cleared first, so a
        /// product bought since the last call is no longer shown. With no match, or when the
        /// product is already owned, the no-products text appears instead.
        /// </summary>
        private void LoadProductsList()
        {
            try
            {
                detailsPanel.SetCurrentItem(null);

                Product product = null;
                if (!XQContext.IsProductPurchased("aq1_adspack1"))
                {
                    foreach (var p in IAPEngine.Instance.storeController.products.all)
                    {
                        if (p.definition.id == "aq1_adspack1")
                        {
                            product = p;
                            break;
                        }
                    }
                }

                if (product != null)
                {
                    detailsPanel.SetCurrentItem(product);
                    ShowProducts();
                }
                else
                {
                    ShowNoProducts();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }


        private void InitGUI()
        {
            try
            {
                SetActive(detailsPanel, false);
                SetActive(txtNoProducts, false);
                SetActive(btnRestorePurchases, false);

                // Registered once here; the panel passes back the Product whose purchase button
                // was clicked.
                detailsPanel.OnPurchaseButtonClicked += DetailsPanel_OnPurchaseButtonClicked;
            }
            catch (Exception ex)
            {
                HandleException(ex, null, true);
            }
        }

        #endregion
        #region Events handling

        private void DetailsPanel_OnPurchaseButtonClicked(Product item)
        {
            PurchaseItem(item);
        }

        #endregion
        #region IAP

        /// <summary>
        /// Purchases by the store-specific id, while LoadProductsList matches by definition.id; the
        /// outcome is not returned here.
        /// </summary>
        private void PurchaseItem(Product item)
        {
            try
            {
                IAPEngine.Instance.storeController.InitiatePurchase(item.definition.storeSpecificId);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }


        private void InitIAP()
        {
            try
            {
                // The connecting text stays visible until OnInitialized or OnInitializeFailed
                // replaces it with the product panel or the no-products text.
                ShowConnecting();

                // The handler is set before InitIAP so that callbacks raised during initialisation
                // already reach this scene.
                IAPEngine.Instance.IAPHandler = this;
                IAPEngine.Instance.InitIAP();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }


        /// <summary>
        /// Each of the three Show methods leaves exactly one of the details panel, the no-products
        /// text and the connecting text visible.
        /// </summary>
        private void ShowProducts()
        {
            SetActive(detailsPanel, true);
            SetActive(txtNoProducts, false);
            SetActive(txtConnecting, false);
        }


        private void ShowNoProducts()
        {
            SetActive(detailsPanel, false);
            SetActive(txtNoProducts, true);
            SetActive(txtConnecting, false);
        }


        private void ShowConnecting()
        {
            SetActive(detailsPanel, false);
            SetActive(txtNoProducts, false);
            SetActive(txtConnecting, true);
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
            try
            {
                // The localised message has a placeholder that is filled with the failure reason's
                // enum name.
                string msg = string.Format(XRes.GetString("marketplaceIapFailed"), error.ToString());
                CreateAlertDialog(XRes.GetString("stdErrorTitle"), msg, 700, 550);
                ShowNoProducts();
            }
            catch (Exception ex)
            {
                LogHelper.LogDebug("Error: " + ex);
            }
        }


        /// <summary>
        /// Returns Complete only when the receipt passes IAPHelper.ValidateRecepit. An invalid
        /// receipt, or an exception before the unlock, returns Pending and leaves the transaction
        /// unfinished in Unity IAP. Because ret is set before the tracking calls, an exception
        /// after the unlock still returns Complete.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            PurchaseProcessingResult ret = PurchaseProcessingResult.Pending;

            try
            {
                if (IAPHelper.ValidateRecepit(e))
                {
                    XQContext.UnlockedItems.UnlockItem(e.purchasedProduct.definition.id);
                    ret = PurchaseProcessingResult.Complete;

                    XQContext.IAPPurchased(e.purchasedProduct.definition.id);
                    Engine.Achievements.AchievementContext.IAPPurchased();

                    // A dialog is created only when none is already open, so an earlier alert is
                    // not covered by a second one.
                    if (alertDlg == null)
                    { CreateAlertDialog(XRes.GetString("stdDialogTitle"), XRes.GetString("marketplaceIAPComplete"), 600, 450); }

                    // Reloading re-checks ownership, so the product list reflects the new
                    // purchase.
                    LoadProductsList();
                }
                else
                {
                    if (alertDlg == null)
                    { CreateAlertDialog(XRes.GetString("stdDialogTitle"), XRes.GetString("marketplaceIAPInvalid"), 600, 450); }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return ret;
        }


        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            LogHelper.LogDebug("Purcahse failed: " + p);
        }


        public void ButtonRestorePurchaseClicked()
        {
        }


        public void IAPGenericError(Exception ex)
        {
            HandleException(ex);
        }


        public void OnInitialized()
        {
            LoadProductsList();
        }

        #endregion
    }
}
