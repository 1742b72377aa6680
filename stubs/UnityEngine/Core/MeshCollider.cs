// Stand-in for UnityEngine.MeshCollider (Unity engine).

namespace UnityEngine
{
    /// <summary>A collider shaped by a mesh; the game only holds one in a field (ShadowProject.Collider) and never creates one.</summary>
    public class MeshCollider : Collider
    {
    }
}
