// Stand-in for UnityEngine.AudioClip (Unity engine).
namespace UnityEngine
{
    /// <summary>A sound; the stand-in has no samples, only their count and rate.</summary>
    public class AudioClip : Object
    {
        int sampleCount;
        int sampleRate;
        public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }
    }
}
