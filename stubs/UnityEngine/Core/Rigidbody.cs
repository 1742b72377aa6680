// Stand-in for UnityEngine.Rigidbody and ForceMode (Unity engine): gravity and velocity, no contacts.

namespace UnityEngine
{
    /// <summary>How a force is applied to a body.</summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    /// <summary>A physics body that moves its transform by its velocity under gravity (the stand-in has no contacts).</summary>
    public class Rigidbody : Component
    {
        const float SleepSpeedSqr = 0.005f;

        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        Vector3 velocityValue;
        Vector3 pendingAcceleration;

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set
            {
                m_IsKinematic = value;
                if (value)
                    velocityValue = Vector3.zero;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic)
                return;
            float m = m_Mass > 0f ? m_Mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / m; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: velocityValue += force / m; break;
                case ForceMode.VelocityChange: velocityValue += force; break;
            }
        }

        /// <summary>As AddForce; the stand-in does not spin bodies.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
        }

        public bool IsSleeping()
        {
            return m_IsKinematic || velocityValue.sqrMagnitude < SleepSpeedSqr && pendingAcceleration == Vector3.zero && !m_UseGravity;
        }

        void Update()
        {
            if (m_IsKinematic)
            {
                pendingAcceleration = Vector3.zero;
                return;
            }
            float dt = Time.deltaTime;
            Vector3 acc = pendingAcceleration + (m_UseGravity ? Physics.gravity : Vector3.zero);
            pendingAcceleration = Vector3.zero;
            velocityValue += acc * dt;
            transform.position += velocityValue * dt;
        }
    }
}
