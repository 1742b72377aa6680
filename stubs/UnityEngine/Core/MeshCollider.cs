// Stand-in for UnityEngine.MeshCollider (Unity engine).

namespace UnityEngine
{
    /// <summary>A collider shaped by a mesh's triangles, hit from their front side (by the mesh's bounds when it has none).</summary>
    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;

        internal override bool Intersect(Ray ray, float maxDistance, ref RaycastHit hit)
        {
            if (m_Mesh == null)
                return false;
            int[] tris = m_Mesh.triangles;
            if (tris.Length < 3)
            {
                Bounds mb = m_Mesh.bounds;
                return IntersectLocalBox(transform, mb.center, mb.size, ray, maxDistance, ref hit);
            }
            Vector3[] verts = m_Mesh.vertices;
            for (int i = 0; i < verts.Length; i++)
                verts[i] = transform.TransformPoint(verts[i]);
            bool found = false;
            float best = maxDistance;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = verts[tris[i]], b = verts[tris[i + 1]], c = verts[tris[i + 2]];
                Vector3 e1 = b - a, e2 = c - a;
                Vector3 p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                if (det < 1e-9f)
                    continue;
                float inv = 1f / det;
                Vector3 s = ray.origin - a;
                float u = Vector3.Dot(s, p) * inv;
                if (u < 0f || u > 1f)
                    continue;
                Vector3 q = Vector3.Cross(s, e1);
                float v = Vector3.Dot(ray.direction, q) * inv;
                if (v < 0f || u + v > 1f)
                    continue;
                float t = Vector3.Dot(e2, q) * inv;
                if (t < 0f || t > best)
                    continue;
                best = t;
                found = true;
                hit.m_Distance = t;
                hit.m_Point = ray.origin + ray.direction * t;
                hit.m_Normal = Vector3.Cross(e1, e2).normalized;
            }
            return found;
        }

        public override Bounds bounds
        {
            get
            {
                if (m_Mesh == null)
                    return base.bounds;
                Bounds mb = m_Mesh.bounds;
                Bounds b = new Bounds(transform.TransformPoint(mb.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    b.Encapsulate(transform.TransformPoint(mb.center + Vector3.Scale(corner, mb.size)));
                }
                return b;
            }
        }
    }
}
