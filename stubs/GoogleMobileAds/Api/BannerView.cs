// Stand-in for Google Mobile Ads Unity plugin (5.x): BannerView. Nothing is drawn; the banner prints
// "[ads] banner shown" when it comes on screen (once loaded) and "[ads] banner hidden" when it goes.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A banner ad, on screen from the moment it has loaded until it is destroyed.
    /// </summary>
    public class BannerView
    {
        private bool onScreen;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public void LoadAd(AdRequest request)
        {
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
            if (!onScreen)
            {
                onScreen = true;
                Console.WriteLine("[ads] banner shown");
            }
        }

        public void Destroy()
        {
            if (onScreen)
            {
                onScreen = false;
                Console.WriteLine("[ads] banner hidden");
            }
        }
    }
}
