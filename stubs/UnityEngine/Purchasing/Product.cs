// Stand-in for UnityEngine.Purchasing.Product (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A product as the initialised store has it.
    /// </summary>
    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            availableToPurchase = true;
            // No real store is reachable here: prices are Unity IAP's own fake-store price.
            metadata = new ProductMetadata("$0.01");
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase { get; private set; }
    }
}
