// Stand-in for Google Mobile Ads Unity plugin (5.x): AdPosition.

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Where a banner sits on the screen.
    /// </summary>
    public enum AdPosition
    {
        Bottom
    }
}
