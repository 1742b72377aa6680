/*
 * Animates an icon's scale every frame. It combines a pop-in over 0.8 s after enabling, a sine
 * breathe with a two-second period, and a bubble wobble that restarts every 12 s. An optional
 * matching wobble rotates the icon about z from the rotation captured on enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINotificationIcon : MonoBehaviour
{
    public float BreatheIntensity = 0.1f;
    public float BubbleIntensity = 0.5f;
    public float BubbleRotationIntensity;

    private float activationTime;

    public float TimeSinceActivation { get { return Time.time - activationTime; } }

    private Quaternion initialRotation;

    public void OnEnable()
    {
        activationTime = Time.time;

        initialRotation = transform.localRotation;
    }

    public void LateUpdate()
    {
        Transform tr = this.transform;

        // The instance-ID offset, at most 149/16 ≈ 9.3 s, staggers the bubbles of different icons.
        float t = (Time.time + Mathf.Abs(GetInstanceID() % 150) / 16f) % 12;
        float breathe = Mathf.Sin(Time.time * Mathf.PI);
        // The 0.001^t factor damps the wobble to 0.1% after one second.
        float bubble = Mathf.Sin((t * 6 * 4)) * Mathf.Pow(0.001f, t);

        tr.localScale = Vector3.one * Easing.BubbleEase(0, 1, 1, 3, Mathf2.Unlerp(0, 0.8f, TimeSinceActivation)) * (1 + (BreatheIntensity * breathe)) * (1f + (BubbleIntensity * bubble));

        if(BubbleRotationIntensity > 0)
        {
            // The rotation uses a 6-second cycle, so it wobbles twice per scale bubble.
            float t2 = t % 6;
            float r = Mathf.Sin((t2 * 6 * 4)) * Mathf.Pow(0.001f, t2);
            tr.localRotation = initialRotation * Quaternion.AngleAxis(BubbleRotationIntensity * r, Vector3.forward); 
        }
    }
}
