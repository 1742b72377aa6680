// Stand-in for UnityEngine.Purchasing.AppleAppStore (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Names the AppleAppStore store in IDs.
    /// </summary>
    public class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }
}
