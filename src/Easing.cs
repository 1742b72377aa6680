using UnityEngine;

/// <summary>
/// Easing curves from `from` to `to` over t in 0..1 (t is clamped), and stateful forms that give a
/// per-frame Lerp factor so that repeated Lerp(current, target, factor) follows the curve.
/// </summary>
public static class Easing
{
    public static float PowerIn(float from, float to, float power, float t)
    {
        t = Mathf.Clamp01(t);
        return Mathf.LerpUnclamped(from, to, Mathf.Pow(t, power));
    }

    public static float PowerOut(float from, float to, float power, float t)
    {
        t = Mathf.Clamp01(t);
        return Mathf.LerpUnclamped(from, to, 1f - Mathf.Pow(1f - t, power));
    }

    public static float PowerInOut(float from, float to, float power, float t)
    {
        t = Mathf.Clamp01(t);
        float e = t < 0.5f ? 0.5f * Mathf.Pow(2f * t, power) : 1f - 0.5f * Mathf.Pow(2f * (1f - t), power);
        return Mathf.LerpUnclamped(from, to, e);
    }

    /// <summary>
    /// Frame-rate style approach: moves current toward target by 1 - (1 - t)^power of the gap,
    /// then by at least minStep.
    /// </summary>
    public static float PowerEase(float current, float target, float power, float t, float minStep = 0f)
    {
        float f = 1f - Mathf.Pow(1f - Mathf.Clamp01(t), power);
        return Mathf.MoveTowards(Mathf.Lerp(current, target, f), target, minStep);
    }

    /// <summary>
    /// Overshooting pop: a decaying wobble of the given amplitude (0..1) and frequency (half turns
    /// over the run) that settles exactly on `to` at t = 1.
    /// </summary>
    public static float BubbleEase(float from, float to, float amplitude, float frequency, float t)
    {
        t = Mathf.Clamp01(t);
        float wobble = (1f - amplitude) + amplitude * Mathf.Cos(frequency * Mathf.PI * t);
        float e = 1f - (1f - t) * Mathf.Exp(-4f * t) * wobble;
        return Mathf.LerpUnclamped(from, to, e);
    }

    /// <summary>
    /// A cubic ease out with a fading sine wobble of the given amplitude on top.
    /// </summary>
    public static float BubbleEase2(float from, float to, float amplitude, float frequency, float t)
    {
        t = Mathf.Clamp01(t);
        float e = 1f - Mathf.Pow(1f - t, 3f) + amplitude * Mathf.Sin(frequency * Mathf.PI * t) * (1f - t);
        return Mathf.LerpUnclamped(from, to, e);
    }

    /// <summary>
    /// A ball bouncing to rest on `to`.
    /// </summary>
    public static float Bounce(float from, float to, float t)
    {
        t = Mathf.Clamp01(t);
        float e;
        if (t < 1f / 2.75f)
        {
            e = 7.5625f * t * t;
        }
        else if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            e = 7.5625f * t * t + 0.75f;
        }
        else if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            e = 7.5625f * t * t + 0.9375f;
        }
        else
        {
            t -= 2.625f / 2.75f;
            e = 7.5625f * t * t + 0.984375f;
        }
        return Mathf.LerpUnclamped(from, to, e);
    }

    /// <summary>
    /// Power ease out with `bounces` fading half waves of the given amplitude laid over it.
    /// </summary>
    public static float Bounce2(float from, float to, float bounces, float power, float t, float amplitude)
    {
        t = Mathf.Clamp01(t);
        float e = 1f - Mathf.Pow(1f - t, power) + amplitude * Mathf.Abs(Mathf.Sin(bounces * Mathf.PI * t)) * (1f - t);
        return Mathf.LerpUnclamped(from, to, e);
    }

    /// <summary>
    /// Overshoots `to` and comes back; overshoot is the usual back-ease constant.
    /// </summary>
    public static float BackOut(float from, float to, float overshoot, float t)
    {
        t = Mathf.Clamp01(t) - 1f;
        return Mathf.LerpUnclamped(from, to, t * t * ((overshoot + 1f) * t + overshoot) + 1f);
    }

    /// <summary>
    /// Pulls back from `from` before heading to `to`.
    /// </summary>
    public static float BackIn(float from, float to, float overshoot, float t)
    {
        t = Mathf.Clamp01(t);
        return Mathf.LerpUnclamped(from, to, t * t * ((overshoot + 1f) * t - overshoot));
    }

    public static float ConstantRate(float current, float target, float maxDelta)
    {
        return Mathf.MoveTowards(current, target, maxDelta);
    }

    /// <summary>
    /// The Lerp factor that takes a value at `previous` of the way to its target to `current` of
    /// the way; 1 once the previous value has arrived.
    /// </summary>
    public static float MakeStateful(float previous, float current)
    {
        float remaining = 1f - previous;
        if (Mathf.Abs(remaining) < 1e-6f)
        {
            return 1f;
        }
        return (current - previous) / remaining;
    }

    public static float StatefulPowerIn(float time, float deltaTime, float duration, float power = 2f)
    {
        if (duration <= 0f)
        {
            return 1f;
        }
        return MakeStateful(PowerIn(0f, 1f, power, (time - deltaTime) / duration), PowerIn(0f, 1f, power, time / duration));
    }

    public static float StatefulPowerOut(float time, float deltaTime, float duration, float power = 2f)
    {
        if (duration <= 0f)
        {
            return 1f;
        }
        return MakeStateful(PowerOut(0f, 1f, power, (time - deltaTime) / duration), PowerOut(0f, 1f, power, time / duration));
    }

    public static float StatefulPowerInOut(float time, float deltaTime, float duration, float power = 2f)
    {
        if (duration <= 0f)
        {
            return 1f;
        }
        return MakeStateful(PowerInOut(0f, 1f, power, (time - deltaTime) / duration), PowerInOut(0f, 1f, power, time / duration));
    }
}
