// Stand-in for UnityEngine.Purchasing.IAppleExtensions (Unity IAP).
using System;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The Apple stores' extension: restoring earlier purchases.
    /// </summary>
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }
}
