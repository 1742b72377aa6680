// Stand-in for UnityEngine.Screen (Unity engine): a 1080x1920 portrait phone.

namespace UnityEngine
{
    /// <summary>The display: 1080x1920 pixels, portrait, 420 dpi.</summary>
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 420f; } }
    }
}
