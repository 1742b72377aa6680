// Stand-in for UnityEngine.Purchasing.UnityPurchasing (Unity IAP).
using System;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Starts the store with the builder's catalogue and reports to the listener at once.
    /// </summary>
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.Definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            StandInStore store = new StandInStore(listener, builder.Definitions);
            Console.WriteLine("[iap] catalogue loaded: " + builder.Definitions.Count + " products");
            listener.OnInitialized(store, store);
        }
    }
}
