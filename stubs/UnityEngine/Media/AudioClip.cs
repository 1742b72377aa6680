// Stand-in for UnityEngine.AudioClip (Unity engine).
namespace UnityEngine
{
    /// <summary>A sound; the stand-in has no samples, only their count and rate.</summary>
    public class AudioClip : Object
    {
        int sampleCount;
        int sampleRate;
        int channelCount;

        public int samples { get { return sampleCount; } }
        public int frequency { get { return sampleRate; } }
        public int channels { get { return channelCount; } }
        public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, sampleCount = lengthSamples, channelCount = channels, sampleRate = frequency };
        }
    }
}
