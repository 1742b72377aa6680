using UnityEngine;

/// <summary>
/// Swizzles and single-component replacements for vectors, e.g. position.XZ().Y(0f) puts a point
/// on the ground and rt.pivot.OY(0f) moves a pivot to the bottom.
/// </summary>
public static class VectorExt
{
    /// <summary>The vector with x replaced.</summary>
    public static Vector2 OX(this Vector2 v, float x)
    {
        return new Vector2(x, v.y);
    }

    /// <summary>The vector with y replaced.</summary>
    public static Vector2 OY(this Vector2 v, float y)
    {
        return new Vector2(v.x, y);
    }

    /// <summary>(x, z) of a vector.</summary>
    public static Vector2 XZ(this Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }

    /// <summary>(y, z) of a vector.</summary>
    public static Vector2 YZ(this Vector3 v)
    {
        return new Vector2(v.y, v.z);
    }

    /// <summary>An (y, z) pair given its x: (x, yz.x, yz.y).</summary>
    public static Vector3 X(this Vector2 yz, float x)
    {
        return new Vector3(x, yz.x, yz.y);
    }

    /// <summary>An (x, z) pair given its y: (xz.x, y, xz.y).</summary>
    public static Vector3 Y(this Vector2 xz, float y)
    {
        return new Vector3(xz.x, y, xz.y);
    }

    /// <summary>An (x, y) pair given its z: (xy.x, xy.y, z).</summary>
    public static Vector3 Z(this Vector2 xy, float z)
    {
        return new Vector3(xy.x, xy.y, z);
    }

    /// <summary>Component-wise division.</summary>
    public static Vector3 Divide(this Vector3 a, Vector3 b)
    {
        return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }
}
