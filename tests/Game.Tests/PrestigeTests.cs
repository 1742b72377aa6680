/*
 * Checks the gem conversion floor at zero scraps and the castle level that prestige requires.
 */
using Xunit;

public class PrestigeTests
{
    [Fact]
    public void NoScrapsStillGiveFiveGems()
    {
        Game game = GameRunner.PlainGame();

        Assert.Equal(5f, game.GetPrestigeGemConversion(0f));
    }

    [Fact]
    public void PrestigeNeedsCastleLevelFourPlusOnePerPrestigeUpToTen()
    {
        Game game = GameRunner.PlainGame();
        game.Stats.PrestigeCount = 3;
        game.Stats.CastleLevel = 6;
        // 4 + 3 prestiges = 7, so castle level 6 is one short.
        Assert.Equal(7, game.GetRequiredCastleLevel());
        Assert.False(game.CanPrestige());

        game.Stats.CastleLevel = 7;
        Assert.True(game.CanPrestige());

        game.Stats.PrestigeCount = 9;
        // 4 + 9 would be 13; the cap holds it at 10.
        Assert.Equal(10, game.GetRequiredCastleLevel());
    }
}
