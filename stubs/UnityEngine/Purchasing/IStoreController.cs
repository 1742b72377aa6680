// Stand-in for UnityEngine.Purchasing.IStoreController (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The initialised store: its products, and purchases.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }
}
