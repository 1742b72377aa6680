/*
 * Switches this bar between full-width stretch and a centred strip LimitedWidth wide, depending on
 * whether the reference rect is wider than CriticalWidth.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UITopBar : MonoBehaviour
{
    public RectTransform ReferenceTransform;

    public float CriticalWidth = 1280;

    public float LimitedWidth = 1080;

    private bool isLimited;

    public void LateUpdate()
    {
        RectTransform rt = (RectTransform)transform;

        bool critical = ReferenceTransform.rect.width > CriticalWidth;
        // Anchors and offsets are rewritten only when the state flips. isLimited starts false, so
        // nothing changes until the reference first exceeds CriticalWidth.
        if (critical != isLimited)
        {
            isLimited = critical;

            rt.anchorMin = rt.anchorMin.OX(isLimited ? 0.5f : 0);
            rt.anchorMax = rt.anchorMax.OX(isLimited ? 0.5f : 1);

            rt.offsetMin = rt.offsetMin.OX(isLimited ? -LimitedWidth / 2 : 0);
            rt.offsetMax = rt.offsetMax.OX(isLimited ? LimitedWidth / 2 : 0);
        }
    }
}
