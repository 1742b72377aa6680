// Stand-in for Google Play Games plugin for Unity (0.10): PlayGamesPlatform. Sign-in always succeeds
// as the local user; achievements and leaderboard scores are kept in gpg-achievements.txt and
// gpg-leaderboards.txt in Application.persistentDataPath, saved games under gpg-saves/ there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The Play Games platform: sign-in, achievements, leaderboards and saved games.
    /// </summary>
    public class PlayGamesPlatform
    {
        private static PlayGamesClientConfiguration configuration;
        private static PlayGamesPlatform instance;

        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        private readonly ISavedGameClient savedGameClient;

        private PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            if (config.EnableSavedGames)
            {
                savedGameClient = new LocalSavedGameClient(user);
            }
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform(configuration);
                }
                return instance;
            }
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>
        /// Null when the configuration did not enable saved games.
        /// </summary>
        public ISavedGameClient SavedGame
        {
            get { return savedGameClient; }
        }

        /// <summary>
        /// Sets the configuration the instance is made with; later calls, once it exists, change nothing.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            if (instance == null)
            {
                configuration = config;
            }
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            user.authenticated = true;
            Console.WriteLine("[gpg] signed in as " + user.userName);
            if (callback != null)
            {
                callback(true);
            }
        }

        public void SignOut()
        {
            user.authenticated = false;
            Console.WriteLine("[gpg] signed out");
        }

        public void UnlockAchievement(string achievementID, Action<bool> callback)
        {
            ReportProgress(achievementID, 100.0, callback);
        }

        /// <summary>
        /// Progress is a percentage; it never goes down, and 100 unlocks the achievement.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                Dictionary<string, string> table = ReadTable("gpg-achievements.txt");
                double old = 0;
                string text;
                if (table.TryGetValue(achievementID, out text))
                {
                    old = double.Parse(text, CultureInfo.InvariantCulture);
                }
                double now = Math.Min(100.0, Math.Max(old, progress));
                if (now != old || text == null)
                {
                    table[achievementID] = now.ToString("R", CultureInfo.InvariantCulture);
                    WriteTable("gpg-achievements.txt", table);
                    if (now >= 100.0 && old < 100.0)
                    {
                        Console.WriteLine("[gpg] achievement unlocked: " + achievementID);
                    }
                }
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        public void ShowAchievementsUI()
        {
            Console.WriteLine("[gpg] achievements:");
            foreach (KeyValuePair<string, string> entry in ReadTable("gpg-achievements.txt"))
            {
                Console.WriteLine("[gpg]   " + entry.Key + " " + entry.Value + "%");
            }
        }

        /// <summary>
        /// Shows one board, or every board when the id is null or empty.
        /// </summary>
        public void ShowLeaderboardUI(string leaderboardId)
        {
            Console.WriteLine("[gpg] leaderboards:");
            foreach (KeyValuePair<string, string> entry in ReadTable("gpg-leaderboards.txt"))
            {
                if (string.IsNullOrEmpty(leaderboardId) || entry.Key == leaderboardId)
                {
                    Console.WriteLine("[gpg]   " + entry.Key + " " + user.userName + " " + entry.Value);
                }
            }
        }

        /// <summary>
        /// Keeps the last score reported to each board (the stand-in has no sort order to compare by).
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                Dictionary<string, string> table = ReadTable("gpg-leaderboards.txt");
                table[board] = score.ToString(CultureInfo.InvariantCulture);
                WriteTable("gpg-leaderboards.txt", table);
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        // One "key<TAB>value" a line, in the data folder.
        private static Dictionary<string, string> ReadTable(string file)
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            string path = Path.Combine(Application.persistentDataPath, file);
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int tab = line.LastIndexOf('\t');
                    if (tab > 0)
                    {
                        table[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                }
            }
            return table;
        }

        private static void WriteTable(string file, Dictionary<string, string> table)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> entry in table)
            {
                lines.Add(entry.Key + "\t" + entry.Value);
            }
            File.WriteAllLines(Path.Combine(Application.persistentDataPath, file), lines);
        }
    }
}
