/*
 * Checks the upgrades tab through the show dump and TechnologyGame state. With no gems, buying
 * Scrap Income opens the insufficient dialog and leaves the factor at 1. With 50 gems, Scrap
 * Income and Crate Drop are bought, changing the income factor and crate interval. Reopening lists
 * Crate Swipe, which needs Crate Drop. Its single level maxes it, so its cost text disappears, its
 * button shows the Maxed sprite and further clicks charge nothing. Last, the help dialog shows
 * level and total effect.
 */
using UnityEngine.UI;
using Xunit;

namespace Jobs
{
    public class J11_TechUpgradesTests
    {
        const string Tab = "UI/UIGame/UIWorld/Tabs/TAB_Upgrades/";

        [Fact]
        public void UpgradesTabListsMetItemsSelectsBuysChangesStateShowsMaxHelpAndInsufficient()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                TechnologyGame tech = game.Technology;
                string o = run.Run("click BTN_Upgrades", "wait 1", "show");
                Assert.Contains("List/Tech_Income(Clone)/BTN_Buy/TXT_Cost = \"5\"", o);
                Assert.DoesNotContain("Tech_CrateSwipe", o); // needs Crate Drop first

                o = run.Run("click Tech_Income(Clone)/BTN_Buy", "show");
                Assert.Contains("DLG_InsufficientResource/TXT_Title = \"Gems?\"", o);
                Assert.Equal(1f, tech.State.StandardIncomeFactor);

                game.Resources[1].Amount = 50;
                o = run.Run("click DLG_InsufficientResource/BTN_OK", "click Tech_Income(Clone)", "show");
                Assert.Contains(Tab + "TXT_Selected = \"Scrap Income All towers earn 25% more scraps. 5 Gems\"", o);
                run.Run("click Tech_Income(Clone)/BTN_Buy", "click Tech_CrateDrop(Clone)/BTN_Buy");
                // 50 minus Scrap Income's 5 gems leaves 45, so only that purchase was paid in
                // gems.
                Assert.Equal(45f, game.Resources[1].Amount);
                Assert.Equal(1.25f, tech.State.StandardIncomeFactor, 4);
                Assert.Equal(12f, tech.State.BoxInterval);
                // One frame later the row shows the current +25% and the next level's value.
                Assert.Contains("Tech_Income(Clone)/TXT_Values = \"+25% > +56%\"", run.Run("frames 1", "show"));

                // Reopened, the tab lists what Crate Drop unlocked; Crate Swipe has one level.
                run.Run("click TAB_Upgrades/BTN_Close", "click BTN_Upgrades", "wait 1", "click Tech_CrateSwipe(Clone)/BTN_Buy", "wait 2");
                TechItem swipe = tech.Items[System.Array.FindIndex(tech.Items, i => i.name == "CrateSwipe")];
                Assert.True(swipe.IsComplete);
                // 45 minus the 30 left means Crate Swipe cost 15 gems.
                Assert.Equal(30f, game.Resources[1].Amount);
                o = run.Run("show");
                Assert.DoesNotContain("Tech_CrateSwipe(Clone)/BTN_Buy/TXT_Cost", o); // MAX: the maxed button
                // The maxed state shows only in the button's sprite, read here through its target
                // graphic.
                Button buy = UnityEngine.GameObject.Find("Tech_CrateSwipe(Clone)").transform.Find("BTN_Buy").GetComponent<Button>();
                Assert.Equal("Maxed", ((Image)buy.targetGraphic).sprite.name);
                run.Run("click Tech_CrateSwipe(Clone)/BTN_Buy");
                Assert.Equal(30f, game.Resources[1].Amount);
                Assert.Equal(1, swipe.PurchaseCount);

                o = run.Run("click Tech_Income(Clone)/BTN_Help", "show");
                Assert.Contains("DLG_TechItem/TXT_Name = \"Scrap Income\"", o);
                Assert.Contains("DLG_TechItem/TXT_Level = \"Level 1, bought 1\"", o);
                Assert.Contains("DLG_TechItem/TXT_EffectT = \"Total: +25%\"", o);
            }
        }
    }
}
