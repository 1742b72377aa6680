/*
 * Opens the cross-promotion panel in the menu and checks its countdown clock, that the arrows step
 * through the promoted games in a loop, and that Install opens the store link of the game on show.
 */
using Xunit;

namespace Jobs
{
    public class J34_CrossPromoTests
    {
        const string Promo = "UI/Menu/Container/Promo/";

        [Fact]
        public void PromoPanelCountsDownItsArrowsTurnTheGamesAndInstallOpensTheShownGamesStore()
        {
            using (GameRunner run = GameRunner.Boot())
            {
                string o = run.Run("wait 3", "click BTN_Menu", "wait 1", "click BTN_Promo", "wait 2", "show");
                Assert.Contains(Promo + "TXT_Title = \"Shark Jump\"", o);
                Assert.Contains(Promo + "TXT_Clock = \"0:07\"", o);

                o = run.Run("click BTN_PromoNext", "wait 1", "show", "click BTN_Install");
                Assert.Contains(Promo + "TXT_Title = \"Alve Lin\"", o);
                Assert.Contains("[url] https://play.example/store/apps/details?id=com.example.game1", o);

                Assert.Contains(Promo + "TXT_Title = \"Shark Jump\"", run.Run("click BTN_PromoPrev", "wait 1", "show"));
                o = run.Run("click BTN_PromoPrev", "wait 6", "show", "click BTN_Install");
                Assert.Contains(Promo + "TXT_Title = \"Alve Lin\"", o); // round the loop
                // The clock has run down to 0:00 while the same game stays on show, since Install
                // still opens the same link.
                Assert.Contains(Promo + "TXT_Clock = \"0:00\"", o);
                Assert.Contains("com.example.game1", o);
            }
        }
    }
}
