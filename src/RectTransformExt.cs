using UnityEngine;

/// <summary>
/// Reads and writes a RectTransform's anchors as one rect (min = anchorMin, max = anchorMax).
/// </summary>
public static class RectTransformExt
{
    public static Rect GetAnchorRect(this RectTransform rt)
    {
        return Rect.MinMaxRect(rt.anchorMin.x, rt.anchorMin.y, rt.anchorMax.x, rt.anchorMax.y);
    }

    public static void SetAnchorRect(this RectTransform rt, Rect anchors)
    {
        rt.anchorMin = anchors.min;
        rt.anchorMax = anchors.max;
    }
}
