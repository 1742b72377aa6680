// Stand-in for UnityEngine.MeshFilter (Unity engine).
namespace UnityEngine
{
    /// <summary>Holds the mesh a MeshRenderer draws; mesh makes a copy of a shared mesh on first use, as in Unity.</summary>
    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        Mesh instance;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                    m_Mesh = instance = new Mesh();
                else if (!ReferenceEquals(m_Mesh, instance))
                {
                    Mesh copy = new Mesh { name = m_Mesh.name + " Instance" };
                    copy.CopyFrom(m_Mesh);
                    m_Mesh = instance = copy;
                }
                return m_Mesh;
            }
            set { m_Mesh = instance = value; }
        }
    }
}
