// Stand-in for Unity IAP's product configuration (UnityEngine.Purchasing: ConfigurationBuilder,
// StandardPurchasingModule, IDs, ProductType): collects the product definitions handed to UnityPurchasing.Initialize.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>Collects the products to offer.</summary>
    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder(StandardPurchasingModule module)
        {
            Module = module;
        }

        internal StandardPurchasingModule Module { get; private set; }

        internal IList<ProductDefinition> Products
        {
            get { return products; }
        }

        /// <summary>Creates a builder for the purchasing module.</summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder(module);
        }

        /// <summary>Adds a product; its store-specific id is the one given for the module's store, else the id. A repeated id is ignored.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            foreach (ProductDefinition p in products)
            {
                if (p.id == id)
                {
                    return this;
                }
            }
            string storeSpecificId = storeIDs != null ? storeIDs.SpecificIDForStore(Module.StoreName, id) : id;
            products.Add(new ProductDefinition(id, storeSpecificId, type));
            return this;
        }
    }

    /// <summary>The purchasing module; here it always selects the stand-in store.</summary>
    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule instance;

        private StandardPurchasingModule()
        {
        }

        /// <summary>Name of the store this module talks to.</summary>
        internal string StoreName
        {
            get { return StandInStore.StoreName; }
        }

        /// <summary>The module.</summary>
        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }
    }

    /// <summary>Store-specific product ids, by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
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
            string id;
            return byStore.TryGetValue(store, out id) ? id : defaultValue;
        }

        /// <summary>Enumerates (store, id) pairs.</summary>
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return byStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Kind of product.</summary>
    public enum ProductType
    {
        /// <summary>Can be bought again and again.</summary>
        Consumable,

        /// <summary>Bought once, owned for good.</summary>
        NonConsumable,

        /// <summary>Owned for a period.</summary>
        Subscription
    }
}
