/// <summary>
/// Receiver of the store events that StoreListener forwards (PurchaseManager implements it).
/// </summary>
public interface IPurchaseInterface
{
    void NotifyProductsReady();
    void NotifyProductPurchased(string productId);
}
