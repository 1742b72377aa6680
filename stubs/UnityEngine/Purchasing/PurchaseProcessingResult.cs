// Stand-in for UnityEngine.Purchasing.PurchaseProcessingResult (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// What the game answers to a completed purchase: handled, or still to be confirmed.
    /// </summary>
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }
}
