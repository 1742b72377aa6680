/*
 * Checks crates on the first slotted stage. Buying Crate Drop and waiting 14 seconds raises the
 * count from the saved one crate to three, each bound to its own slot. Three taps open them into
 * towers in those same slots. Each open adds the crate-opened XP and quest charge. The diamond
 * chance is forced to 1 before the last tap, which pays one gem.
 */
using Xunit;

namespace Jobs
{
    public class J03_CratesTests
    {
        [Fact]
        public void CratesDropIntoFreeSlotsAndTappingOneOpensItIntoATowerWithXpChargeAndAGem()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                SSlotted stage = (SSlotted)game.Earth.Stages[0];
                Assert.Single(stage.Boxes); // the tutorial's first crate, kept in the save
                run.Run("click BTN_Upgrades", "wait 1", "click Tech_CrateDrop(Clone)/BTN_Buy", "click BTN_Close", "wait 14");
                Assert.Equal(3, stage.Boxes.Count);
                foreach (EBox box in stage.Boxes)
                    Assert.Same(box, stage.GetSlotForEntity(box).BoundItem);

                float xp = game.Rank.LevelF;
                run.Run("tapat Crate(Clone)", "wait 1", "tapat Crate(Clone)", "wait 1");
                // Gems are counted after two opens, so only the last, forced open may add one.
                float gems = game.Resources[1].Amount;
                game.Technology.State.CrateDiamondChance = 1f; // "sometimes a gem": this time surely
                run.Run("tapat Crate(Clone)", "wait 1");

                Assert.Empty(stage.Boxes);
                Assert.Equal(3, stage.Towers.Count);
                foreach (ETower tower in stage.Towers)
                    Assert.Same(tower, stage.GetSlotForEntity(tower).BoundItem);
                Assert.Equal(xp + 3 * Game.LevelXP_CrateOpened, game.Rank.LevelF, 4);
                Assert.Equal(0.06f, game.Quest.Charge, 4);
                Assert.Equal(gems + 1, game.Resources[1].Amount);
            }
        }
    }
}
