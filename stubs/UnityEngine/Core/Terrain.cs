// Stand-in for UnityEngine.Terrain (Unity engine): a flat terrain.

namespace UnityEngine
{
    /// <summary>A terrain; the stand-in has no heightmap, so its ground is flat at the terrain's own height.</summary>
    public class Terrain : Behaviour
    {
        /// <summary>The ground height under a world position, relative to the terrain's position (0 when flat).</summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            return 0f;
        }
    }
}
