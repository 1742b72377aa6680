// Stand-in for UnityEngine.SphereCollider (Unity engine).
using System;

namespace UnityEngine
{
    /// <summary>A sphere collider; its world radius grows with the largest axis of the transform's scale.</summary>
    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        Vector3 WorldCenter { get { return transform.TransformPoint(m_Center); } }

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override bool Intersect(Ray ray, float maxDistance, ref RaycastHit hit)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float cc = oc.sqrMagnitude - r * r;
            if (cc <= 0f)
                return false;
            float disc = b * b - cc;
            if (disc < 0f)
                return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t > maxDistance)
                return false;
            hit.m_Distance = t;
            hit.m_Point = ray.origin + ray.direction * t;
            return true;
        }

        public override Bounds bounds
        {
            get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f); }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = WorldCenter;
            Vector3 d = position - c;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? position : c + d.normalized * r;
        }
    }
}
