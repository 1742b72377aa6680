// Stand-in for UnityEngine.Purchasing.ProductMetadata (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// What the store says about a product: its price as text.
    /// </summary>
    public class ProductMetadata
    {
        internal ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }

        public string localizedPriceString { get; private set; }
    }
}
