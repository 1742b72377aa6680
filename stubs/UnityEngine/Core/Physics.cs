// Stand-in for UnityEngine.Physics (Unity engine): the gravity the rigidbodies fall with.

namespace UnityEngine
{
    /// <summary>The physics settings the game reads.</summary>
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }
}
