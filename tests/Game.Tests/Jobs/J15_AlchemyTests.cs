/*
 * Exercises the laboratory panel under the stats tab, with Random.InitState fixing each roll.
 * Melting gems in a mode spends that mode's cost, raises the lab level and adds a rolled
 * percentage to a stat. The costs on the mode buttons change after each melt, and the chance
 * buttons open by lab level. The last part buys the lab bonus through a confirm, then uses a
 * chance option: it spends gems and, after a wait, applies the best result scaled by the bonus.
 */
using UnityEngine;
using Xunit;

namespace Jobs
{
    public class J15_AlchemyTests
    {
        const string Lab = "UI/UIGame/UIWorld/Tabs/TAB_Stats/";

        [Fact]
        public void MeltingGemsInAChosenModeTakesItsCostAndUpgradesTheLabAndTheChancePanelSpendsGems()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                TechGLab.LaboratoryData lab = game.Technology.Laboratory;
                // Fifty gems cover both melts, the 10-gem bonus and the 10-gem chance option, so
                // the gems step 49, 48, 38, 28.
                game.Resources[1].Amount = 50;
                string o = run.Run("click BTN_Stats", "wait 1", "show");
                Assert.Contains(Lab + "BTN_Mode2/TXT_Cost = \"1\"", o);
                Assert.Contains(Lab + "TXT_Research = \"Research: Income\"", o);
                Assert.Contains(Lab + "Chance/BTN_Chance1 (not interactable)", o); // opens at level 1

                Random.InitState(2); // rolls 0.77: the large mode's best result, +15%
                o = run.Run("click BTN_Melt", "wait 5", "show");
                // The first melt uses the mode already selected and costs the 1 gem its button
                // showed.
                Assert.Equal(49f, game.Resources[1].Amount);
                Assert.Equal(1, lab.Level);
                // The lab's research is Income, so +15% moves the income factor from 1 to 1.15.
                Assert.Equal(1.15f, game.Technology.State.StandardIncomeFactor, 4);
                Assert.Contains(Lab + "BTN_Stat0/Text = \"+15%\"", o);
                Assert.Contains(Lab + "BTN_Mode1/TXT_Cost = \"1\"", o);
                Assert.Contains(Lab + "BTN_Mode2/TXT_Cost = \"3\"", o);

                Random.InitState(1); // rolls 0.25: the medium result, +5%
                // BTN_Mode1 switches to the medium mode before melting, and its 1-gem cost takes
                // the gems from 49 to 48.
                o = run.Run("click BTN_Mode1", "click BTN_Melt", "wait 5", "show");
                Assert.Equal(48f, game.Resources[1].Amount);
                Assert.Equal(2, lab.Level);
                Assert.Contains(Lab + "BTN_Stat1/Text = \"+5%\"", o);

                // UIChance: a research option takes its gems, the lab bonus after a confirm.
                run.Run("click BTN_LabBonus", "click DLG_GenericConfirm/BTN_OK");
                // The lab bonus cost 10 gems: 48 to 38.
                Assert.Equal(38f, game.Resources[1].Amount);
                Assert.Equal(1, lab.BenefitLevel);
                // The item's Factor is read before the chance option so the later check can
                // compare against this base value.
                TechGLab.LaboratoryItem item = lab.Items[game.Technology.Laboratory_GetUpgradeId()];
                float factor = item.Factor;
                o = run.Run("click BTN_Chance0", "wait 2", "show"); // the sure option: -6 + 8 x level 2 gems
                // 38 - 28 = 10 gems, matching -6 + 8 x 2 at lab level 2.
                Assert.Equal(28f, game.Resources[1].Amount);
                Assert.Contains(Lab + "Chance/BTN_Chance2 (not interactable)", o);
                // The slider is half full while the option's wait runs, and BTN_Chance2 stays
                // closed until the level rises.
                Assert.Contains(Lab + "Chance/SLD_Chance = 0.5", o);
                o = run.Run("wait 2.1", "show"); // after the 4 s wait, the best result for the lab's item
                Assert.Equal(3, lab.Level);
                Assert.Equal(factor + 0.15f * 1.1f, item.Factor, 4); // with the lab bonus's 10%
                Assert.DoesNotContain("BTN_Chance2 (not interactable)", o);
            }
        }
    }
}
