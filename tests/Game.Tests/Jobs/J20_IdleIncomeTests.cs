using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Jobs
{
    public class J20_IdleIncomeTests
    {
        /// <summary>Quits (the game saves), moves the save's UpdateTime (after the version int) back, starts again.</summary>
        static GameRunner ComeBackAfter(GameRunner run, TimeSpan away)
        {
            run.Run("quit");
            string save = Path.Combine(run.DataDir, Persistence.FileName);
            byte[] data = File.ReadAllBytes(save);
            BitConverter.GetBytes(BitConverter.ToInt64(data, 4) - (long)away.TotalSeconds).CopyTo(data, 4);
            File.WriteAllBytes(save, data);
            return run.Restart(false);
        }

        [Fact]
        public void AfterMoreThanAMinuteAwayTheIdleDialogShowsTheEarningsClaimKeepsThemDoubleAddsThemAgainUpgradesOpensTheTech()
        {
            GameRunner run = GameRunner.BootPastTutorial();
            try
            {
                run.Game.Resources[0].Amount = 3000;
                run.Run("tapat Crate(Clone)", "wait 1", "click BTN_Upgrades", "wait 1", "click Tech_IdleCollect(Clone)/BTN_Buy", "click TAB_Upgrades/BTN_Close");
                Assert.Equal(30f, run.Game.Technology.State.IdleCollectDuration);

                run = ComeBackAfter(run, TimeSpan.FromSeconds(50));
                Assert.DoesNotContain("DLG_IdleIncome", run.Run("wait 3", "show"));

                // Claim: the earnings were paid at the start; the dialog only shows them.
                float before = run.Game.Resources[0].Amount;
                run = ComeBackAfter(run, TimeSpan.FromMinutes(10));
                float earned = run.Game.Resources[0].Amount - before;
                string shown = run.Run("wait 3", "show");
                Assert.Contains("DLG_IdleIncome/TXT_Text = \"You got ", shown);
                Assert.Contains(" Scraps while away!\"", shown);
                // The shown amount is the time away's; earned also holds the towers' income of the start's frames.
                float shownEarned = float.Parse(Regex.Match(shown, "DLG_IdleIncome/TXT_Earned = \"\\+([0-9,]+)\"").Groups[1].Value.Replace(",", ""));
                Assert.InRange(shownEarned, earned - earned / 10, earned + 1); // + 1: shown rounded
                Assert.True(earned > 500, "earned " + earned);
                before = run.Game.Resources[0].Amount;
                Assert.DoesNotContain("DLG_IdleIncome", run.Run("click DLG_IdleIncome/BTN_Claim", "wait 3", "show"));
                Assert.InRange(run.Game.Resources[0].Amount - before, 0f, earned / 10);

                // Double: after the rewarded ad the earnings are paid once more.
                before = run.Game.Resources[0].Amount;
                run = ComeBackAfter(run, TimeSpan.FromMinutes(10));
                earned = run.Game.Resources[0].Amount - before;
                before = run.Game.Resources[0].Amount;
                string o = run.Run("wait 3", "click DLG_IdleIncome/BTN_Double", "wait 3");
                Assert.Contains("[ads] rewarded video", o);
                Assert.InRange(run.Game.Resources[0].Amount - before, earned * 0.9f, earned * 1.1f);

                // Double, but the ad turns out not ready when shown (the developer panel's ad switch): nothing more.
                run = ComeBackAfter(run, TimeSpan.FromMinutes(10));
                run.Run("wait 3");
                run.Scene.AdvertManager.EnableReward = false;
                before = run.Game.Resources[0].Amount;
                run.Run("click DLG_IdleIncome/BTN_Double", "wait 3");
                Assert.InRange(run.Game.Resources[0].Amount - before, 0f, earned / 10);
                run.Scene.AdvertManager.EnableReward = true;

                // Upgrades: the dialog closes onto the upgrades tab with the scrap collectors.
                run = ComeBackAfter(run, TimeSpan.FromMinutes(10));
                shown = run.Run("wait 3", "click DLG_IdleIncome/BTN_Upgrades", "wait 2", "show");
                Assert.DoesNotContain("DLG_IdleIncome", shown);
                Assert.Contains("TAB_Upgrades/List/Tech_IdleCollect(Clone)/TXT_Title = \"Scrap Collectors\"", shown);
            }
            finally
            {
                run.Dispose();
            }
        }
    }
}
