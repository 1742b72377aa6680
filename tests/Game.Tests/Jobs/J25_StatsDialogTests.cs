/*
 * Plays the tutorial's first steps from a fresh boot, opens the stats dialog from the menu and
 * checks its totals: 1k scraps, no gems or merges, one tower bought and no prestiges. Times depend
 * on the frames run, so they are matched by patterns.
 */
using Xunit;

namespace Jobs
{
    public class J25_StatsDialogTests
    {
        [Fact]
        public void StatsDialogShowsTheTotalsAndPlayTimes()
        {
            using (GameRunner run = GameRunner.Boot())
            {
                // The tutorial's first steps: open the crate, then buy a tower in the shop.
                run.Run("wait 2", "click Speech", "wait 1", "tapat Crate(Clone)", "wait 2", "click Speech", "wait 2",
                    "click Speech", "wait 1", "click BTN_Shop", "wait 1", "click ShopItem(Clone)", "wait 1", "click BTN_Buy", "wait 1");

                string shown = run.Run("click BTN_Menu", "click BTN_GameStats", "wait 1", "show");
                Assert.Contains("DLG_Stats/TXT_TR0 = \"Scraps earned: 1k\"", shown);
                Assert.Contains("DLG_Stats/TXT_TR1 = \"Gems earned: 0\"", shown);
                Assert.Contains("DLG_Stats/TXT_TMerge = \"Merges: 0\"", shown);
                Assert.Contains("DLG_Stats/TXT_TBuys = \"Towers bought: 1\"", shown);
                // The scripted waits add up to 13 s, so the play time shows a 1 followed by one
                // more digit.
                Assert.Matches("DLG_Stats/TXT_ActiveGameTime = \"Play time: 1[0-9]s\"", shown);
                Assert.Contains("DLG_Stats/TXT_PrestigeCount = \"Prestiges: 0\"", shown);
                // Prestige times are only checked as whole seconds, since no prestige has happened
                // yet.
                Assert.Matches("DLG_Stats/TXT_CurrentPrestige = \"[0-9]+ sec\"", shown);
                Assert.Matches("DLG_Stats/TXT_FastestPrestige = \"[0-9]+ sec\"", shown);
            }
        }
    }
}
