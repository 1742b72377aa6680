/*
 * Animates UI doors from one start time: Activate stamps Time.time, and each LateUpdate derives
 * every pose from the elapsed seconds. The pivots ease over 0.7 s, a damped wobble runs until 1 s,
 * and the Dim overlay fades to 0.9 alpha. IsComplete turns true after 1.4 s.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIMaxed : MonoBehaviour
{
    public RectTransform[] Doors;

    public Image Dim;

    private float activationTime = -1f;

    public float TimeSinceActivation
    {
        get { return activationTime == -1f ? -1f : Time.time - activationTime; }
    }

    public bool IsComplete
    {
        get { return TimeSinceActivation > 1.4f; }
    }

    public void LateUpdate()
    {
        // Before activation the time is -1, which InverseLerp clamps to 0, so the doors stay at
        // rest and unrotated.
        float ratio_ease = Easing.PowerIn(0f, 1f, 2f, Mathf.InverseLerp(0f, 0.7f, TimeSinceActivation));
        float ratio_lockdown = Mathf.InverseLerp(0.7f, 1f, TimeSinceActivation);

        for (int i = 0; i < Doors.Length; i++)
        {
            RectTransform rt = Doors[i];
            Vector2 pivot = rt.pivot;
            pivot.x = (i == 0 ? Mathf.Lerp(1f, 0f, ratio_ease) : Mathf.Lerp(0f, 1f, ratio_ease));
            rt.pivot = pivot;

            // At a ratio of 0.5, door 0 tilts 7 × |sin 2.5| × 0.5 ≈ 2.1 degrees.
            float ratio_rot = (i == 0 ? 7 : -5) * Mathf.Abs(Mathf.Sin(ratio_lockdown * 5f)) * (1f - ratio_lockdown);

            rt.localRotation = Quaternion.AngleAxis(ratio_rot, Vector3.forward);
        }

        if (Dim != null)
        {
            Dim.gameObject.SetActive(TimeSinceActivation > 0f);
            Dim.color = Dim.color.SetA(ratio_ease * 0.9f);
        }
    }

    [ContextMenu("Activte")]
    public void Activate()
    {
        activationTime = Time.time;
    }

    public Vector2 GetParentPivotOffset()
    {
        float ratio_lockdown = Mathf.InverseLerp(0.7f, 1.4f, TimeSinceActivation);
        return new Vector2(0.007f * Mathf.Sin(ratio_lockdown * 35f) * (1f - ratio_lockdown), 0f);
    }
}
