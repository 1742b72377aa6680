// Stand-in for UnityEngine.Texture and Texture2D (Unity engine).
namespace UnityEngine
{
    /// <summary>Base of textures: a size in pixels.</summary>
    public class Texture : Object
    {
        internal int widthValue;
        internal int heightValue;
    }

    /// <summary>A 2D texture; the stand-in keeps only its size.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            widthValue = width;
            heightValue = height;
        }
    }
}
