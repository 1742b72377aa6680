// Stand-in for UnityEngine.Purchasing.InitializationFailureReason (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Why the store could not be initialised.
    /// </summary>
    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }
}
