// Stand-in for the app store behind Unity IAP (no real store exists here): it charges nothing, so a purchase
// answers unpaid unless a test's own call to SucceedNextPurchase() lets the next one through. It issues the receipts
// of those purchases and keeps them, so that CrossPlatformValidator accepts only receipts it issued.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>The stand-in store: purchases answer unpaid; tests may let one through.</summary>
    public static class StandInStore
    {
        /// <summary>Name of the stand-in store (store-specific ids for other stores don't apply to it).</summary>
        internal const string StoreName = "StandInStore";

        private static bool succeedNext;
        private static readonly Dictionary<string, IssuedReceipt> issued = new Dictionary<string, IssuedReceipt>();

        /// <summary>
        /// TEST-ONLY: makes the next purchase of a known product succeed (paid, with a receipt issued by this
        /// stand-in). Only tests may call it; never call it from src, the host or a setting. Without it every
        /// purchase answers unpaid.
        /// </summary>
        public static void SucceedNextPurchase()
        {
            succeedNext = true;
        }

        /// <summary>Answers a purchase: unpaid (OnPurchaseFailed), or paid once when a test allowed it.</summary>
        internal static void Purchase(IStoreListener listener, Product product)
        {
            if (!succeedNext)
            {
                ServicesLog.Write("IAP", "purchase of " + product.definition.id + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            succeedNext = false;

            var record = new IssuedReceipt(product.definition.storeSpecificId, Guid.NewGuid().ToString("N"));
            string receipt = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", StoreName },
                { "TransactionID", record.transactionID },
                { "Payload", record.productID },
            });
            issued[receipt] = record;
            product.receipt = receipt;

            ServicesLog.Write("IAP", "purchase of " + product.definition.id + " paid, transaction " + record.transactionID);
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// <summary>The record of a receipt this store issued, or null when it did not issue it.</summary>
        internal static IssuedReceipt FindIssued(string receipt)
        {
            return receipt != null && issued.TryGetValue(receipt, out IssuedReceipt record) ? record : null;
        }
    }

    /// <summary>A receipt the stand-in store issued: product and transaction.</summary>
    internal sealed class IssuedReceipt : Security.IPurchaseReceipt
    {
        internal IssuedReceipt(string productID, string transactionID)
        {
            this.productID = productID;
            this.transactionID = transactionID;
        }

        public string productID { get; private set; }

        public string transactionID { get; private set; }
    }
}
