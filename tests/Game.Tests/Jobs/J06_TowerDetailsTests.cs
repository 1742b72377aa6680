/*
 * Checks the tower details dialog. A crate is opened and the new tower's screen position is read
 * from the show dump with a regular expression. Holding there brings up the name, buy count, cost
 * and income. After one tower is bought, the shop card's help button opens the same dialog with
 * the count at 1 and the scrap cost raised from 50 to 57.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Jobs
{
    public class J06_TowerDetailsTests
    {
        const string Dlg = "UI/DialogBoxManager/DLG_TowerDetails/";

        [Fact]
        public void HoldingATowerOrTheShopsHelpShowsItsNameCountsCostsAndIncome()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                string o = run.Run("tapat Crate(Clone)", "wait 3", "show");
                Match at = Regex.Match(o, @"Tower1\(Clone\) @ (\d+),(\d+)");
                // The dump is the failure message, so a missed match shows what was on screen.
                Assert.True(at.Success, o);
                // Groups 1 and 2 are the x and y captured after the @ in the dump.
                o = run.Run("hold " + at.Groups[1] + " " + at.Groups[2] + " 1", "show");
                Assert.Contains(Dlg + "TXT_Name = \"Tower 1\"", o);
                Assert.Contains(Dlg + "TXT_BuyCount = \"Bought: 0\"", o);
                Assert.Contains(Dlg + "TXT_Cost = \"Cost: 50 scraps, 1 gems\"", o);
                Assert.Contains(Dlg + "TXT_Income = \"Income: 1.3/s\"", o);

                run.Run("click DLG_TowerDetails/BTN_OK", "click BTN_Shop", "wait 1", "click ShopItem(Clone)", "wait 1", "click BTN_Buy");
                o = run.Run("click ShopItem(Clone)/BTN_Help", "show");
                Assert.Contains(Dlg + "TXT_Name = \"Tower 1\"", o);
                Assert.Contains(Dlg + "TXT_BuyCount = \"Bought: 1\"", o);
                Assert.Contains(Dlg + "TXT_Cost = \"Cost: 57 scraps, 1 gems\"", o);
            }
        }
    }
}
