/*
 * Drives the prize wheel through GameRunner script commands and seeds Unity's random generator so
 * that each spin stops on a known segment. A gem prize is credited to the resources and leaves the
 * roulette slot empty. A timed income upgrade sets the roulette item and the income factor, and
 * both reset once its duration runs out.
 */
using Xunit;

namespace Jobs
{
    public class J14_WheelTests
    {
        const string Wheel = "UI/UIGame/UIWorld/Tabs/Wheel/";

        // Spins after the ad; the seed fixes where the wheel stops.
        static string Spin(GameRunner run, int seed)
        {
            run.Run("click BTN_Wheel", "wait 1", "click BTN_Spin");
            // Seeding after the wheel opens and right before the ad confirm ties the outcome to
            // the seed: seed 8 gives 15 gems below, and seed 2 gives the triple income upgrade.
            UnityEngine.Random.InitState(seed);
            return run.Run("click DLG_GenericConfirm/BTN_OK", "wait 9", "show");
        }

        [Fact]
        public void WheelSpinsAfterAnAdDeliversItsPrizeOrKeepsItsUpgradeForItsDurationAndKeepOpensOffers()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                run.Run("click BTN_Offers", "wait 1");
                string o = Spin(run, 8);
                Assert.Contains("[ads] rewarded video", o);
                Assert.Contains(Wheel + "TXT_Result = \"15 gems\"", o);
                run.Run("click BTN_Keep", "wait 2");
                // Index 1 is the gem counter in these tests, so 15 shows the prize was credited.
                Assert.Equal(15f, game.Resources[1].Amount);
                Assert.True(game.GameUI.WorldUI.TAB_Offers.IsActive);
                // ItemId -1 means no wheel upgrade is running, so a gem prize leaves the roulette
                // slot empty.
                Assert.Equal(-1, game.Technology.Roulette.ItemId);

                Assert.Contains(Wheel + "TXT_Result = \"Triple scrap income for 10m 00s\"", Spin(run, 2));
                o = run.Run("click BTN_Keep", "wait 2", "show");
                Assert.Equal(6, game.Technology.Roulette.ItemId);
                // Triple income shows as a StandardIncomeFactor of 3, compared to 4 decimal
                // places.
                Assert.Equal(3f, game.Technology.State.StandardIncomeFactor, 4);
                Assert.Contains("TAB_Offers/TXT_Roulette = \"Triple scrap income for ", o);

                // A duration of 1 lets the upgrade expire within the next 2 s wait, after which
                // ItemId returns to -1 and the factor falls back to 1.
                game.Technology.Roulette.Duration = 1f; // ten minutes on
                run.Run("wait 2");
                Assert.Equal(-1, game.Technology.Roulette.ItemId);
                Assert.Equal(1f, game.Technology.State.StandardIncomeFactor, 4);
            }
        }
    }
}
