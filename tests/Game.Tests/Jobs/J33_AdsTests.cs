/*
 * Toggles the banner advert from the menu and checks that, while it shows, the advert bonus raises
 * estimated income, and that turning it off removes the bonus. It then fakes ten minutes away with
 * idle collection bought, and checks that the idle dialog's Double button stays locked until a
 * rewarded advert is ready.
 */
using System;
using Xunit;

namespace Jobs
{
    public class J33_AdsTests
    {
        [Fact]
        public void TheBannerShowsUntilTurnedOffAndTheIdleDialogsDoubleWaitsForARewardedAd()
        {
            using (GameRunner run = GameRunner.Boot())
            {
                Game g = run.Game;
                // Tapping the first crate gives a tower, so the income estimate below has
                // something to compare against.
                run.Run("wait 2", "click Speech", "wait 1", "tapat Crate(Clone)", "wait 2");
                float income = g.EstimateIncomePerSecond();
                Assert.Contains("BTN_BannerAds/TXT_BannerAds = \"OFF\"", run.Run("click BTN_Menu", "wait 1", "show"));
                string o = run.Run("click BTN_BannerAds", "wait 1", "show");
                Assert.Contains("[ads] banner shown", o);
                Assert.Contains("BTN_BannerAds/TXT_BannerAds = \"ON\"", o);
                Assert.True(g.Technology.HasAdvertBonus);
                Assert.True(g.EstimateIncomePerSecond() > income);
                Assert.Contains("[ads] banner hidden", run.Run("click BTN_BannerAds", "wait 1", "click BTN_Resume", "wait 1"));
                Assert.False(g.Technology.HasAdvertBonus);

                // Ten minutes away with idle collection: the idle dialog's Double waits for a ready ad
                // (J20 plays it and checks the second payment).
                g.Technology.NotifyPurchased(g.Action.Tech_IdleCollect);
                // Moving the last update time back ten minutes makes the pause and resume count
                // ten minutes of idle income.
                g.UpdateTime = DateTime.UtcNow.AddMinutes(-10);
                run.Scene.AdvertManager.EnableReward = false;
                string shown = run.Run("pause", "resume", "wait 3", "show");
                Assert.Contains("DLG_IdleIncome/TXT_Earned = \"+800\"", shown);
                Assert.Contains("DLG_IdleIncome/BTN_Double (not interactable)", shown);
                run.Scene.AdvertManager.EnableReward = true;
                Assert.DoesNotContain("BTN_Double (not interactable)", run.Run("frames 2", "show"));
            }
        }
    }
}
