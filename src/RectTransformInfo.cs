using UnityEngine;

/// <summary>
/// A snapshot of a RectTransform's layout (anchors, pivot, offsets, scale, rotation) that can be
/// put back on it, or blended toward, later.
/// </summary>
public class RectTransformInfo
{
    private Vector2 anchorMin;
    private Vector2 anchorMax;
    private Vector2 pivot;
    private Vector2 offsetMin;
    private Vector2 offsetMax;
    private Vector3 localScale;
    private Quaternion localRotation;

    public RectTransformInfo(RectTransform rt)
    {
        anchorMin = rt.anchorMin;
        anchorMax = rt.anchorMax;
        pivot = rt.pivot;
        offsetMin = rt.offsetMin;
        offsetMax = rt.offsetMax;
        localScale = rt.localScale;
        localRotation = rt.localRotation;
    }

    /// <summary>
    /// Moves target's layout toward the snapshot by amount (1 restores it exactly).
    /// </summary>
    public void Apply(RectTransform target, float amount)
    {
        target.anchorMin = Vector2.LerpUnclamped(target.anchorMin, anchorMin, amount);
        target.anchorMax = Vector2.LerpUnclamped(target.anchorMax, anchorMax, amount);
        target.pivot = Vector2.LerpUnclamped(target.pivot, pivot, amount);
        target.offsetMin = Vector2.LerpUnclamped(target.offsetMin, offsetMin, amount);
        target.offsetMax = Vector2.LerpUnclamped(target.offsetMax, offsetMax, amount);
        target.localScale = Vector3.LerpUnclamped(target.localScale, localScale, amount);
        target.localRotation = Quaternion.SlerpUnclamped(target.localRotation, localRotation, amount);
    }
}
