/*
 * Extension methods that forward to Play only when the AudioSourceRandomizer reference is not
 * null.
 */
using UnityEngine;

public static class AudioSourceRandomizerExt
{
    public static void PlayOrNull(this AudioSourceRandomizer item)
    {
        if (item != null) { item.Play();}
    }

    public static void PlayOrNull(this AudioSourceRandomizer item, Vector3 pos, float pitchShift = 0)
    {
        if (item != null) { item.Play(pos, pitchShift); }
    }
}
