// Stand-in for UnityEngine.AudioClip (Unity engine).
namespace UnityEngine
{
    /// <summary>A sound; the stand-in has no samples, only their count and rate.</summary>
    public class AudioClip : Object
    {
        int sampleCount;
        int sampleRate;

        public int samples { get { return sampleCount; } }
        public int frequency { get { return sampleRate; } }
        public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, sampleCount = lengthSamples, sampleRate = frequency };
        }
    }
}
