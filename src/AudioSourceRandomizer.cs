/*
 * Plays the AudioSources found under this object in turn and sets the pitch of each one just
 * before it plays. Awake gathers the sources. Every entry point ends in Play(pos, pitchShift), and
 * PlayDelayed reaches it through a coroutine. lastPlayTime and lastPlayId carry the cooldown and
 * rotation from one call to the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioSourceRandomizer : MonoBehaviour
{
    [HideInInspector]
    public AudioSource[] Sources;

    public float TimeSinceLastPlay { get { return Time.time - lastPlayTime; } }

    public float Cooldown = -1;
    public float PitchFrom = 1, PitchTo = 1;

    [Header("Pitch Up")]
    public float PitchUpMaxDelay;
    public float PitchUpAmount;

    private float lastPlayTime;
    private int lastPlayId;

    public void Awake()
    {
        Sources = this.GetComponentsInChildren<AudioSource>(); 
    }

    public void Play()
    {
        Play(Vector3.zero);
    }

    public void Play(Vector3 pos, float pitchShift = 0)
    {
        // With the default Cooldown of -1 this never returns, because the elapsed time is never
        // negative.
        if(TimeSinceLastPlay <= Cooldown) { return; }
        if(Sources.Length == 0) { return; }

        AudioSource source = null;
        int wasId = lastPlayId;
        {
            // The id is incremented before the modulo, so with 3 sources and lastPlayId 4 this
            // picks index 5 % 3 = 2.
            source = Sources[++lastPlayId % Sources.Length];

            // A replay within PitchUpMaxDelay takes the previous source's pitch plus
            // PitchUpAmount, capped at 1.6, and ignores pitchShift. If no branch matches, the
            // pitch left by an earlier call stays.
            if (PitchUpAmount != 0 && TimeSinceLastPlay < PitchUpMaxDelay)
            {
                AudioSource lastSource = Sources[wasId % Sources.Length];
                source.pitch = Mathf.Clamp(lastSource.pitch + PitchUpAmount, 0, 1.6f);
            }
            else if ((PitchFrom != PitchTo))
            {
                source.pitch = UnityEngine.Random.Range(PitchFrom, PitchTo) + pitchShift;
            }
            else if ((PitchUpAmount != 0 || PitchFrom != 1))
            {
                source.pitch = PitchFrom + pitchShift;
            }
        }

        source.Play();
        lastPlayTime = Time.time;
    }

    public void PlayDelayed(float delay)
    {
        if (delay > 0) { StartCoroutine(_PlayDelayed(delay)); }
        else { Play(); }
    }

    private IEnumerator _PlayDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        Play();
    }
}
