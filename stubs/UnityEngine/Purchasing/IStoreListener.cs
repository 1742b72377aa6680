// Stand-in for UnityEngine.Purchasing.IStoreListener (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The game's receiver of store events.
    /// </summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }
}
