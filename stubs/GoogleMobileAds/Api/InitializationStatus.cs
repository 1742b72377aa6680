// Stand-in for Google Mobile Ads Unity plugin (5.x): InitializationStatus.

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// What MobileAds.Initialize reports once the SDK is ready.
    /// </summary>
    public class InitializationStatus
    {
        internal InitializationStatus()
        {
        }
    }
}
