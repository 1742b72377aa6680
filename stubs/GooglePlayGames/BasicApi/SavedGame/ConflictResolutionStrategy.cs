// Stand-in for Google Play Games plugin for Unity (0.10): ConflictResolutionStrategy.

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// How an open picks between two differing copies of a saved game.
    /// </summary>
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }
}
