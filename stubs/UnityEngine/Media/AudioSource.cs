// Stand-in for UnityEngine.AudioSource (Unity engine).
namespace UnityEngine
{
    /// <summary>
    /// Keeps its settings and plays silently: a clip plays for its length divided by the pitch, on
    /// unscaled time as audio does; a looping clip plays until stopped.
    /// </summary>
    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Plays no sound, unlike Unity: isPlaying is worked out from the unscaled time since Play,
        /// the clip's length and the absolute pitch, so a 2 s clip at pitch 2 counts as playing for
        /// 1 s.
        /// </summary>
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;

        bool playing;
        float startTime;
        float startOffset;
        float oneShotEnd;
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        float ClipPosition
        {
            get { return startOffset + (Time.unscaledTime - startTime) * Mathf.Abs(m_Pitch); }
        }

        public bool isPlaying
        {
            get
            {
                if (Time.unscaledTime < oneShotEnd) return true;
                if (!playing || m_Clip == null) return false;
                if (m_Loop || m_Pitch == 0f) return true;
                return ClipPosition < m_Clip.length;
            }
        }

        void OnEnable()
        {
            if (m_PlayOnAwake) Play();
        }

        void OnDisable()
        {
            Stop();
        }

        public void Play()
        {
            if (m_Clip == null || !isActiveAndEnabled) return;
            playing = true;
            startTime = Time.unscaledTime;
            startOffset = 0f;
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0f;
        }
    }
}
