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
        [SerializeField] List<Burst> m_Bursts = new List<Burst>();

        bool playing;
        float playTime;
        readonly List<float> particleDeaths = new List<float>();
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return playing && (m_Loop || Time.time < playTime + m_Duration); } }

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

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            playing = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) particleDeaths.Clear();
            if (withChildren) ForChildren(ps => ps.Stop(false, stopBehavior));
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

        /// <summary>The emission module: enabled, rate over time and bursts.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.m_EmissionEnabled; } set { system.m_EmissionEnabled = value; } }

            public Burst GetBurst(int index) { return system.m_Bursts[index]; }
        }

        /// <summary>A number of particles emitted at a time of the system's cycle.</summary>
        [Serializable]
        public struct Burst
        {
            [SerializeField] MinMaxCurve m_Count;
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
