/*
 * Checks the message icons. Buying the daily gems upgrade, starting a sale and forcing the lucky
 * draw timer below zero by reflection each add an icon. Clicking an icon opens DLG_Message with
 * its title and a claim that pays. Icons are addressed by #n: the daily gems at #3, the sale at #2
 * and the lucky draw as the first. The last part checks the row still shows three icons when a
 * fourth draw arrives, all at full scale.
 */
using System.Reflection;
using Xunit;

namespace Jobs
{
    public class J21_MessagesTests
    {
        const string Dlg = "UI/DialogBoxManager/DLG_Message/";

        [Fact]
        public void LuckyDrawDailyGemsAndSaleIconsShowTheirDialogsAndClaimPays()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                game.Resources[1].Amount = 10;
                run.Run("tapat Crate(Clone)", "click BTN_Upgrades", "wait 1", "click Tech_DailyGems(Clone)/BTN_Buy", "click TAB_Upgrades/BTN_Close", "wait 1");
                // The upgrade costs all 10 gems.
                Assert.Equal(0f, game.Resources[1].Amount);

                // A day later (with a sale starting) and the lucky draw's timer run out.
                J12_OffersTests.SaleStartsNow(game);
                // nextWildcardTimer is private, so reflection sets it; a negative value makes the
                // draw due on the next frames.
                FieldInfo timer = typeof(Game).GetField("nextWildcardTimer", BindingFlags.NonPublic | BindingFlags.Instance);
                timer.SetValue(game, -0.5f);
                string o = run.Run("frames 2", "show");
                Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(o, "button UI/UIGame/Messages/Message\\(Clone\\)").Count);

                o = run.Run("click Message(Clone)#3", "show");
                Assert.Contains(Dlg + "TMP_Title = \"Special Delivery\"", o);
                Assert.Contains(Dlg + "TMP_Message = \"You earned 2 daily gems!\"", o);
                run.Run("click BTN_Claim", "wait 2");
                // The daily message paid 2 gems, starting from 0 after the purchase.
                Assert.Equal(2f, game.Resources[1].Amount);

                Assert.Contains(Dlg + "TMP_Title = \"Bonus available!\"", run.Run("click Message(Clone)#2", "show"));
                // Claiming the sale opens the offers tab, which is closed before the next click.
                run.Run("click DLG_Message/BTN_Claim", "click TAB_Offers/BTN_Close", "wait 1");

                o = run.Run("click Message(Clone)", "show");
                Assert.Contains(Dlg + "TMP_Title = \"Lucky Draw\"", o);
                Assert.Contains("Collect 160 scraps.", o);
                float scraps = game.Resources[0].Amount;
                run.Run("click BTN_Claim", "wait 2");
                // Greater-or-equal, because the towers keep earning scraps during the 2 s wait.
                Assert.True(game.Resources[0].Amount >= scraps + 160);
                // No icons remain once all three are claimed.
                Assert.Empty(game.GameUI.MessagesUI.Instances);

                // Three lucky draws; the newest is claimed, and a fourth 0.6 s later pushes the
                // oldest icon out; once the claimed icon is gone, the oldest one shows again.
                for (int i = 0; i < 3; i++) { timer.SetValue(game, -0.5f); run.Run("frames 2"); }
                // Each loop pass above resets the timer with 2 frames between, adding one draw;
                // here the newest, #3, is claimed.
                run.Run("wait 1", "click Message(Clone)#3", "click BTN_Claim", "wait 0.6");
                timer.SetValue(game, -0.5f);
                o = run.Run("wait 2", "show");
                Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(o, "button UI/UIGame/Messages/Message\\(Clone\\)").Count);
                foreach (UIMessages.Instance m in game.GameUI.MessagesUI.Instances)
                    Assert.Equal(1f, m.ItemUI.transform.localScale.x, 3);
            }
        }
    }
}
