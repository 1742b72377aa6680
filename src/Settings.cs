/*
 * Holds user preferences backed by PlayerPrefs: music and sound volume, screen shake,
 * notifications, banner ads and power save, plus a developer-mode flag that is not saved. Start
 * reads every value and applies the volumes to the master mixer. Setters update the cached field
 * and write and save the preference at once. They also push any side effects to the mixer, the
 * notification permission or the advert manager.
 */
using UnityEngine;
using UnityEngine.Audio;

// =============================================================================
// Settings.

public class Settings : MonoBehaviour
{
    private const string MusicVolumeKey = "SET_AUDIO_MusicVol";
    private const string SoundVolumeKey = "SET_AUDIO_SoundVol";
    private const string ScreenShakeKey = "SET_EFFECT_ScreenShake";
    private const string NotificationsKey = "SET_Notifications";
    private const string BannerKey = "SET_ADS_Banner";

    public AudioMixer MasterMixer;

    private bool screenShake;
    private bool notifications;
    private bool bannerAds;
    private bool powerSave;
    private const string PowerSaveKey = "SET_POWERSAVE";
    private bool developerMode;

    public void Start()
    {
        // Music volume.
        float musicVol = GetAudioValue(MusicVolumeKey, "musicVol");
        float soundVol = GetAudioValue(SoundVolumeKey, "soundVol");
        // save: false applies the value to the mixer without writing a preference, so a volume
        // with no saved value keeps following the mixer's own level.
        SetMusicVolume(musicVol, save: false);
        SetSoundVolume(soundVol, save: false);

        // Defaults when no preference exists: screen shake, notifications and power save on;
        // banner ads off.
        screenShake = PlayerPrefs.GetInt(ScreenShakeKey, 1) != 0;
        notifications = PlayerPrefs.GetInt(NotificationsKey, 1) != 0;
        bannerAds = PlayerPrefs.GetInt(BannerKey, 0) != 0;
        powerSave = PlayerPrefs.GetInt(PowerSaveKey, 1) != 0;

        var ad = Singleton<Scene>.Instance.AdvertManager;
        if (ad != null)
        {
            ad.SetBannerEnabled(bannerAds);
        }
    }

    private float NrmToDB(float valueN)
    {
        // Cubic curve from a 0 to 1 slider value to decibels: 1 gives 0 dB, 0.5 gives -10 dB, and
        // 0 gives -80 dB.
        return -80f * Mathf.Pow(1f - valueN, 3);
    }

    private float DBToNrm(float valueDB)
    {
        // Inverse of NrmToDB; for example, -10 dB gives 1 - 0.125^(1/3) = 0.5.
        return 1f - Mathf.Pow(valueDB / -80f, 1f / 3f);
    }

    /// <summary>
    /// Uses the saved preference first, then the mixer's current level, and full volume if the
    /// mixer parameter cannot be read.
    /// </summary>
    private float GetAudioValue(string key, string mixerName)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetFloat(key);
        }

        float valueDB = 0f;
        if (MasterMixer.GetFloat(mixerName, out valueDB))
        {
            return DBToNrm(valueDB);
        }

        return 1f;
    }

    public float GetMusicVolume()
    {
        return GetAudioValue(MusicVolumeKey, "musicVol");
    }

    public void SetMusicVolume(float value, bool save = true)
    {
        MasterMixer.SetFloat("musicVol", NrmToDB(value));
        if (save)
        {
            PlayerPrefs.SetFloat(MusicVolumeKey, value);
            PlayerPrefs.Save();
        }
    }

    public float GetSoundVolume()
    {
        return GetAudioValue(SoundVolumeKey, "soundVol");
    }

    public void SetSoundVolume(float value, bool save = true)
    {
        MasterMixer.SetFloat("soundVol", NrmToDB(value));
        if (save)
        {
            PlayerPrefs.SetFloat(SoundVolumeKey, value);
            PlayerPrefs.Save();
        }
    }

    public bool GetScreenShake()
    {
        return screenShake;
    }

    public void SetScreenShake(bool enable)
    {
        PlayerPrefs.SetInt(ScreenShakeKey, (screenShake = enable) ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void MuteOverride(bool mute)
    {
        // -80 dB matches NrmToDB(0); unmuting reapplies the saved volumes, so muting saves them
        // first (unsaved ones would be read back from the muted mixer).
        if (mute)
        {
            SetMusicVolume(GetMusicVolume());
            SetSoundVolume(GetSoundVolume());
        }
        MasterMixer.SetFloat("musicVol", mute ? -80f : NrmToDB(GetMusicVolume()));
        MasterMixer.SetFloat("soundVol", mute ? -80f : NrmToDB(GetSoundVolume()));
    }

    public bool GetNotifications()
    {
        return notifications;
    }

    public void SetNotifications(bool enable)
    {
        PlayerPrefs.SetInt(NotificationsKey, (notifications = enable) ? 1 : 0);
        PlayerPrefs.Save();
        if (enable)
        {
            // Permission is requested each time notifications are switched on.
            Notifications.RequestPermission();
        }
    }

    public bool GetBannerAds()
    {
        return bannerAds;
    }

    public void SetBannerAds(bool enable)
    {
        PlayerPrefs.SetInt(BannerKey, (bannerAds = enable) ? 1 : 0);
        PlayerPrefs.Save();

        var ad = Singleton<Scene>.Instance.AdvertManager;
        if (ad != null)
        {
            ad.SetBannerEnabled(bannerAds);
        }
    }

    public bool GetPowerSave()
    {
        return powerSave;
    }

    public void SetPowerSave(bool enable)
    {
        PlayerPrefs.SetInt(PowerSaveKey, (powerSave = enable) ? 1 : 0);
        PlayerPrefs.Save();
    }

    public bool GetDeveloperMode()
    {
        return developerMode;
    }

    public void SetDeveloperMode(bool enable)
    {
        // Kept only in memory, so it is off again on every launch.
        developerMode = enable;
    }
}
