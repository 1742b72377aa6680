// Stand-in for UnityEngine.Purchasing.StandardPurchasingModule (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The standard store module.
    /// </summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        /// <summary>
        /// Stand-in only, for tests only: while true the store approves purchases instead of
        /// declining them as unpaid. Nothing in the game or its start sets it.
        /// </summary>
        public static bool StandInApprovePurchases;

        private static StandardPurchasingModule instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }
    }
}
