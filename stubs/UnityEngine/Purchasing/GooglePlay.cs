// Stand-in for UnityEngine.Purchasing.GooglePlay (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Names the GooglePlay store in IDs.
    /// </summary>
    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }
}
