// Stand-in for UnityEngine.Animator, AnimatorStateInfo and AnimatorClipInfo (Unity engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps, per layer, the state last played (by name or hash), its normalised time advancing with
    /// game time times speed, and a cross-fade target; keeps the parameters. There is no state
    /// machine: states change only through Play and CrossFade. Every state lasts 1 s.
    /// </summary>
    public class Animator : Behaviour
    {
        const float DefaultStateLength = 1f;

        class Layer
        {
            public int hash;
            public float time;
            public bool fading;
            public int nextHash;
            public float nextTime;
            public float fadeLeft;
        }

        static readonly Dictionary<int, string> stateNames = new Dictionary<int, string>();
        static readonly Dictionary<int, AnimationClip> stateClips = new Dictionary<int, AnimationClip>();

        readonly List<Layer> layers = new List<Layer>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        float speedValue = 1f;
        float lastSync = float.NaN;

        public float speed
        {
            get { return speedValue; }
            set { Sync(); speedValue = value; }
        }

        /// Unity's CRC-32 of the name, the same for every Animator.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (char ch in name ?? "")
            {
                crc ^= (byte)ch;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int hash = (int)~crc;
            stateNames[hash] = name ?? "";
            return hash;
        }

        Layer GetLayer(int index)
        {
            if (index < 0) index = 0;
            while (layers.Count <= index) layers.Add(new Layer());
            return layers[index];
        }

        static float StateLength(int hash)
        {
            return DefaultStateLength;
        }

        // Brings the layers up to the current game time (the stand-in has no animation pass).
        void Sync()
        {
            float now = Time.time;
            if (!float.IsNaN(lastSync) && isActiveAndEnabled)
                Advance(now - lastSync);
            lastSync = now;
        }

        void Advance(float deltaTime)
        {
            float dt = deltaTime * speedValue;
            if (dt == 0f) return;
            foreach (Layer l in layers)
            {
                l.time += dt / StateLength(l.hash);
                if (!l.fading) continue;
                l.nextTime += dt / StateLength(l.nextHash);
                l.fadeLeft -= dt;
                if (l.fadeLeft <= 0f)
                {
                    l.hash = l.nextHash;
                    l.time = l.nextTime;
                    l.fading = false;
                }
            }
        }

        void OnEnable()
        {
            lastSync = Time.time;
        }

        void OnDisable()
        {
            // As in Unity, a disabled Animator forgets its states and parameters.
            layers.Clear();
            floats.Clear();
            ints.Clear();
            bools.Clear();
            lastSync = float.NaN;
        }

        /// Advances the animator by deltaTime seconds (times speed) at once.
        public void Update(float deltaTime)
        {
            Sync();
            Advance(deltaTime);
        }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }

        /// Without a normalised time a state already playing keeps its time; another starts at 0.
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            Sync();
            Layer l = GetLayer(layer);
            bool same = l.hash == stateNameHash && !l.fading;
            l.fading = false;
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (!same) l.time = 0f;
            }
            else l.time = normalizedTime;
            l.hash = stateNameHash;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            CrossFade(StringToHash(stateName), normalizedTransitionDuration, -1, float.NegativeInfinity);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset);
        }

        /// The fade lasts normalizedTransitionDuration of the current state's length; meanwhile the
        /// target is the next state, then it becomes the current one.
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            Sync();
            Layer l = GetLayer(layer);
            float offset = float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset;
            float duration = normalizedTransitionDuration * StateLength(l.hash);
            if (duration <= 0f)
            {
                l.fading = false;
                l.hash = stateHashName;
                l.time = offset;
                return;
            }
            l.fading = true;
            l.nextHash = stateHashName;
            l.nextTime = offset;
            l.fadeLeft = duration;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            Layer l = GetLayer(layerIndex);
            return new AnimatorStateInfo(l.hash, l.time, StateLength(l.hash), speedValue);
        }

        /// The cross-fade target, or an empty state (hash 0) when no fade runs.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            Sync();
            Layer l = GetLayer(layerIndex);
            if (!l.fading) return new AnimatorStateInfo(0, 0f, 0f, 0f);
            return new AnimatorStateInfo(l.nextHash, l.nextTime, StateLength(l.nextHash), speedValue);
        }

        /// One clip per current state, named as the state, of the state's length.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            AnimationClip clip;
            if (!stateClips.TryGetValue(l.hash, out clip))
            {
                string name;
                stateNames.TryGetValue(l.hash, out name);
                clip = new AnimationClip { name = name ?? "" };
                clip.lengthValue = StateLength(l.hash);
                stateClips[l.hash] = clip;
            }
            return new[] { new AnimatorClipInfo(clip, 1f) };
        }

        public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(StringToHash(name), out v) && v; }
        public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
        public float GetFloat(string name) { float v; floats.TryGetValue(StringToHash(name), out v); return v; }

        internal static bool NameMatches(int hash, string name)
        {
            string known;
            if (!stateNames.TryGetValue(hash, out known)) return false;
            return known == name || "Base Layer." + known == name;
        }
    }

    /// <summary>A snapshot of one layer's state: which state, how far through (1 = one length).</summary>
    public struct AnimatorStateInfo
    {
        readonly int m_Hash;
        readonly float m_NormalizedTime;
        readonly float m_Length;
        readonly float m_Speed;

        internal AnimatorStateInfo(int hash, float normalizedTime, float length, float speed)
        {
            m_Hash = hash;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
            m_Speed = speed;
        }

        public int shortNameHash { get { return m_Hash; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }

        public bool IsName(string name)
        {
            return m_Hash != 0 && Animator.NameMatches(m_Hash, name);
        }
    }

    /// <summary>A clip playing in a layer and its blend weight.</summary>
    public struct AnimatorClipInfo
    {
        readonly AnimationClip m_Clip;
        readonly float m_Weight;

        internal AnimatorClipInfo(AnimationClip clip, float weight) { m_Clip = clip; m_Weight = weight; }

        public AnimationClip clip { get { return m_Clip; } }
    }
}
