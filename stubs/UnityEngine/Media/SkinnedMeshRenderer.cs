// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine).
namespace UnityEngine
{
    /// <summary>A renderer of a mesh deformed by bones; the stand-in does not deform, so a bake is the shared mesh.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh m_Mesh;

        /// Copies the shared mesh (in its bind pose) into mesh.
        public void BakeMesh(Mesh mesh)
        {
            if (m_Mesh == null) mesh.Clear();
            else mesh.CopyFrom(m_Mesh);
        }
    }
}
