/*
 * Shows the price of one in-app purchase product and reports that product to subscribers when its
 * purchase button is clicked. SetCurrentItem sets the product and shows or hides the panel.
 */
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Zenvodor.XQuest1.Panels
{
    public class IAPProductDetailsPanel : BaseUI
    {

	private OnPurchaseButtonClickedDelegate _OnPurchaseButtonClicked;
        public event OnPurchaseButtonClickedDelegate OnPurchaseButtonClicked
        {
            add { _OnPurchaseButtonClicked += value; }
            remove { _OnPurchaseButtonClicked -= value; }
        }

        public Text txtPrice;
        [HideInInspector]
        public Product Item;

        /// <summary>
        /// Awake.
        /// </summary>
        private void Awake()
        {
        }

        /// <summary>
        /// Sets the current item.
        /// </summary>
        /// <param name="item">Current item.</param>
        public void SetCurrentItem(Product item)
        {
            try
            {
                Item = item;
                // A null product hides the whole panel. A product makes the panel visible and
                // writes its price, taken from IAPHelper. Errors are logged and not thrown.
                if (item != null)
                {
                    this.gameObject.SetActive(true);
                    SetText(txtPrice, IAPHelper.GetProductPrice(item));

                }
                else
                {
                    this.gameObject.SetActive(false);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Shop button has been clicked
        /// </summary>
        public void OnPurchaseButtonClick()
        {
            if (_OnPurchaseButtonClicked != null)
            {
                // Passes whatever product SetCurrentItem stored last, which is null if none was
                // set.
                _OnPurchaseButtonClicked(Item);
            }
        }
        public delegate void OnPurchaseButtonClickedDelegate(Product item);
    }
}
