using Xunit;

public class MergeRuleTests
{
    [Fact]
    public void TwoTowersOfATierMergeIntoOneOfTheNextTier()
    {
        using (GameRunner run = GameRunner.Boot())
        {
            Stage stage = run.Game.Earth.Stages[0];
            ETower a = run.Game.ForceSpawnTower(0), b = run.Game.ForceSpawnTower(0);
            Assert.True(a.CanMerge(b));

            ETower.MergeParameters result = a.Merge(b, a.GetMergeResult(b));

            Assert.True(result.HasOccured);
            Assert.Same(stage.TowerTypes.Towers[1], result.Out_Tower.Type);
            Assert.Equal(new[] { result.Out_Tower }, stage.Towers);
        }
    }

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

    [Fact]
    public void TopTierOfTheLastTowerStageFeedsTheCastle()
    {
        using (GameRunner run = GameRunner.Boot())
        {
            Game game = run.Game;
            ETower a = game.ForceSpawnTower(17), b = game.ForceSpawnTower(17);

            ETower.MergeParameters result = a.Merge(b, a.GetMergeResult(b));

            Assert.Same(game.Earth.Stages[3], result.Stage);
            Assert.Null(result.Out_Tower);
            Assert.True(result.HasOccured);
            Assert.Equal(1, game.Stats.CastleLevel);
            Assert.Empty(game.Earth.Stages[2].Towers);
        }
    }
}
