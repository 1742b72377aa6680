// Stand-in for UnityEngine.Time (Unity engine).

namespace UnityEngine
{
    /// <summary>Game time: every frame of the stand-in is a fixed 1/30 s, scaled by timeScale.</summary>
    public static class Time
    {
        internal const float FrameStep = 1f / 30f;

        static double timeValue;
        static double unscaledValue;
        static double levelLoadTime;
        static float timeScaleValue = 1f;

        public static float time { get { return (float)timeValue; } }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Unity smooths this value over recent frames, but this stub returns deltaTime unchanged.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledTime { get { return (float)unscaledValue; } }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unity reads a real clock here, but this stub returns the sum of the fixed steps, which
        /// is always equal to unscaledTime.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)unscaledValue; } }
        public static float timeSinceLevelLoad { get { return (float)(timeValue - levelLoadTime); } }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = value < 0f ? 0f : value; }
        }

        internal static double timeExact { get { return timeValue; } }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameStep;
            deltaTime = FrameStep * timeScaleValue;
            unscaledValue += FrameStep;
            timeValue += deltaTime;
        }

        internal static void MarkLevelLoad()
        {
            levelLoadTime = timeValue;
        }

        internal static void Reset()
        {
            timeValue = 0;
            unscaledValue = 0;
            levelLoadTime = 0;
            timeScaleValue = 1f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
        }
    }
}
