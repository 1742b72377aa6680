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

    [Fact]
    public void TopTierOfAStageMergesIntoTheFirstTierOfTheNextStage()
    {
        using (GameRunner run = GameRunner.Boot())
        {
            Stage next = run.Game.Earth.Stages[1];
            ETower a = run.Game.ForceSpawnTower(5), b = run.Game.ForceSpawnTower(5);

            ETower.MergeParameters result = a.GetMergeResult(b);
            Assert.True(result.IsNextStage && result.GetCanMerge());
            Assert.Same(next, result.Stage);

            result = a.Merge(b, result);
            Assert.Equal(6, result.Out_Tower.Type.TowerId);
            Assert.Contains(result.Out_Tower, next.Towers);
            Assert.Empty(run.Game.Earth.Stages[0].Towers);
        }
    }
}
