// Stand-in for Google Play Games plugin for Unity (0.10): SavedGameRequestStatus.

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// The outcome of a saved-game request.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        Success = 1,
        AuthenticationError = -3,
        BadInputError = -4
    }
}
