// Stand-in for UnityEngine.ParticleSystem and its modules, MinMaxCurve and Burst (Unity engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its settings and whether it plays; emitted particles are counted and live for the
    /// start lifetime. Nothing is drawn or simulated.
    /// </summary>
    public class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] List<Burst> m_Bursts = new List<Burst>();

        bool playing;
        float playTime;
        readonly List<float> particleDeaths = new List<float>();

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return playing && (m_Loop || Time.time < playTime + m_Duration); } }

        public int particleCount
        {
            get
            {
                particleDeaths.RemoveAll(t => t <= Time.time);
                return particleDeaths.Count;
            }
        }

        void OnEnable()
        {
            if (m_PlayOnAwake) Play();
        }

        void OnDisable()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            if (!isPlaying)
            {
                playing = true;
                playTime = Time.time;
            }
            if (withChildren) ForChildren(ps => ps.Play(false));
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            playing = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) particleDeaths.Clear();
            if (withChildren) ForChildren(ps => ps.Stop(false, stopBehavior));
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            particleDeaths.Clear();
            if (withChildren) ForChildren(ps => ps.Clear(false));
        }

        /// Emits count particles at once (also when not playing), as Unity does.
        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
                particleDeaths.Add(Time.time + m_StartLifetime.Evaluate(0f, (float)Random.value));
        }

        void ForChildren(Action<ParticleSystem> action)
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
                if (ps != this) action(ps);
        }

        /// <summary>The main module: duration, looping, play on awake, start lifetime.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration { get { return system.m_Duration; } set { system.m_Duration = value; } }
            public bool loop { get { return system.m_Loop; } set { system.m_Loop = value; } }
            public bool playOnAwake { get { return system.m_PlayOnAwake; } set { system.m_PlayOnAwake = value; } }
            public MinMaxCurve startLifetime { get { return system.m_StartLifetime; } set { system.m_StartLifetime = value; } }
        }

        /// <summary>The emission module: enabled, rate over time and bursts.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.m_EmissionEnabled; } set { system.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return system.m_RateOverTime; } set { system.m_RateOverTime = value; } }
            public int burstCount { get { return system.m_Bursts.Count; } }

            public Burst GetBurst(int index) { return system.m_Bursts[index]; }

            public void SetBurst(int index, Burst burst)
            {
                while (system.m_Bursts.Count <= index) system.m_Bursts.Add(new Burst(0f, 0));
                system.m_Bursts[index] = burst;
            }

            public void SetBursts(Burst[] bursts) { system.m_Bursts = new List<Burst>(bursts); }
        }

        /// <summary>A number of particles emitted at a time of the system's cycle.</summary>
        [Serializable]
        public struct Burst
        {
            [SerializeField] float m_Time;
            [SerializeField] MinMaxCurve m_Count;

            public Burst(float _time, short _count) : this(_time, new MinMaxCurve(_count)) { }

            public Burst(float _time, MinMaxCurve _count)
            {
                m_Time = _time;
                m_Count = _count;
            }

            public float time { get { return m_Time; } set { m_Time = value; } }
            public MinMaxCurve count { get { return m_Count; } set { m_Count = value; } }
        }

        /// <summary>A value that is a constant, a random pick between two constants, or a curve.</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_ConstantMin;
            [SerializeField] float m_ConstantMax;
            [SerializeField] float m_CurveMultiplier;
            [SerializeField] AnimationCurve m_Curve;

            public MinMaxCurve(float constant)
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
                m_CurveMultiplier = 0f;
                m_Curve = null;
            }

            public MinMaxCurve(float min, float max)
            {
                m_Mode = ParticleSystemCurveMode.TwoConstants;
                m_ConstantMin = min;
                m_ConstantMax = max;
                m_CurveMultiplier = 0f;
                m_Curve = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                m_Mode = ParticleSystemCurveMode.Curve;
                m_ConstantMin = 0f;
                m_ConstantMax = 0f;
                m_CurveMultiplier = multiplier;
                m_Curve = curve;
            }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }
            public AnimationCurve curve { get { return m_Curve; } set { m_Curve = value; } }

            public float Evaluate(float time) { return Evaluate(time, 1f); }

            /// time is 0..1 along the curve; lerpFactor picks between the two constants.
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return m_Curve != null ? m_Curve.Evaluate(time) * m_CurveMultiplier : 0f;
                    default: return m_ConstantMax;
                }
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }

    /// <summary>How a MinMaxCurve gives its value.</summary>
    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    /// <summary>What Stop does with the particles already out.</summary>
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    /// <summary>One particle's collision with a collider.</summary>
    public struct ParticleCollisionEvent
    {
        internal Vector3 m_Intersection;

        public Vector3 intersection { get { return m_Intersection; } }
    }

    /// <summary>Collision queries on particle systems; the stand-in simulates no particle motion, so none collide.</summary>
    public static class ParticlePhysicsExtensions
    {
        public static int GetSafeCollisionEventSize(this ParticleSystem ps) { return 0; }

        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, ParticleCollisionEvent[] collisionEvents) { return 0; }
    }
}
