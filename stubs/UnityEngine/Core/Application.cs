// Stand-in for UnityEngine.Application (Unity engine).
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>The running application: data folder, platform, frame rate, URLs and quitting.</summary>
    public static class Application
    {
        static string dataPath;

        /// <summary>The folder named by GAME_DATA_DIR, else ~/.idle-tower-merge (created).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    if (string.IsNullOrEmpty(dir))
                        dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".idle-tower-merge");
                    Directory.CreateDirectory(dir);
                    dataPath = dir;
                }
                return dataPath;
            }
        }

        /// <summary>
        /// Fixed values in this stub; Unity reports the device language, the running platform, and
        /// false outside Play mode.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only prints the URL to the console; Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("[url] " + url);
            Console.Out.Flush();
        }

        internal static void Reset()
        {
            dataPath = null;
            targetFrameRate = -1;
        }
    }
}
