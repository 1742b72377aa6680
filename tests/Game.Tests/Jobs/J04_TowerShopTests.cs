/*
 * Walks through the tower shop on a game past the tutorial, reading results from the runner's show
 * dump, the stats' per-type buy counts and the stage's towers. The cases are a closed card, a
 * purchase with scraps, the gems dialog and its Market link, a confirmed gem purchase, a full
 * slotted stage, and a free tower after a rewarded ad once a higher tier is reached. Last comes
 * the 16-tower limit of the stage without slots. Each step relies on the resources and towers left
 * by the one before, so their order matters.
 */
using Xunit;

namespace Jobs
{
    public class J04_TowerShopTests
    {
        [Fact]
        public void ShopListsUnlockedTypesOpensCardsBuysWithScrapsOrGemsRefusesWithoutSlotsAndGivesOneForAnAd()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                Stage stage = game.Earth.Stages[0];
                GameStats.TowerData[] bought = game.Stats.Towers;
                string o = run.Run("click BTN_Shop", "wait 1", "show");
                Assert.Contains("ShopItem(Clone)/TXT_Title = \"Tower 1\"", o);
                Assert.DoesNotContain("Tower 2", o);
                Assert.DoesNotContain("BTN_Buy", o); // the card is still closed

                Assert.Contains("BTN_Buy/TXT_Cost = \"50\"", run.Run("click ShopItem(Clone)", "wait 1", "show"));
                Assert.True(game.Stats.GetTowerUnlocked(stage.TowerTypes.Towers[0]));
                run.Run("click ShopItem(Clone)/BTN_Buy");
                Assert.Equal(1, bought[0].BuyCount_Standard);
                Assert.Single(stage.Towers);
                // Under 951 scraps shows the tower's price was taken.
                Assert.True(game.Resources[0].Amount < 951);

                // No gems: the insufficient dialog, whose Market button opens the offers tab.
                o = run.Run("click ShopItem(Clone)/BTN_BuyGems", "show");
                Assert.Contains("DLG_InsufficientResource/TXT_Title = \"Gems?\"", o);
                run.Run("click BTN_Market", "wait 1");
                Assert.True(game.GameUI.WorldUI.TAB_Offers.IsActive);

                game.Resources[1].Amount = 5;
                o = run.Run("click BTN_Shop", "wait 1", "click ShopItem(Clone)/BTN_BuyGems", "show");
                Assert.Contains("\"Are you sure you want to buy this tower with 1 Gems?\"", o);
                run.Run("click DLG_GenericConfirmImg/BTN_OK", "wait 1");
                // 5 gems minus the 1-gem price from the confirm text leaves 4.
                Assert.Equal(4f, game.Resources[1].Amount);
                Assert.Equal(1, bought[0].BuyCount_Premium);
                Assert.Equal(2, stage.Towers.Count);

                // 12 slots, one holding the tutorial's crate: the tenth tower finds none.
                game.Resources[0].Amount = 1e6f;
                // Two towers plus nine more make 11, which fill all 12 slots together with the
                // crate.
                for (int i = 0; i < 9; i++)
                    run.Run("click ShopItem(Clone)/BTN_Buy");
                Assert.Equal(11, stage.Towers.Count);
                // This tenth purchase in the row finds no free slot, and the tower count stays at
                // 11.
                o = run.Run("click ShopItem(Clone)/BTN_Buy", "show");
                Assert.Contains("DLG_GenericMessage/TXT_Title = \"No slots!\"", o);
                Assert.Equal(11, stage.Towers.Count);

                // Tier 6 reached: Tower 2 can be bought, and for free after an ad (it takes the
                // place of the least worth: the crate).
                game.Stats.MaxTowerLevel = 5;
                o = run.Run("click DLG_GenericMessage/BTN_OK", "wait 1", "show");
                Assert.Contains("ShopItem(Clone)/TXT_Title = \"Tower 6\"", o);
                run.Run("click ShopItem(Clone)#2", "wait 1");
                o = run.Run("click ShopItem(Clone)#2/BTN_BuyAd", "click DLG_GenericConfirmImg/BTN_OK", "wait 1", "show");
                Assert.Contains("[ads] rewarded video", o);
                Assert.Contains("Sequence_TowerSpawn/TXT_Name = \"Tower 2\"", o);
                Assert.Equal(0, bought[1].BuyCount); // a free tower is no purchase
                Assert.Equal(12, stage.Towers.Count);
                // The ad tower took the crate's slot, which is how a twelfth tower fits on a full
                // stage.
                Assert.Empty(((SSlotted)stage).Boxes);
                Assert.Contains(stage.Towers, t => t.Type == stage.TowerTypes.Towers[1]);

                // The globe stage has no slots but room for 16 towers.
                game.Stats.MaxTowerLevel = 16;
                game.Resources[0].Amount = 1e12f;
                run.Run("wait 1", "click BTN_Shop", "wait 1", "click ShopItem(Clone)#13", "wait 1");
                for (int i = 0; i < 16; i++)
                    run.Run("click ShopItem(Clone)#13/BTN_Buy");
                // All 16 purchases from card 13 land on Earth.Stages[2].
                Assert.Equal(16, game.Earth.Stages[2].Towers.Count);
                // The seventeenth purchase is refused with No space! and adds nothing.
                Assert.Contains("DLG_GenericMessage/TXT_Title = \"No space!\"", run.Run("click ShopItem(Clone)#13/BTN_Buy", "show"));
                Assert.Equal(16, game.Earth.Stages[2].Towers.Count);
            }
        }
    }
}
