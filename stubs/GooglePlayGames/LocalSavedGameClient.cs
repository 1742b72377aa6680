// Stand-in for Google Play Games plugin for Unity (0.10): the saved-game client behind
// PlayGamesPlatform.SavedGame, keeping each saved game as files under <persistentDataPath>/gpg-saves/.
using System;
using System.Globalization;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// Saved games of the signed-in user: "name" holds the data, "name.meta" the played time, the
    /// last modification and the description. There is one copy, so opens never conflict.
    /// </summary>
    internal class LocalSavedGameClient : ISavedGameClient
    {
        private readonly ILocalUser user;

        public LocalSavedGameClient(ILocalUser user)
        {
            this.user = user;
        }

        private static string PathOf(string filename)
        {
            string folder = Path.Combine(Application.persistentDataPath, "gpg-saves");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, filename);
        }

        /// <summary>
        /// The real client checks the file name and reads from cache or network as source asks, but
        /// this stub ignores source and resolutionStrategy and accepts any name.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!user.authenticated)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }

            // A saved game that was never committed opens empty, as a new snapshot does.
            Metadata metadata = new Metadata(filename, true, string.Empty, TimeSpan.Zero, DateTime.UtcNow);
            string metaPath = PathOf(filename) + ".meta";
            if (File.Exists(metaPath))
            {
                string[] lines = File.ReadAllText(metaPath).Split(new[] { '\n' }, 3);
                metadata = new Metadata(filename, true, lines[2],
                    TimeSpan.FromTicks(long.Parse(lines[0], CultureInfo.InvariantCulture)),
                    new DateTime(long.Parse(lines[1], CultureInfo.InvariantCulture), DateTimeKind.Utc));
            }
            callback(SavedGameRequestStatus.Success, metadata);
        }

        /// <summary>
        /// The real client calls back later, once its service has answered, while this stub runs
        /// each callback before the method returns.
        /// </summary>
        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!user.authenticated)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            if (metadata == null || !metadata.IsOpen)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }

            string path = PathOf(metadata.Filename);
            completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!user.authenticated)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            if (metadata == null || !metadata.IsOpen)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }

            string description = updateForMetadata.IsDescriptionUpdated ? updateForMetadata.UpdatedDescription : metadata.Description;
            TimeSpan played = updateForMetadata.IsPlayedTimeUpdated ? updateForMetadata.UpdatedPlayedTime.Value : metadata.TotalTimePlayed;
            // A committed snapshot is closed: the metadata handed back can no longer be read or committed.
            Metadata committed = new Metadata(metadata.Filename, false, description ?? string.Empty, played, DateTime.UtcNow);

            string path = PathOf(metadata.Filename);
            // The real client sends the snapshot to the player's cloud storage, while this stub
            // writes it to files on this machine only.
            File.WriteAllBytes(path, updatedBinaryData);
            File.WriteAllText(path + ".meta", committed.TotalTimePlayed.Ticks.ToString(CultureInfo.InvariantCulture) + "\n"
                + committed.LastModifiedTimestamp.Ticks.ToString(CultureInfo.InvariantCulture) + "\n" + committed.Description);
            callback(SavedGameRequestStatus.Success, committed);
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            if (!user.authenticated)
            {
                return;
            }

            string path = PathOf(metadata.Filename);
            File.Delete(path);
            File.Delete(path + ".meta");
        }

        /// <summary>
        /// The metadata of one saved game as an open or a commit gives it.
        /// </summary>
        private class Metadata : ISavedGameMetadata
        {
            public Metadata(string filename, bool isOpen, string description, TimeSpan played, DateTime modified)
            {
                Filename = filename;
                IsOpen = isOpen;
                Description = description;
                TotalTimePlayed = played;
                LastModifiedTimestamp = modified;
            }

            public bool IsOpen { get; private set; }

            public string Filename { get; private set; }

            public string Description { get; private set; }

            public TimeSpan TotalTimePlayed { get; private set; }

            public DateTime LastModifiedTimestamp { get; private set; }
        }
    }
}
