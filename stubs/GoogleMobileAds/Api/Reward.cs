// Stand-in for Google Mobile Ads Unity plugin (5.x): Reward.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// What the user earned by watching a rewarded ad to the end.
    /// </summary>
    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }
}
