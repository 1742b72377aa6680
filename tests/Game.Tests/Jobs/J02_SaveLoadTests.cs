/*
 * Checks that progress survives a restart. It plays the opening to buy a tower, which must rewrite
 * game.sav in the data folder. It then sets scraps, gems, a technology, rank and tavern values,
 * records achievement and tutorial state, saves by pausing and restarts without quitting. After
 * the restart it compares each value. A last gem change then checks that a normal restart, which
 * quits, saves too.
 */
using System.IO;
using Xunit;

namespace Jobs
{
    public class J02_SaveLoadTests
    {
        [Fact]
        public void ProgressSavedOnBuildPauseAndQuitIsRestoredAtTheNextStart()
        {
            GameRunner run = GameRunner.Boot();
            try
            {
                // Play: open the crate (a tower), then buy a tower in the shop; building saves.
                run.Run("wait 2", "click Speech", "wait 1", "tapat Crate(Clone)", "wait 2", "click Speech", "wait 2",
                    "click Speech", "wait 1", "click BTN_Shop", "wait 1", "click ShopItem(Clone)", "wait 1");
                string save = Path.Combine(run.DataDir, "game.sav");
                // These bytes, compared with the file one frame after the purchase, prove that
                // buying wrote the save.
                byte[] before = File.ReadAllBytes(save);
                run.Run("click BTN_Buy", "frames 1");
                Assert.NotEqual(before, File.ReadAllBytes(save));

                // More progress of every kind, saved by a pause; then the process dies.
                Game g = run.Game;
                g.Resources[0].Amount = 12345;
                g.Resources[1].Amount = 25;
                g.Technology.NotifyPurchased(g.Action.Tech_IdleCollect);
                g.Rank.LevelF = 2.5f;
                g.Tavern.Technology.Stools = 5;
                g.Tavern.BribeCount = 3;
                float scraps = g.Resources[0].Amount, ach = g.Achievements.Achievements[1].Progress;
                int tutorial = g.Coordinator.TutorialId;
                Assert.True(ach > 0f);
                run.Run("pause");

                // Restart(false) ends the run without quitting, so these values can only come from
                // the pause's save.
                run = run.Restart(false);
                g = run.Game;
                Assert.Equal(2, g.Earth.Stages[0].Towers.Count);
                Assert.InRange(g.Resources[0].Amount, scraps, scraps + 100); // plus the income of the seconds away
                Assert.Equal(25f, g.Resources[1].Amount);
                Assert.Equal(1, g.Action.Tech_IdleCollect.PurchaseCount);
                Assert.True(g.Technology.State.IdleCollectDuration > 0);
                Assert.Equal(1, g.Stats.GetStat(GameStats.StatTypes.TotalBuys, GameStats.StatScopes.Total));
                Assert.Equal(1, g.Stats.GetStat(GameStats.StatTypes.CrateOpens, GameStats.StatScopes.Total));
                // LevelF 2.5 reloads as CurrentLevel 2.
                Assert.Equal(2, g.Rank.CurrentLevel);
                Assert.Equal(ach, g.Achievements.Achievements[1].Progress, 2);
                Assert.Equal(5, g.Tavern.Technology.Stools);
                Assert.Equal(3, g.Tavern.BribeCount);
                Assert.Equal(tutorial, g.Coordinator.TutorialId);

                // Quitting saves too.
                g.Resources[1].Amount = 40;
                run = run.Restart();
                Assert.Equal(40f, run.Game.Resources[1].Amount);
                Assert.Equal(2, run.Game.Earth.Stages[0].Towers.Count);
            }
            finally
            {
                // Each Restart reassigns run, so this disposes whichever runner is current, even
                // when an assert fails midway.
                run.Dispose();
            }
        }
    }
}
