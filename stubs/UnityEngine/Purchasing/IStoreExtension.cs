// Stand-in for UnityEngine.Purchasing.IStoreExtension (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Marks a store-specific extension.
    /// </summary>
    public interface IStoreExtension
    {
    }
}
