// Stand-in for UnityEngine.Gizmos (Unity engine).
namespace UnityEngine
{
    /// <summary>Editor debug drawing: nothing is drawn; the colour is kept.</summary>
    public static class Gizmos
    {
        static Color colorValue = Color.white;

        public static Color color { get { return colorValue; } set { colorValue = value; } }

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
