using UnityEngine;

/// <summary>
/// Colour helpers.
/// </summary>
public static class ColorExt
{
    /// <summary>The colour with its alpha replaced.</summary>
    public static Color SetA(this Color c, float a)
    {
        c.a = a;
        return c;
    }
}
