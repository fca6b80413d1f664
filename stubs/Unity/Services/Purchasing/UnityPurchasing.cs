// Stand-in for Unity IAP's UnityPurchasing entry point and its store controller: initialization answers at once
// with the configured products; every purchase answers unpaid (OnPurchaseFailed with PaymentDeclined) unless a test
// called StandInStore.SucceedNextPurchase() first.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>Starts purchasing.</summary>
    public static class UnityPurchasing
    {
        /// <summary>
        /// Answers the listener with OnInitialized and the builder's products, or OnInitializeFailed
        /// (NoProductsAvailable) when it has none.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (ProductDefinition d in builder.Products)
            {
                products.Add(new Product(d, new ProductMetadata(string.Empty, d.id, d.id, string.Empty, 0m)));
            }

            if (products.Count == 0)
            {
                ServicesLog.Write("IAP", "initialize failed: no products");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            ServicesLog.Write("IAP", "initialized with " + products.Count + " product(s) on " + StandInStore.StoreName);
            listener.OnInitialized(new StandInStoreController(listener, new ProductCollection(products)), new StandInExtensionProvider());
        }
    }

    /// <summary>The controller handed to the listener.</summary>
    internal sealed class StandInStoreController : IStoreController
    {
        private readonly IStoreListener listener;

        internal StandInStoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                ServicesLog.Write("IAP", "purchase of unknown product id " + productId);
                listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            StandInStore.Purchase(listener, product);
        }
    }

    /// <summary>The extension provider handed to the listener; offers no extensions.</summary>
    internal sealed class StandInExtensionProvider : IExtensionProvider
    {
    }
}
