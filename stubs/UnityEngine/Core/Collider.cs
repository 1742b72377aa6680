// Stand-in for UnityEngine.Collider and RaycastHit (Unity engine).

namespace UnityEngine
{
    /// <summary>Where a ray met a collider.</summary>
    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal float m_Distance;

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
    }

    /// <summary>Base of the colliders: a shape that rays can hit.</summary>
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The world-space box around the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>The hit of a ray with this collider alone (false when disabled, inactive, or the ray starts inside).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!m_Enabled || !gameObject.activeInHierarchy)
                return false;
            return Intersect(ray, maxDistance, ref hitInfo);
        }

        internal virtual bool Intersect(Ray ray, float maxDistance, ref RaycastHit hit)
        {
            return false;
        }

        /// <summary>Box test in the box's own space: the ray is carried there with the transform (scale included).</summary>
        internal static bool IntersectLocalBox(Transform t, Vector3 center, Vector3 size, Ray ray, float maxDistance, ref RaycastHit hit)
        {
            Vector3 o = t.InverseTransformPoint(ray.origin);
            Vector3 d = t.InverseTransformVector(ray.direction);
            Vector3 min = center - size * 0.5f;
            Vector3 max = center + size * 0.5f;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (System.Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                        return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i];
                float t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    axis = i;
                }
                if (t2 < tExit)
                    tExit = t2;
            }
            if (axis < 0 || tEnter > tExit || tEnter < 0f || tEnter > maxDistance)
                return false;
            hit.m_Distance = tEnter;
            hit.m_Point = ray.origin + ray.direction * tEnter;
            return true;
        }
    }
}
