/*
 * Runs a timed carousel of items. itemI is the target index and itemF eases toward it; the items
 * at the floor and ceiling of itemF are shown, slid by anchor offsets. The nearest item's name
 * titles the view and its pivot spins ever faster. A countdown clock runs down Duration from Show,
 * then shrinks and fades over half a second. DeltaItem steps the target and keeps both indices
 * wrapped, and VisitStore opens the target item's store link.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using System;

public class VELVANORAd : MonoBehaviour
{
    public VELVANORAdItem[] Items;
    public Graphic[] VELVANORItems;
    public TMP_Text TXT_Title;
    public CanvasGroup GRP_Install;
    public Text TXT_Clock;
    public Image IMG_Clock;

    private float itemF;
    private int itemI;
    [NonSerialized] public float Duration;
    private float itemChangeTime;
    public float TimeSinceItem { get { return Time.time - itemChangeTime; } }
    private float showTime;
    public float TimeSinceShow { get { return Time.time - showTime; } }

    [ContextMenu("Show")]
    public void Show() { Show(10); }
    public void Show(float duration)
    {
        Duration = duration;
        showTime = Time.time;
        gameObject.SetActive(true);
    }

    public void Update()
    {
        itemF = Mathf.Lerp(itemF, itemI, Easing.StatefulPowerInOut(TimeSinceItem, Time.deltaTime, 0.5f));

        var ts = TimeSpan.FromSeconds(Mathf.Max(0f, Duration - TimeSinceShow));
        // Example: 75 s remaining shows "1:15".
        TXT_Clock.text = Mathf.FloorToInt((float)ts.TotalMinutes) + ":" + ts.Seconds.ToString("00");

        float timeOut = TimeSinceShow - Duration;
        // m goes from 0 at expiry to 1 half a second later.
        float m = Easing.PowerIn(0f, 1f, 2.0f, Mathf.InverseLerp(0f, 0.5f, timeOut));

        SetPivotX(TXT_Clock.rectTransform, Mathf.Lerp(0.5f, 0.3f, m));
        SetPivotX(IMG_Clock.rectTransform, Mathf.Lerp(0.0f, 1.0f, m));

        // InverseLerp(1, 0.3, m) keeps full alpha until m reaches 0.3, then fades to 0 at m = 1.
        SetAlpha(TXT_Clock, Mathf.InverseLerp(1, 0.3f, m));
        SetAlpha(IMG_Clock, Mathf.InverseLerp(1, 0.3f, m));
        TXT_Clock.transform.localScale = Vector3.one * Mathf.Lerp(1, 0.3f, m);

        int prevIndex = Repeat(Mathf.FloorToInt(itemF), Items.Length);
        int nextIndex = Repeat(Mathf.CeilToInt(itemF), Items.Length);

        for(int i = 0; i < Items.Length; i++)
        {
            var item = Items[i]; 

            bool act =  i == prevIndex || i == nextIndex;
            // Newly shown items start with their pivot unrotated.
            if(act && !item.gameObject.activeSelf) { item.Pivot.localRotation = Quaternion.identity; }

            item.gameObject.SetActive(act);

            if(act)
            {
                var rt = (RectTransform)item.transform;

                // Wraps the item's distance from itemF to the nearest lap. For example, itemF 0.2
                // with i = 1 gives -0.8, shifting item 1 by 0.8 widths to the right.
                float rel = Round(itemF - i, Items.Length);
                SetAnchorOffsetX(rt, -rel);
            }
        }

        int baseIndex = Mathf.RoundToInt(itemF);
        var baseItem = Items[Repeat(baseIndex, Items.Length)];
        
        // This is 1 on an item and 0 halfway between items; itemF 2.25 gives 0.5.
        float textAlpha = 1f - 2f * Mathf.Abs(itemF - baseIndex);

        TXT_Title.text = baseItem.name;
        // The title fades in over 0.3 s starting 1 s after Show, and the install group starts at
        // 1.4 s.
        TXT_Title.color = TXT_Title.color.SetA(GetActiveL(1) * textAlpha);

        GRP_Install.alpha = GetActiveL(1.4f) * textAlpha;

        if(baseItem != null)
        {
            float r1 = TimeSinceItem - Time.deltaTime;
            float r2 = TimeSinceItem;

            float rot1 = GetPRotation(r1) * Mathf.Rad2Deg;
            float rot2 = GetPRotation(r2) * Mathf.Rad2Deg;
            // Rotates by the change in GetPRotation between last frame and now, so the spin angle
            // follows the time since the item changed.
            baseItem.Pivot.Rotate(baseItem.Pivot.up, rot2 - rot1, Space.Self);
        }
    }

    private float GetPRotation(float time)
    {
        time = Mathf.Max(0f, time - 0.5f);
        // Zero for the first 0.5 s, then t²/(t+1), which grows close to linearly; at 1.5 s it
        // gives 0.5 rad.
        return (time * time) / (time + 1f);
    }

    /// <summary>
    /// A wrap that stays non-negative for negative v: v = -1 with length 4 gives 3.
    /// </summary>
    private int Repeat(int v, int length) { return v - (v + (v < 0 ? -length + 1 : 0) ) / length * length; }

    private void SetAnchorOffsetX(RectTransform rt, float off) { rt.anchorMin = rt.anchorMin.OX(off); rt.anchorMax = rt.anchorMax.OX(1 + off); }
    private float Round(float v, int length) { return v - Mathf.Round(v / length) * length; }
    private void SetAlpha(Graphic graphic, float alpha) { graphic.color = graphic.color.SetA(alpha); }
    private void SetAlpha(CanvasGroup group, float alpha) { group.alpha = alpha; }

    private void SetPivotX(RectTransform rt, float pivX) { rt.pivot = rt.pivot.OX(pivX); }
    private float GetActiveL(float toff) { return Mathf.InverseLerp(0f, 0.3f, TimeSinceShow - toff); }

    public void DeltaItem(int delta)
    {
        itemI += delta;

        // Shifts itemI and itemF by the same whole laps so the easing continues smoothly. For
        // example, with four items, an itemI of 3 stepping to 4 becomes 0, and an itemF near 3
        // becomes near -1.
        int loopDelta = Mathf.FloorToInt(itemI / (float)Items.Length) * Items.Length;

        itemI -= loopDelta;
        itemF -= loopDelta;

        itemChangeTime = Time.time;
    }

    public void VisitStore()
    {
        int index = Repeat(itemI, Items.Length);
        var item = Items[index];

        Game.InvokeURL(item.StoreURL);
    }
}
