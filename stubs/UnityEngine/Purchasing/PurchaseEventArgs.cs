// Stand-in for UnityEngine.Purchasing.PurchaseEventArgs (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A completed purchase, given to IStoreListener.ProcessPurchase.
    /// </summary>
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
