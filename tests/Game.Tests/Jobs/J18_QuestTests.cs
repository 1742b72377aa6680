/*
 * Runs a quest end to end: each opened crate adds 0.02 to Quest.Charge, and the begin button stays
 * disabled until the charge is full. Starting the quest empties the charge and, with the seed
 * fixed, plans a run whose end round and battle are known up front. After it plays out, the test
 * checks the gem and scrap totals, that they reached the resources, and the results panel.
 */
using Xunit;

namespace Jobs
{
    public class J18_QuestTests
    {
        [Fact]
        public void AFullChargeRunsAQuestThroughChestsAndEnemiesPayingGemsAndScrapsThenShowsTheResults()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                run.Scene.Settings.SetPowerSave(false); // else the idle game sleeps 16 ms a frame (Scene.LateUpdate)
                // Passing true also finds the quest UI while its tab is inactive.
                UITQuest quest = UnityEngine.Object.FindObjectOfType<UITQuest>(true);
                Assert.Contains("TAB_Quest/BTN_BeginQuest (not interactable)", run.Run("tapat Crate(Clone)", "click BTN_Quest", "wait 1", "show"));
                // One crate gives 0.02, so 50 crates fill the charge to 1.
                Assert.Equal(0.02f, game.Quest.Charge, 4);

                for (int i = 0; i < 49; i++)
                    game.NotifyCrateOpened(null); // 50 crates in all fill the charge
                float gems = game.Resources[1].Amount, scraps = game.Resources[0].Amount;
                Assert.DoesNotContain("BTN_BeginQuest (not interactable)", run.Run("frames 1", "show"));
                UnityEngine.Random.InitState(0); // this run: 3 rounds, the hero falls to the 2nd enemy of the last
                run.Run("click BTN_BeginQuest");
                Assert.Equal(0f, game.Quest.Charge);
                // EndRound and EndBattle count from zero: round 2 is the third round and battle 1
                // the second enemy.
                Assert.Equal(2, quest.Run.EndRound);
                Assert.Equal(1, quest.Run.EndBattle);

                string shown = run.Run("wait 25", "show");
                Assert.Equal(8f, quest.TotalGems); // 3 chests, then 3, then 2
                // Each beaten enemy pays ten seconds of estimated income.
                float perEnemy = game.EstimateIncomePerSecond() * 10f;
                Assert.Equal(3 * perEnemy, quest.TotalScraps, 0); // 2 enemies beaten, then 1
                Assert.Equal(gems + 8, game.Resources[1].Amount);
                // Greater-or-equal, because the towers keep earning scraps during the 25 s the
                // quest runs.
                Assert.True(game.Resources[0].Amount - scraps >= quest.TotalScraps);
                Assert.Contains("TAB_Quest/Results/TXT_Rounds = \"Rounds: 3\"", shown);
                Assert.Contains("TAB_Quest/Results/TXT_Gems = \"Gems: 8\"", shown);
                Assert.Contains("TAB_Quest/Results/TXT_Scraps = \"Scraps: " + UIGame.StringifyValue(quest.TotalScraps) + "\"", shown);
                Assert.Contains("TAB_Quest/BTN_BeginQuest (not interactable)", shown);
            }
        }
    }
}
