// Stand-in for UnityEngine.Purchasing.ProductDefinition (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A product's id and type in the catalogue.
    /// </summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }

        public ProductType type { get; private set; }
    }
}
