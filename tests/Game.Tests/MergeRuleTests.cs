/*
 * Checks that CanMerge refuses towers of different tiers, a tower paired with itself, and null.
 */
using Xunit;

public class MergeRuleTests
{
    [Fact]
    public void TowersOfDifferentTiersOrATowerWithItselfDoNotMerge()
    {
        using (GameRunner run = GameRunner.Boot())
        {
            ETower a = run.Game.ForceSpawnTower(0), b = run.Game.ForceSpawnTower(1);

            Assert.False(a.CanMerge(b));
            Assert.False(a.CanMerge(a));
            Assert.False(a.CanMerge(null));
        }
    }
}
