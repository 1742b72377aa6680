// Stand-in for Google Mobile Ads Unity plugin (5.x): RewardedAd. Loading always succeeds; showing
// "plays" the video at once (printed) and raises the events a watched-to-the-end ad raises.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A rewarded video ad; each loaded ad is shown once.
    /// </summary>
    public class RewardedAd
    {
        private readonly string adUnitId;
        private bool loaded;

        public RewardedAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        // The stand-in always loads, so it never raises this one.
#pragma warning disable CS0067
        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;
#pragma warning restore CS0067

        public event EventHandler<AdErrorEventArgs> OnAdFailedToShow;

        public event EventHandler<Reward> OnUserEarnedReward;

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                if (OnAdFailedToShow != null)
                {
                    OnAdFailedToShow(this, new AdErrorEventArgs { Message = "The ad has not loaded." });
                }
                return;
            }

            loaded = false;
            Reward reward = new Reward { Type = "reward", Amount = 1 };
            Console.WriteLine("[ads] rewarded video " + adUnitId + " played to the end: " + reward.Amount + " " + reward.Type);
            if (OnUserEarnedReward != null)
            {
                OnUserEarnedReward(this, reward);
            }
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }
    }
}
