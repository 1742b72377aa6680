// Stand-in for UnityEngine.QualitySettings and UnityEngine.SystemInfo (Unity engine).

namespace UnityEngine
{
    /// <summary>Quality level and vsync, kept as set.</summary>
    public static class QualitySettings
    {
        static int level = 2;

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            level = index;
        }
    }

    /// <summary>Facts about the device.</summary>
    public static class SystemInfo
    {
        public static string deviceModel { get { return "StandIn Phone"; } }
    }
}
