// Stand-in for UnityEngine.Purchasing.WindowsStore (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Names the WindowsStore store in IDs.
    /// </summary>
    public class WindowsStore
    {
        public const string Name = "WinRT";
    }
}
