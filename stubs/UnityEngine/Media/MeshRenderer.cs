// Stand-in for UnityEngine.MeshRenderer (Unity engine).
namespace UnityEngine
{
    /// <summary>Draws the MeshFilter's mesh with its materials (nothing is drawn in the stand-in).</summary>
    public class MeshRenderer : Renderer
    {
    }
}
