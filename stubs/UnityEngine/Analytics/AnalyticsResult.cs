// Stand-in for UnityEngine.Analytics.AnalyticsResult (Unity Analytics).

namespace UnityEngine.Analytics
{
    /// <summary>
    /// The outcome of sending an analytics event.
    /// </summary>
    public enum AnalyticsResult
    {
        Ok
    }
}
