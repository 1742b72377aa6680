using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A screen tint made of stacked colour instances, laid one over the other in the order added and
/// shown on the Graphic on the same object, which is turned off while the tint is clear.
/// </summary>
public class ColourStack : MonoBehaviour
{
    /// <summary>
    /// One tint: it fades in, holds for its duration, fades out, and is then removed. Its Tint may
    /// be changed at any time.
    /// </summary>
    public class Instance
    {
        public Color Tint;

        public float StartTime;
        public float FadeIn;
        public float Duration;
        public float FadeOut;

        public float GetWeight(float time)
        {
            float t = time - StartTime;
            if (t < FadeIn)
                return Mathf.Clamp01(t / FadeIn);
            t -= FadeIn;
            if (t <= Duration)
                return 1f;
            t -= Duration;
            return FadeOut > 0f ? Mathf.Clamp01(1f - t / FadeOut) : 0f;
        }

        public bool IsFinished(float time)
        {
            return time - StartTime > FadeIn + Duration + FadeOut;
        }
    }

    private List<Instance> instances = new List<Instance>();

    private Graphic graphic;

    /// <param name="duration">float.MaxValue keeps the instance for good.</param>
    public Instance AddInstance(Color tint, float fadeIn, float duration, float fadeOut)
    {
        Instance instance = new Instance
        {
            Tint = tint,
            StartTime = Time.time,
            FadeIn = fadeIn,
            Duration = duration,
            FadeOut = fadeOut
        };
        instances.Add(instance);
        return instance;
    }

    public void LateUpdate()
    {
        if (graphic == null)
            graphic = GetComponent<Graphic>();

        // Each instance is laid over the ones before it ("over" blending).
        Color colour = Color.clear;
        for (int i = 0; i < instances.Count; i++)
        {
            Instance instance = instances[i];
            if (instance.IsFinished(Time.time))
            {
                instances.RemoveAt(i--);
                continue;
            }

            float a = instance.Tint.a * instance.GetWeight(Time.time);
            float outA = a + colour.a * (1f - a);
            if (outA <= 0f)
                continue;
            Color rgb = (instance.Tint * a + colour * (colour.a * (1f - a))) * (1f / outA);
            colour = new Color(rgb.r, rgb.g, rgb.b, outA);
        }

        if (graphic != null)
        {
            graphic.color = colour;
            graphic.enabled = colour.a > 0.001f;
        }
    }
}
