// Stand-in for Unity IAP's product objects (UnityEngine.Purchasing: Product, ProductDefinition, ProductMetadata,
// ProductCollection). With no real store there is no price list: title and description are the product id, and
// the price is empty (0, no currency).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>A product of the store.</summary>
    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        /// <summary>Ids.</summary>
        public ProductDefinition definition { get; private set; }

        /// <summary>Texts and price shown to the user.</summary>
        public ProductMetadata metadata { get; private set; }

        /// <summary>Receipt of the purchase, or null when not bought.</summary>
        public string receipt { get; internal set; }
    }

    /// <summary>Ids of a product.</summary>
    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        /// <summary>The game's id of the product.</summary>
        public string id { get; private set; }

        /// <summary>The store's id of the product.</summary>
        public string storeSpecificId { get; private set; }
    }

    /// <summary>Texts and price of a product as the store gives them.</summary>
    public class ProductMetadata
    {
        internal ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        /// <summary>Formatted price.</summary>
        public string localizedPriceString { get; private set; }

        /// <summary>Title.</summary>
        public string localizedTitle { get; private set; }

        /// <summary>Description.</summary>
        public string localizedDescription { get; private set; }

        /// <summary>ISO 4217 currency code.</summary>
        public string isoCurrencyCode { get; private set; }

        /// <summary>Price amount.</summary>
        public decimal localizedPrice { get; private set; }
    }

    /// <summary>The store's products.</summary>
    public class ProductCollection
    {
        private readonly List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        /// <summary>All products.</summary>
        public Product[] all
        {
            get { return products.ToArray(); }
        }

        internal Product WithID(string id)
        {
            foreach (Product p in products)
            {
                if (p.definition.id == id)
                {
                    return p;
                }
            }
            return null;
        }
    }
}
