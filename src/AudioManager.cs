using UnityEngine;

/// <summary>
/// The game's shared sounds and its background music: the music starts once the scene has loaded
/// and fades out during a silence (while a jingle plays). Volumes and mute go through the mixer
/// the sources output to (see Settings).
/// </summary>
public class AudioManager : MonoBehaviour
{
    public AudioSourceRandomizer Achievement;
    public AudioSourceRandomizer AchievementBling;
    public AudioSourceRandomizer TechBuy;
    public AudioSourceRandomizer PurchaseItem;

    public AudioSource Music;
    /// <summary>
    /// Seconds the music takes to fade out and back in around a silence, unless the silence gives
    /// its own.
    /// </summary>
    public float SilenceFade = 0.5f;

    private float musicVolume = 1f;
    private float musicLevel = 1f;
    private float silenceEnd = -1f;
    private float fadeTime;

    public void Awake()
    {
        if (Music != null)
        {
            musicVolume = Music.volume;
        }
        fadeTime = SilenceFade;
    }

    public void NotifySceneLoaded()
    {
        if (Music != null && !Music.isPlaying)
        {
            Music.Play();
        }
    }

    /// <summary>
    /// Fades the music out for duration seconds (overlapping silences end at the latest end), over
    /// fade seconds, or SilenceFade when fade is negative.
    /// </summary>
    public void BeginSilence(float duration, float fade = -1f)
    {
        silenceEnd = Mathf.Max(silenceEnd, Time.unscaledTime + duration);
        fadeTime = fade >= 0f ? fade : SilenceFade;
    }

    public void Update()
    {
        if (Music == null)
        {
            return;
        }
        float target = Time.unscaledTime < silenceEnd ? 0f : 1f;
        musicLevel = fadeTime > 0f ? Mathf.MoveTowards(musicLevel, target, Time.unscaledDeltaTime / fadeTime) : target;
        Music.volume = musicVolume * musicLevel;
    }
}
