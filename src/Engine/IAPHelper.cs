/*
 * Defines the purchasable catalog for Unity IAP and turns store products into display text: title,
 * short and long description, and price. Text comes from the XIAPRes resource table, keyed by
 * product id plus a suffix, and the store's own metadata is used when that lookup yields nothing.
 * It also filters already purchased ids out of a list and checks purchase receipts outside the
 * editor.
 */
using System.Collections.Generic;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine.Language;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Zenvodor.XQuest1.Engine
{
    public class IAPHelper
    {
        public static ConfigurationBuilder GetBuilder()
        {
            // Registers a single non-consumable product; the IDs map gives the store-specific id
            // for each named store, here the same id for all three.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            builder.AddProduct("aq1_adspack1", ProductType.NonConsumable, new IDs
            { 
	            { "aq1_adspack1" , "GooglePlay" }, 
	            { "aq1_adspack1" , "MacAppStore" },
                { "aq1_adspack1" , "WinRT" },
            });

            return builder;
        }

        /// <summary>
        /// The resource title comes first; only an empty result falls back to the store's title.
        /// </summary>
        public static string GetProductTitle(Product product)
        {
            string productTitle = string.Empty;

            //get product title from resources
            productTitle = GetProductTitle(product.definition.id);

            //if there is no resource avaliable, get the original title from appstore
            if (string.IsNullOrEmpty(productTitle))
            {
                productTitle = GetOriginalProductTitle(product);
            }

            return productTitle;
        }

        public static string GetProductTitle(string productId)
        {
            string productTitle = string.Empty;
            try
            {
                // Calls the manager directly with the product id plus "_name", e.g.
                // "aq1_adspack1_name"; an exception leaves the empty string.
                productTitle = XIAPRes.ResourceManager.GetString(productId + "_name");
            }
            catch
            {
            }
            return productTitle;
        }

        private static string GetOriginalProductTitle(Product product)
        {
            string productTitle = product.metadata.localizedTitle;
            // A title with an opening parenthesis after its first character is cut before it and
            // trimmed, so "Ads Pack (Game)" becomes "Ads Pack". A parenthesis at index 0 is kept,
            // because the test is > 0.
            if (string.IsNullOrEmpty(productTitle))
            {
                productTitle = "???";
            }
            else if (productTitle.IndexOf("(") > 0)
            {
                productTitle = productTitle.Substring(0, productTitle.IndexOf("(")).Trim();
            }
            return productTitle;
        }

        public static string GetProductShortDescription(Product product)
        {
            string productDesc = string.Empty;

            string productId = product.definition.id;
            try
            {
                // Keys are the id plus "_desc" here and plus "_longdesc" for the long form; both
                // fall back to the same store description.
                productDesc = XIAPRes.GetString(productId + "_desc");
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(productDesc))
            {
                productDesc = GetOriginalProductDesc(product);
            }

            return productDesc;
        }

        public static string GetProductLongDescription(Product product)
        {
            string productDesc = string.Empty;

            string productId = product.definition.id;
            try
            {
                productDesc = XIAPRes.GetString(productId + "_longdesc");
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(productDesc))
            {
                productDesc = GetOriginalProductDesc(product);
            }

            return productDesc;
        }

        private static string GetOriginalProductDesc(Product product)
        {
            string productDesc = product.metadata.localizedDescription;
            if (string.IsNullOrEmpty(productDesc))
            {
                productDesc = "???";
            }
            return productDesc;
        }

        /// <summary>
        /// Prefers the store's formatted price. Otherwise it formats the number with up to two
        /// decimals in the current culture and appends the ISO code with no space, so 4.5 and "EUR"
        /// give "4.5EUR".
        /// </summary>
        public static string GetProductPrice(Product product)
        {
            if (string.IsNullOrEmpty(product.metadata.localizedPriceString))
            {
                return product.metadata.localizedPrice.ToString("0.##") + product.metadata.isoCurrencyCode;
            }
            else
            {
                return product.metadata.localizedPriceString;
            }
        }

        public static void RemovePurchasedProducts(List<string> productsIds)
        {
            try
            {
                // Walks backwards so that RemoveAt does not shift entries not yet checked. The
                // list is changed in place, and a null list throws inside the try and is only
                // logged.
                for (int i = productsIds.Count - 1; i >= 0; i--)
                {
                    if (XQContext.IsProductPurchased(productsIds[i]))
                    {
                        productsIds.RemoveAt(i);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error: " + e);
            }
        }

        public static bool ValidateRecepit(PurchaseEventArgs e)
        {
            // In the editor no validation runs and every receipt is accepted.
            if (!Application.isEditor)
            {
                var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);

                try
                {
                    // On Google Play, result has a single product ID.
                    // On Apple stores, receipts contain multiple products.
                    var result = validator.Validate(e.purchasedProduct.receipt);

                    LogHelper.LogEvent("IAPVerified", new Dictionary<string, object> { { "ProductId", e.purchasedProduct.definition.id } });
                }
                catch (IAPSecurityException)
                {
                    LogHelper.LogDebug("IAP Invalid receipt, not unlocking content");

                    LogHelper.LogEvent("IAPInvalid", new Dictionary<string, object> { { "ProductId", e.purchasedProduct.definition.id } });
                    return false;
                }
            }
            return true;
        }
    }
}
