// Stand-in for UnityEngine.Font (Unity engine).
namespace UnityEngine
{
    /// <summary>A font asset; the stand-in keeps only its name.</summary>
    public class Font : Object
    {
        public Font() { }

        public Font(string name) { this.name = name; }
    }
}
