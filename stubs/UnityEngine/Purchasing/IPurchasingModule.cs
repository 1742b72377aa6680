// Stand-in for UnityEngine.Purchasing.IPurchasingModule (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A store module that a ConfigurationBuilder is made with.
    /// </summary>
    public interface IPurchasingModule
    {
    }
}
