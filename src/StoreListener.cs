using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Unity IAP listener: keeps the store controller and extensions once initialised and forwards
/// readiness and completed purchases to the bound IPurchaseInterface.
/// </summary>
public class StoreListener : IStoreListener
{
    public IStoreController m_StoreController;
    public IExtensionProvider m_StoreExtensionProvider;

    private IPurchaseInterface purchaseInterface;

    public void SetInterface(IPurchaseInterface target)
    {
        purchaseInterface = target;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        if (purchaseInterface != null)
        {
            purchaseInterface.NotifyProductsReady();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Only called for a paid purchase; a declined one goes to OnPurchaseFailed and grants nothing.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string productId = args.purchasedProduct.definition.id;
        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productId));

        if (purchaseInterface != null)
        {
            purchaseInterface.NotifyProductPurchased(productId);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.id, failureReason));
    }
}
