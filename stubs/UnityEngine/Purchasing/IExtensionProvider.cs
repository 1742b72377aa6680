// Stand-in for UnityEngine.Purchasing.IExtensionProvider (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Gives the store-specific extensions.
    /// </summary>
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }
}
