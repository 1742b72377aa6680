// Stand-in for Google Mobile Ads Unity plugin (5.x): AdErrorEventArgs.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Why an ad failed to load or to show.
    /// </summary>
    public class AdErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
