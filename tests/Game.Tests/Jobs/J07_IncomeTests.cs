/*
 * Checks that two forced tier-1 towers earn by shooting enemies. After 3 seconds the top bar shows
 * the income rate and enemies are still walking in. After 12 more seconds the towers have kills
 * and the scraps gained fall in a band.
 */
using UnityEngine;
using Xunit;

namespace Jobs
{
    public class J07_IncomeTests
    {
        [Fact]
        public void TowersShootTheEnemiesThatWalkInEarningScrapsAndTheHudShowsIncomePerSecond()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                SSlotted stage = (SSlotted)game.Earth.Stages[0];
                ETower a = game.ForceSpawnTower(0), b = game.ForceSpawnTower(0);
                float scraps = game.Resources[0].Amount;

                string shown = run.Run("wait 3", "show");
                Assert.Contains("TopBar/TXT_Income = \"2.7/s (160/min)\"", shown);
                Assert.Contains(Object.FindObjectsOfType<Enemy>(), e => e.transform.position.z > 8); // walking in on the path
                run.Run("wait 12");

                // Kills are kept on each tower's slot stats, so both slots are looked up and
                // summed.
                int kills = stage.GetSlotForEntity(a).Stats.Kills + stage.GetSlotForEntity(b).Stats.Kills;
                Assert.True(kills > 0, "no enemy was shot");
                // Two tier 1 towers: 2 scraps a shot every 1.5 s each, 15 s.
                Assert.InRange(game.Resources[0].Amount - scraps, 32, 48);
            }
        }
    }
}
