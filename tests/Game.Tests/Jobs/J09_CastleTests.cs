/*
 * Merges two forced tier-17 towers four times and checks the result after each merge. The castle
 * level rises by one, the view moves to the castle stage at index 3, and the dragon egg shows its
 * top for levels 1–2, the baby at 3 and the hatched dragon at 4. It then checks that stage 2 holds
 * no towers and that the egg belongs to stage 2. Last, it checks the castle's scrap payout over
 * 3.1 s.
 */
using UnityEngine;
using Xunit;

namespace Jobs
{
    public class J09_CastleTests
    {
        [Fact]
        public void MergingTheTopTierLevelsTheCastleUntilTheDragonHatches()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                SCastle castleStage = (SCastle)game.Earth.Stages[3];
                // Each pass expects the castle level to equal the pass number, so the castle must
                // start at level 0.
                for (int level = 1; level <= 4; level++)
                {
                    game.ForceSpawnTower(17);
                    game.ForceSpawnTower(17);
                    // The show output is taken before the 3 s wait, so the castle texts are read
                    // right after the merge.
                    string shown = run.Run("wait 1", "dragto Stage2/Tower18(Clone) Stage2/Tower18(Clone)#2", "wait 2", "show");
                    run.Run("wait 3"); // the egg's entry has played: a closed egg, then the baby, then hatched and empty
                    DragonEgg egg = Object.FindObjectOfType<DragonEgg>();
                    Assert.Equal(level <= 2, egg.EggTop.activeSelf);
                    Assert.Equal(level == 3, egg.BabyDragon[0].activeSelf);

                    Assert.Equal(level, game.Stats.CastleLevel);
                    Assert.Equal(3, game.Earth.StageId); // the castle stage is shown
                    Assert.Contains("Earth/Stage3/Castle/Level = \"" + level + "\"", shown);
                    Assert.Contains("TXT_CastleLevel = \"Castle Level " + level + "\"", shown);
                    Assert.Equal(level >= 4, castleStage.Castle.Hatched);
                    Assert.Equal(level >= 4, castleStage.Dragon.gameObject.activeSelf);
                }
                Assert.Empty(game.Earth.Stages[2].Towers);
                Assert.Equal(2, Object.FindObjectOfType<DragonEgg>().StageId);

                // The castle pays level x 1.284m scraps every 3 s (one or two payouts in 3.1 s).
                float scraps = game.Resources[0].Amount;
                run.Run("wait 3.1");
                // At level 4, one payout is 4 × 1.284m ≈ 5.14m and two are ≈ 10.27m, so the bounds
                // of 5.12m to 10.32m accept either case.
                Assert.InRange(game.Resources[0].Amount - scraps, 4 * 1.28e6f, 8 * 1.29e6f);
            }
        }
    }
}
