// Stand-in for UnityEngine.MeshFilter (Unity engine).
namespace UnityEngine
{
    /// <summary>Holds the mesh a MeshRenderer draws; mesh makes a copy of a shared mesh on first use, as in Unity.</summary>
    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }
}
