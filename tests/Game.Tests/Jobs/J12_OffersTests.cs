using System;
using Xunit;

namespace Jobs
{
    public class J12_OffersTests
    {
        /// <summary>
        /// Moves the gem bag's sale onto today (UTC) and the game's clock back a day, so the next
        /// frame sees a sale start.
        /// </summary>
        internal static void SaleStartsNow(Game game)
        {
            TechItem bag = Array.Find(game.Technology.Items, i => i.name == "GemsMedium");
            int offset = (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerDay % bag.Default.Bonus.IntervalDays);
            for (int i = 0; i < bag.Levels.Length; i++)
                bag.Levels[i].Bonus.OffsetDays = offset;
            bag.Default.Bonus.OffsetDays = offset;
            game.UpdateTime = DateTime.UtcNow.AddDays(-1);
        }

        [Fact]
        public void StoreItemsAnswerUnpaidRestoreFailsASaleShowsItsMessageAndAnOfferPaysItsReward()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                string o = run.Run("click BTN_Offers", "wait 1", "click Tech_GemsSmall(Clone)/BTN_Buy", "wait 1");
                Assert.Contains("[iap] purchase gems_small: payment declined", o);
                Assert.Contains("OnPurchaseFailed: FAIL. Product: 'gems_small', PurchaseFailureReason: PaymentDeclined", o);
                Assert.Equal(0f, game.Resources[1].Amount);
                Assert.Equal(0, Array.Find(game.Technology.Items, i => i.name == "GemsSmall").PurchaseCount);

                o = run.Run("click BTN_Restore", "show");
                Assert.Contains("DLG_GenericMessage/TXT_Title = \"Restore Failed\"", o);

                // A sale starts while the market is closed: its message, whose button opens it.
                run.Run("click DLG_GenericMessage/BTN_OK", "click TAB_Offers/BTN_Close", "wait 1");
                SaleStartsNow(game);
                o = run.Run("frames 2", "click Message(Clone)", "show");
                Assert.Contains("DLG_Message/TMP_Title = \"Bonus available!\"", o);
                Assert.Contains("DLG_Message/TMP_Message = \"A sale just started in the market!\"", o);
                Assert.Contains("List/Tech_GemsMedium(Clone)/Bonus/TXT_Bonus = \"+50% ",
                    run.Run("click DLG_Message/BTN_Claim", "wait 1", "show"));
                Assert.True(game.GameUI.WorldUI.TAB_Offers.IsActive);

                // The timed offer: its link opens and its reward (the first, 10 gems) is paid.
                UIOffer offer = game.GameUI.WorldUI.TAB_Offers.GetComponent<UIOffer>();
                o = GameRunner.Capture(() => offer.Invoke(offer.GetNextOffer()));
                Assert.Contains("[url] https://www.facebook.com/", o);
                run.Run("wait 2");
                Assert.Equal(10f, game.Resources[1].Amount);
            }
        }
    }
}
