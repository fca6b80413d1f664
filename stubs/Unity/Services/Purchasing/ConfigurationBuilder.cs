// Stand-in for Unity IAP's product configuration (UnityEngine.Purchasing: ConfigurationBuilder,
// StandardPurchasingModule, IDs, ProductType): collects the product definitions handed to UnityPurchasing.Initialize.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>Collects the products to offer.</summary>
    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> Products { get; } = new List<ProductDefinition>();

        /// <summary>Creates a builder for the purchasing module.</summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>Adds a product; its store-specific id is the one given for the stand-in store, else the id.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            Products.Add(new ProductDefinition(id, storeIDs.SpecificIDForStore(StandInStore.StoreName, id)));
            return this;
        }
    }

    /// <summary>The purchasing module; here it always selects the stand-in store.</summary>
    public class StandardPurchasingModule
    {
        /// <summary>The module.</summary>
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    /// <summary>Store-specific product ids, by store name.</summary>
    public class IDs : IEnumerable
    {
        private readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        /// <summary>Uses the id for each of the named stores.</summary>
        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                byStore[store] = id;
            }
        }

        internal string SpecificIDForStore(string store, string defaultValue)
        {
            return byStore.TryGetValue(store, out string id) ? id : defaultValue;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return byStore.GetEnumerator();
        }
    }

    /// <summary>Kind of product.</summary>
    public enum ProductType
    {
        /// <summary>Bought once, owned for good.</summary>
        NonConsumable
    }
}
