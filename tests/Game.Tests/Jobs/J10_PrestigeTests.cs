using System.Linq;
using Xunit;

namespace Jobs
{
    public class J10_PrestigeTests
    {
        [Fact]
        public void PrestigeSaysTheCastleLevelNeededThenPreviewsGemsAndAcceptingPaysThemAndResetsTheRound()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                game.ForceSpawnTower(0);
                game.LevelCastle(); // as merging two top-tier towers does (J9): the castle stage opens
                string shown = run.Run("wait 2", "click BTN_Prestige", "wait 1", "show");
                Assert.Contains("DLG_GenericMessage/TXT_Text = \"Fuse towers to level your castle more before you can prestige.\\nCastle Level: 1 / 4\"", shown);
                Assert.DoesNotContain("DLG_Prestige", shown);

                game.LevelCastle(); game.LevelCastle(); game.LevelCastle();
                game.Resources[0].Amount = 1e10f; // the castle's payouts hardly change the preview
                shown = run.Run("click DLG_GenericMessage/BTN_OK", "wait 1", "click BTN_Prestige", "wait 1", "show");
                Assert.Contains("DLG_Prestige/TXT_Scraps = \"Scraps: 10b\"", shown);
                Assert.Contains("DLG_Prestige/TXT_Gems = \"Gems: +30\"", shown);
                game.Rank.LevelF = 1.5f;

                // The overlay plays the prestige-begin lines with the previewed gems, then prestiges and
                // shows the gems paid.
                Assert.Contains("OPrestige/TXT_Gems = \"+30\"", run.Run("click BTN_Accept", "wait 1", "show"));
                shown = run.Run("click Speech", "wait 1", "click Speech", "wait 2", "show");
                Assert.Equal(1, game.Stats.PrestigeCount);
                float gems = game.Resources[1].Amount;
                Assert.InRange(gems, 30f, 30.1f); // ((log10 scraps - 5)^2 + 5) x 1
                Assert.Contains("OPrestige/TXT_Gems = \"+" + UIGame.StringifyValue(gems) + "\"", shown);
                Assert.Equal(game.Technology.State.StartingScrap, game.Resources[0].Amount, 0);
                Assert.All(game.Earth.Stages, s => Assert.Empty(s.Towers));
                Assert.Equal(0, game.Stats.CastleLevel);
                Assert.Equal(0, game.Stats.MaxTowerLevel);
                Assert.Equal(1f, game.Rank.LevelF); // the part level is dropped
                Assert.Equal(0, game.Earth.StageId);

                // The next loop's prestige-end lines point to the tavern, which opens now; the
                // upgrades after the first prestige are listed.
                Assert.Contains("Text = \"A new round begins. Your gems and upgrades remain.\"", shown);
                shown = run.Run("click Speech", "wait 1", "click Speech", "wait 3", "click BTN_Upgrades", "wait 1", "show");
                Assert.Contains("HUD/BTN_Tavern/Text = \"Tavern\"", shown);
                Assert.Contains("Tech_PrestigeGems(Clone)/TXT_Title", shown);
            }
        }
    }
}
