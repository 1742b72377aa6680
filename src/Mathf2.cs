using UnityEngine;

/// <summary>
/// Float helpers that Mathf lacks.
/// </summary>
public static class Mathf2
{
    /// <summary>
    /// Where value lies between a and b, clamped to 0..1. An empty range (a == b) is a step: 1
    /// from b on, 0 before it, never NaN.
    /// </summary>
    public static float Unlerp(float a, float b, float value)
    {
        if (a == b)
        {
            return value >= b ? 1f : 0f;
        }
        return Mathf.Clamp01((value - a) / (b - a));
    }

    /// <summary>
    /// Adds delta to value; a step that pushes further past min or max is divided by
    /// 1 + softness times the distance already past it, so the bounds give way ever more stiffly.
    /// </summary>
    public static float SoftClamp(float value, float delta, float min, float max, float softness)
    {
        if (value >= max && delta > 0f)
        {
            delta /= 1f + softness * (value - max);
        }
        else if (value <= min && delta < 0f)
        {
            delta /= 1f + softness * (min - value);
        }
        return value + delta;
    }
}
