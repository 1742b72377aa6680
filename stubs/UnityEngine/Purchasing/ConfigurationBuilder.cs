// Stand-in for UnityEngine.Purchasing.ConfigurationBuilder (Unity IAP).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Collects the product catalogue that UnityPurchasing.Initialize loads.
    /// </summary>
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Adds a product; the stand-in store knows products by their own id, so storeIDs are kept only.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            Definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }
}
