/*
 * Tracks one time window in which high quality is wanted, and Require widens it; for example,
 * Require(4.8) at t=10 and then Require(1, 5) at t=12 give a window from 10 to 18.
 */
using UnityEngine;

// =============================================================================
// TimeQualityRange.

// Used in situation where we wish to disable vsync temporarily.
public class TimeQualityRange
{
    private float startTime;
    private float endTime = -1f;

    public void Require(float duration, float delay = 0f)
    {
        float tA = Time.time;
        if (tA > endTime)
        {
            // An expired window is discarded, so the new one starts fresh.
            startTime = float.MaxValue;
            endTime = float.MinValue;
        }
        endTime = Mathf.Max(endTime, tA + delay + duration);
        startTime = Mathf.Min(startTime, tA + delay);
    }

    public bool GetIsHQ()
    {
        float tA = Time.time;
        return (tA >= startTime && tA <= endTime);
    }

    public float TimeSinceHQ()
    {
        return Mathf.Max(0f, Time.time - endTime);
    }

    public void RequireFrame()
    {
        Require(1f / 10f, 0f);
    }
}
