using UnityEngine;

/// <summary>
/// Where a ray meets a plane, and how far a point is from a ray.
/// </summary>
public static class RayExt
{
    /// <summary>
    /// The point where the ray's line meets the plane of points p with Dot(normal, p) = offset;
    /// (Vector3.up, 0) is the ground. A ray parallel to the plane gives its origin.
    /// </summary>
    public static Vector3 ProjectTo(this Ray ray, Vector3 normal, float offset)
    {
        float along = Vector3.Dot(normal, ray.direction);
        if (Mathf.Abs(along) < 1e-6f)
        {
            return ray.origin;
        }
        return ray.origin + ray.direction * ((offset - Vector3.Dot(normal, ray.origin)) / along);
    }

    /// <summary>
    /// The point where the ray's line meets the plane through planePoint with the given normal.
    /// </summary>
    public static Vector3 ProjectTo(this Ray ray, Vector3 normal, Vector3 planePoint)
    {
        return ProjectTo(ray, normal, Vector3.Dot(normal, planePoint));
    }

    /// <summary>
    /// The point of the ray's line nearest to the given point.
    /// </summary>
    public static Vector3 ProjectTo(this Ray ray, Vector3 point)
    {
        return ray.origin + ray.direction * Vector3.Dot(point - ray.origin, ray.direction);
    }

    /// <summary>
    /// Squared distance from the point to the ray's line.
    /// </summary>
    public static float DistanceSqrTo(this Ray ray, Vector3 point)
    {
        return (ProjectTo(ray, point) - point).sqrMagnitude;
    }
}
