/*
 * Settings dialog that copies the stored preferences into its sliders and toggles when opened and
 * writes each user change back to Scene.Instance.Settings. Each toggle handler sends an analytics
 * "setting" event only when the new value differs from the stored one, then stores it and passes
 * an index to NotifyTapItem. NotifyTapItem tracks a fixed sequence of these indices and, once the
 * whole sequence has been entered in order, shows a hidden code input field. LateUpdate then
 * checks that field's text each frame and also animates the reset panel, disables the object after
 * it closes and mirrors the cloud-save state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DLG_Settings : DialogBox
{
    public Slider SLD_MusicVolume;
    public Slider SLD_SoundVolume;
    public Toggle TGL_ScreenShake;
    public Toggle TGL_BannerNotif;
    public Toggle TGL_BannerAds;
    public Toggle TGL_Power;
    public Toggle TGL_Cloud;
    public InputField INPUT_Code;
    public RectTransform RT_Reset;
    public Button BTN_Reset;
    /// <summary>
    /// Expected order of NotifyTapItem indices; tapProgress counts how many leading entries have
    /// matched so far.
    /// </summary>
    int[] tapPattern = new int[] { 0, 2, 3, 2, 3, 2, 0, 0, 0 }; int tapProgress = 0;

    public override void Activate()
    {
        base.Activate();
        if (SLD_MusicVolume != null)
            SLD_MusicVolume.value = Scene.Instance.Settings.GetMusicVolume();
        if (SLD_SoundVolume != null)
            SLD_SoundVolume.value = Scene.Instance.Settings.GetSoundVolume();
        if (TGL_ScreenShake != null)
            TGL_ScreenShake.isOn = Scene.Instance.Settings.GetScreenShake();
        if (TGL_BannerNotif != null)
            TGL_BannerNotif.isOn = Scene.Instance.Settings.GetNotifications();
        if (TGL_BannerAds != null)
            TGL_BannerAds.isOn = Scene.Instance.Settings.GetBannerAds();
        if (TGL_Power != null)
            TGL_Power.isOn = Scene.Instance.Settings.GetPowerSave();

        Scene.Instance.TimeQuality.Require(0.5f, 0f);
        // Reset after the toggles are assigned, so any change events those assignments raise
        // cannot leave partial progress, and the sequence must be entered within one opening.
        tapProgress = 0;
    }
    public override void Deactivate()
    {
        Scene.Instance.TimeQuality.Require(0.5f, 0f);
        // The object stays enabled here; LateUpdate disables it once 0.15 seconds have passed
        // since deactivation.
        Deactivate_NoDisable();
    }
    public void LateUpdate()
    {
        base.LateUpdate();
        if (RT_Reset != null)
        {
            // The reset panel stays at scale 0 for the first second, then grows to 1 by 1.7
            // seconds; at 1.35 s, for example, the eased input is 0.5.
            RT_Reset.transform.localScale = Vector3.one * Easing.PowerOut(0f, 1f, 6, Mathf.InverseLerp(1f, 1.7f, TimeSinceActivation));
        }

        if (!this.IsActive && TimeSinceDeactivation > 0.15f)
        {
            this.gameObject.SetActive(false);
        }

        // Once the check accepts the text, clearing it stops the same entry from being passed in
        // again on later frames.
        if(INPUT_Code != null && INPUT_Code.isActiveAndEnabled && UITTech.CheckCodeField(INPUT_Code.text))
        {
            INPUT_Code.text = string.Empty;
        }

        if(TGL_Cloud != null)
        {
            TGL_Cloud.isOn = Scene.Instance.Persistence.CloudSave.AllowSave;
        }
    }
    public void Reset()
    {
        Scene.Instance.RestartGame();
    }
    public void MusicVolume_Changed(float value)
    {
        Scene.Instance.Settings.SetMusicVolume(value);
    }
    public void SoundVolume_Changed(float value)
    {
        Scene.Instance.Settings.SetSoundVolume(value);
    }
    public void ScreenShake_Changed(bool value)
    {
        // The stored value is compared before it is overwritten, so an event is logged only for a
        // real change and not when Activate sets the toggle to the value already stored.
        if (Scene.Instance.Settings.GetScreenShake() != value)
        {
            Analytics.CustomEvent("setting", new Dictionary<string, object>
                {
                    { "type", "sshake" },
                    { "value", value },
                });
        }
        Scene.Instance.Settings.SetScreenShake(value);
        NotifyTapItem(0);
    }
    public void BannerAds_Changed(bool value)
    {
        if (Scene.Instance.Settings.GetBannerAds() != value)
        {
            Analytics.CustomEvent("setting", new Dictionary<string, object>
                {
                    { "type", "bannerads" },
                    { "value", value },
                });
        }
        Scene.Instance.Settings.SetBannerAds(value);
        NotifyTapItem(1);
    }
    public void Notifications_Changed(bool value)
    {
        if (Scene.Instance.Settings.GetNotifications() != value)
        {
            Analytics.CustomEvent("setting", new Dictionary<string, object>
                {
                    { "type", "notificationa" },
                    { "value", value },
                });
        }
        Scene.Instance.Settings.SetNotifications(value);
        NotifyTapItem(2);
    }
    public void PowerSave_Changed(bool value)
    {
        if (Scene.Instance.Settings.GetPowerSave() != value)
        {
            Analytics.CustomEvent("setting", new Dictionary<string, object>
                {
                    { "type", "power" },
                    { "value", value },
                });
        }
        Scene.Instance.Settings.SetPowerSave(value);
        NotifyTapItem(3);
    }
    public void CloudSave_Click()
    {
        var persistence = Scene.Instance.Persistence;
        // Turning cloud saving off disallows it and forks the local save; turning it on first
        // needs a GPGames login, and only a click made while logged in tries loading from the
        // cloud.
        if (persistence.CloudSave.AllowSave)
        {
            persistence.DisallowCloud("User selection.");
            persistence.ForkLocal();
        }
        else
        {
            if (!GPGames._IsLoggedIn)
                GPGames.Instance.Login();
            else
                persistence.TryLoadCloud(Game.Instance, true);
        }
        NotifyTapItem(4);
    }

    private void NotifyTapItem(int v)
    {
        // A match advances the progress and any mismatch restarts it from zero, even if that index
        // could begin a new attempt: after a first 0, a second 0 resets progress to 0 rather than
        // leaving it at 1.
        if(tapProgress < tapPattern.Length && tapPattern[tapProgress] == v)
        {
            tapProgress++;
        }
        else
        {
            tapProgress = 0;
        }
        // Progress stays at the full length until the next tap, which fails the bounds check and
        // resets it; nothing here hides the field again.
        if(tapProgress >= tapPattern.Length)
        {
            INPUT_Code.gameObject.SetActive(true);
        }
    }
}
