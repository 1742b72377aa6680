using Xunit;

public class PrestigeTests
{
    [Theory]
    [InlineData(0f, 1f, 5f)]
    [InlineData(1e5f, 1f, 5f)]
    [InlineData(1e6f, 1f, 6f)]
    [InlineData(1e7f, 1f, 9f)]
    [InlineData(1e9f, 1f, 21f)]
    [InlineData(1e7f, 1.2f, 10.8f)]
    public void GemsAreFivePlusTheSquareOfScrapOrdersAboveAHundredThousandTimesTheTechFactor(float scraps, float factor, float gems)
    {
        Game game = GameRunner.PlainGame();
        game.Technology.State.PrestigeDiamondFactor = factor;

        Assert.Equal(gems, game.GetPrestigeGemConversion(scraps), 3);
    }

    [Fact]
    public void PrestigeNeedsCastleLevelFourPlusOnePerPrestigeUpToTen()
    {
        Game game = GameRunner.PlainGame();
        game.Stats.PrestigeCount = 3;
        game.Stats.CastleLevel = 6;
        Assert.Equal(7, game.GetRequiredCastleLevel());
        Assert.False(game.CanPrestige());

        game.Stats.CastleLevel = 7;
        Assert.True(game.CanPrestige());

        game.Stats.PrestigeCount = 9;
        Assert.Equal(10, game.GetRequiredCastleLevel());
    }
}
