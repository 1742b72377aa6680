// Stand-in for UnityEngine.BoxCollider (Unity engine).

namespace UnityEngine
{
    /// <summary>A box collider, oriented and scaled with its transform.</summary>
    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override bool Intersect(Ray ray, float maxDistance, ref RaycastHit hit)
        {
            return IntersectLocalBox(transform, m_Center, m_Size, ray, maxDistance, ref hit);
        }

        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(m_Center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    b.Encapsulate(transform.TransformPoint(m_Center + Vector3.Scale(corner, m_Size)));
                }
                return b;
            }
        }
    }
}
