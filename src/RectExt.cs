using UnityEngine;

/// <summary>
/// Normalised positions and sub-rects inside a rect.
/// </summary>
public static class RectExt
{
    /// <summary>The point at normalised (tx, ty) inside the rect; (0, 0) is its min corner.</summary>
    public static Vector2 Lerp(this Rect r, float tx, float ty)
    {
        return new Vector2(r.x + r.width * tx, r.y + r.height * ty);
    }

    /// <summary>The part of the rect between the normalised corners (xMin, yMin) and (xMax, yMax).</summary>
    public static Rect MinMaxNormalised(this Rect r, float xMin, float yMin, float xMax, float yMax)
    {
        return Rect.MinMaxRect(r.x + r.width * xMin, r.y + r.height * yMin, r.x + r.width * xMax, r.y + r.height * yMax);
    }
}
