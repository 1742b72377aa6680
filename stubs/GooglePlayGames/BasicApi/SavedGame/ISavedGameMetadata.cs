// Stand-in for Google Play Games plugin for Unity (0.10): ISavedGameMetadata.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// What is known about one saved game; IsOpen when it came from an open and may be read or committed.
    /// </summary>
    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }

        string Filename { get; }

        string Description { get; }

        TimeSpan TotalTimePlayed { get; }
    }
}
