/*
 * Checks the purchase requirements of tech levels. A parent item must be bought, the tutorial must
 * have reached the listed step, and every named coordinator state must be set. A prestige id hides
 * an item before that prestige and asks for its tower level only at that exact prestige.
 */
using Xunit;

public class TechRequirementTests
{
    [Fact]
    public void AParentItemMustBeBoughtBeforeALevelCanBeBought()
    {
        using (GameRunner run = GameRunner.Boot())
        {
            Game game = run.Game;
            TechItem parent = game.Technology.GetItem("Income");
            TechItem.LevelData level = new TechItem.LevelData
            {
                Cost = new ResourceSet(Currency.Premium, 1f),
                Requirements = new TechItem.RequirementData { Parent = parent },
            };
            // Ten gems cover the one-gem cost, so only the unbought parent can make the level
            // unavailable.
            game.Resources[1].Amount = 10f;
            Assert.False(game.IsAvailable(level));
            Assert.False(game.CanPurchase(level));

            game.Technology.NotifyPurchased(parent);

            Assert.True(game.IsAvailable(level));
            Assert.True(game.CanPurchase(level));
        }
    }

    [Fact]
    public void TheTutorialStepAndEveryRequiredStateMustHaveBeenReached()
    {
        using (GameRunner run = GameRunner.Boot())
        {
            Game game = run.Game;
            Coordinator coordinator = game.Coordinator;
            coordinator.DynamicStateNames = new[] { "SawMerchant", "SawTavern" };
            TechItem.RequirementData req = new TechItem.RequirementData { CoordinatorId = coordinator.TutorialId };
            // A CoordinatorId equal to the current tutorial step counts as reached; one step
            // further does not.
            Assert.True(game.RequirementsMet(req));

            req.CoordinatorId = coordinator.TutorialId + 1;
            Assert.False(game.RequirementsMet(req));

            // With the id set to 0, only the states decide; setting just one of the two leaves the
            // requirement unmet.
            req.CoordinatorId = 0;
            req.RequiredStates = new[] { "SawMerchant", "SawTavern" };
            coordinator.SetState("SawTavern", true);
            Assert.False(game.RequirementsMet(req));
            coordinator.SetState("SawMerchant", true);
            Assert.True(game.RequirementsMet(req));
        }
    }

    [Fact]
    public void APrestigeIdHidesTheItemBeforeThatPrestigeAndAsksForItsTowerOnlyAtIt()
    {
        using (GameRunner run = GameRunner.Boot())
        {
            Game game = run.Game;
            game.Stats.PrestigeCount = 1;
            game.Stats.MaxTowerLevel = 4;

            Assert.False(game.RequirementsMet(new TechItem.RequirementData { PrestiegeId = 2 }));
            Assert.True(game.RequirementsMet(new TechItem.RequirementData { PrestiegeId = 1, TowerId = 4 }));
            Assert.False(game.RequirementsMet(new TechItem.RequirementData { PrestiegeId = 1, TowerId = 5 }));
            // Below the current prestige count the tower id is not asked for, so TowerId 5, above
            // MaxTowerLevel 4, still passes.
            Assert.True(game.RequirementsMet(new TechItem.RequirementData { PrestiegeId = 0, TowerId = 5 }));
        }
    }
}
