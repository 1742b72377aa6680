/*
 * Checks tower prices. Standard cost grows by a factor per build and is rounded down before the
 * tech discount scales it, and a non-positive factor adds a flat step instead. Premium cost is
 * discounted, then floored, with a one-gem minimum.
 */
using UnityEngine;
using Xunit;

public class TowerCostTests
{
    static TowerType NewType(TowerType.CostData standard, TowerType.CostData premium)
    {
        TowerType type = new GameObject("Tower").AddComponent<TowerType>();
        type.StandardCost = standard;
        type.PremiumCost = premium;
        return type;
    }

    [Fact]
    public void StandardCostGrowsFifteenPercentPerBuildRoundedDownThenTheDiscountScalesIt()
    {
        Game game = GameRunner.PlainGame();
        TowerType type = NewType(new TowerType.CostData(new ResourceSet(Currency.Standard, 100f)), default(TowerType.CostData));

        Assert.Equal(new ResourceSet(Currency.Standard, 100f), type.GetStandardCost(0));
        Assert.Equal(115f, type.GetStandardCost(1).Amount);
        Assert.Equal(132f, type.GetStandardCost(2).Amount);
        // 100 × 1.15 = 115; 100 × 1.15² = 132.25, which rounds down to 132; 100 × 1.15⁵ ≈ 201.1,
        // which rounds down to 201.
        Assert.Equal(201f, type.GetStandardCost(5).Amount);

        // The tower discount scales the rounded cost.
        game.Technology.State.TowerCostFactor = 0.9f;
        Assert.Equal(132f * 0.9f, type.GetStandardCost(2).Amount, 3);
    }

    [Fact]
    public void NonPositiveCostFactorAddsAFlatStepPerBuild()
    {
        GameRunner.PlainGame();
        TowerType type = NewType(new TowerType.CostData(new ResourceSet(Currency.Standard, 100f), -5f), default(TowerType.CostData));

        Assert.Equal(100f, type.GetStandardCost(0).Amount);
        // A factor of −5 gives a step of 5 per build: 100 + 3 × 5 = 115.
        Assert.Equal(115f, type.GetStandardCost(3).Amount);
    }

    [Fact]
    public void PremiumCostIsDiscountedThenFlooredButNeverBelowOneGem()
    {
        Game game = GameRunner.PlainGame();
        TowerType type = NewType(default(TowerType.CostData), new TowerType.CostData(new ResourceSet(Currency.Premium, 3f), 1.1f));

        Assert.Equal(new ResourceSet(Currency.Premium, 3f), type.GetPremiumCost(2));
        // 3 × 1.1² ≈ 3.63 floors to 3, and 3 × 1.1¹⁰ ≈ 7.78 floors to 7. With a factor of 0.5 that
        // becomes 3.89, which floors to 3; with 0.1 it becomes 0.78, which rises to the one-gem
        // minimum.
        Assert.Equal(7f, type.GetPremiumCost(10).Amount);
        game.Technology.State.PremiumCostFactor = 0.5f;
        Assert.Equal(3f, type.GetPremiumCost(10).Amount);
        game.Technology.State.PremiumCostFactor = 0.1f;
        Assert.Equal(1f, type.GetPremiumCost(10).Amount);
    }
}
