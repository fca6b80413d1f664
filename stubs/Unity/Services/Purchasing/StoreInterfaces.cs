// Stand-in for Unity IAP's listener/controller contracts (UnityEngine.Purchasing: IStoreListener, IStoreController,
// IExtensionProvider, PurchaseEventArgs, PurchaseProcessingResult, PurchaseFailureReason,
// InitializationFailureReason).
using System;

namespace UnityEngine.Purchasing
{
    /// <summary>Receives the store's answers.</summary>
    public interface IStoreListener
    {
        /// <summary>Purchasing could not start.</summary>
        void OnInitializeFailed(InitializationFailureReason error);

        /// <summary>A purchase was paid; return Complete once the content is granted, else Pending.</summary>
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        /// <summary>A purchase failed.</summary>
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);

        /// <summary>Purchasing is ready.</summary>
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    /// <summary>Access to the products and purchases.</summary>
    public interface IStoreController
    {
        /// <summary>The store's products.</summary>
        ProductCollection products { get; }

        /// <summary>Starts buying the product with this id.</summary>
        void InitiatePurchase(string productId);
    }

    /// <summary>Store-specific extensions (none here).</summary>
    public interface IExtensionProvider
    {
    }

    /// <summary>A paid purchase.</summary>
    public class PurchaseEventArgs : EventArgs
    {
        /// <summary>Wraps the bought product.</summary>
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        /// <summary>The bought product, with its receipt.</summary>
        public Product purchasedProduct { get; private set; }
    }

    /// <summary>What the listener did with a paid purchase.</summary>
    public enum PurchaseProcessingResult
    {
        /// <summary>Content granted; the purchase is done.</summary>
        Complete,

        /// <summary>Not done yet; the purchase stays pending.</summary>
        Pending
    }

    /// <summary>Why a purchase failed.</summary>
    public enum PurchaseFailureReason
    {
        /// <summary>The product can't be bought.</summary>
        ProductUnavailable,

        /// <summary>There was no payment.</summary>
        PaymentDeclined
    }

    /// <summary>Why purchasing could not start.</summary>
    public enum InitializationFailureReason
    {
        /// <summary>None of the products is available.</summary>
        NoProductsAvailable
    }
}
