/*
 * Walks through the tavern, which is absent before a prestige. The test sets the prestige count
 * and 100 gems, restarts, then builds the bar, stools and a table with gems. Two bribes each pay 5
 * souls, the first through a review dialog and the second for 15 gems. A souls-priced upgrade
 * raises the income factor, and the three stools pay souls over time. Last it taps a shield to
 * open the prestige tab and closes the tavern back to stage 0.
 */
using Xunit;

namespace Jobs
{
    public class J19_TavernTests
    {
        [Fact]
        public void AfterTheFirstPrestigeTheTavernBuildsWithGemsUpgradesWithSoulsPaysSoulsBribesOpensAShieldAndGoesBack()
        {
            GameRunner run = GameRunner.BootPastTutorial();
            try
            {
                Assert.DoesNotContain("BTN_Tavern", run.Run("show"));
                run.Game.Stats.PrestigeCount = 1; // as after the first prestige (J10)
                run.Game.Resources[1].Amount = 100;
                // Restart returns a new runner, so run is reassigned, and the finally disposes
                // whichever runner is current.
                run = run.Restart();
                Game game = run.Game;
                run.Scene.Settings.SetPowerSave(false); // else the idle game sleeps 16 ms a frame (Scene.LateUpdate)
                TechnologyTavern tech = game.Tavern.Technology;

                string shown = run.Run("wait 2", "click BTN_Tavern", "wait 3", "show");
                Assert.Contains("UITavern/TXT_Gems = \"100 gems\"", shown);
                Assert.Contains("Text = \"Welcome to the tavern, commander!\"", shown);

                shown = run.Run("click Speech", "click BTN_Build", "wait 1", "click Bar/BTN_Buy", "click Stool/BTN_Buy", "click Table/BTN_Buy", "wait 1", "show");
                // Counts after one Buy click on each of the bar, stool and table.
                Assert.Equal(new[] { 1, 3, 2 }, new[] { tech.Bar, tech.Stools, tech.Tables });
                Assert.Equal(100 - 10 - 1 - 35, game.Resources[1].Amount); // bar 10, third stool 1, second table 35
                Assert.Contains("world  TavernHall/Table1", shown);

                // The first bribe asks for a review (the store page opens), the next costs gems.
                float souls = game.Resources[2].Amount;
                string o = run.Run("click TAB_Build/BTN_Close", "click BTN_Bribe", "wait 1", "show", "click DLG_ReviewBribe/BTN_OK", "wait 2");
                Assert.Contains("DLG_ReviewBribe/TXT_Text = \"There's 5 Souls souls in it for ya.\"", o);
                Assert.Contains("market://details?id=", o);
                Assert.Contains("DLG_GenericConfirm/TXT_Text = \"Spend 15 Gems to gain 5 Souls?\"", run.Run("click BTN_Bribe", "wait 1", "show"));
                run.Run("click DLG_GenericConfirm/BTN_OK", "wait 2");
                // The count of 2 includes both the review bribe and the paid one.
                Assert.Equal(2, game.Tavern.BribeCount);
                Assert.InRange(game.Resources[2].Amount - souls, 10f, 11.1f); // 5 each (and a stool may pay meanwhile)
                // 54 is 100 less the 46 spent on building; the paid bribe takes 15 more.
                Assert.Equal(54 - 15, game.Resources[1].Amount);
                souls = game.Resources[2].Amount;

                run.Run("click BTN_TavUpgrades", "wait 1", "click \"Strong Ale(Clone)/BTN_Buy\"", "wait 1", "click TAB_Upgrades/BTN_Close");
                Assert.Equal(1, tech.GetItem("Strong Ale").PurchaseCount);
                // One Strong Ale purchase sets StandardIncomeFactor to 1.1.
                Assert.Equal(1.1f, game.Technology.State.StandardIncomeFactor, 4);
                Assert.InRange(souls - game.Resources[2].Amount, 8.9f, 10f); // 10 souls (less a stool's pay)

                souls = game.Resources[2].Amount;
                run.WaitSteadily(60); // each of the 3 stools pays once a minute, 1.1 souls with the bar
                // 3 stools x 1.1 = 3.3 souls, checked to 2 decimal places.
                Assert.Equal(souls + 3.3f, game.Resources[2].Amount, 2);

                Assert.Contains("TAB_Prestige/TXT_PCount = \"Prestiges: 1\"", run.Run("tapat Shield1", "wait 1", "show"));
                shown = run.Run("click UITavern/BTN_Close", "wait 3", "show");
                Assert.DoesNotContain("UITavern", shown);
                // Closing the tavern returns to the first stage's HUD.
                Assert.Contains("HUD/TXT_StageName = \"Stage0\"", shown);
            }
            finally
            {
                run.Dispose();
            }
        }
    }
}
