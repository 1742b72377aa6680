// Stand-in for UnityEngine.Purchasing.ProductCollection (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store's products.
    /// </summary>
    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; private set; }

        /// <summary>
        /// The product with that id, or null.
        /// </summary>
        public Product WithID(string id)
        {
            foreach (Product product in all)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }
    }
}
