/*
 * Taps the merchant in the world and checks that the Market tab opens with its title. The tab then
 * closes with its own button and opens again on a second tap.
 */
using Xunit;

namespace Jobs
{
    public class J23_MerchantTests
    {
        [Fact]
        public void TappingTheMerchantOpensTheMarketTab()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                // The tab is fetched once so that IsActive can be read after each step.
                UITTech market = run.Game.WorldUI.TAB_Offers;
                string shown = run.Run("tapat Merchant", "wait 1", "show");
                Assert.True(market.IsActive);
                Assert.Contains("TAB_Offers/TXT_Title = \"Market\"", shown);

                // The open tab covers the merchant; it closes with its own button and opens again.
                run.Run("click TAB_Offers/BTN_Close", "wait 1");
                Assert.False(market.IsActive);
                run.Run("tapat Merchant", "wait 1");
                Assert.True(market.IsActive);
            }
        }
    }
}
