// Stand-in for UnityEngine.Purchasing.PurchaseFailureReason (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Why a purchase failed.
    /// </summary>
    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }
}
