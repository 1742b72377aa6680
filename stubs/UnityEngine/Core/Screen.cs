// Stand-in for UnityEngine.Screen and ScreenOrientation (Unity engine): a 1080x1920 portrait phone.

namespace UnityEngine
{
    /// <summary>Orientation of the screen.</summary>
    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    /// <summary>The display: 1080x1920 pixels, portrait, 420 dpi.</summary>
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 420f; } }
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }
}
