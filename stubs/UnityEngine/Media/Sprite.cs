// Stand-in for UnityEngine.Sprite (Unity engine).
namespace UnityEngine
{
    /// <summary>A rectangle of a texture with a pivot.</summary>
    public class Sprite : Object
    {
        Texture2D textureValue;
        Rect rectValue;
        Vector2 pivotValue;
        float pixelsPerUnitValue;

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// pivot is normalised (0..1) over the rect, as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                textureValue = texture,
                rectValue = rect,
                pivotValue = Vector2.Scale(pivot, rect.size),
                pixelsPerUnitValue = pixelsPerUnit
            };
        }
    }
}
