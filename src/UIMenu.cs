/*
 * Menu page that animates in and out over 0.3 s from UIPage's activation timers and handles the
 * social, login, banner-ad and link buttons. Activate and Deactivate set the required time
 * quality. Update disables the page once it has been inactive for more than 0.3 s. LateUpdate
 * recomputes every animated value from elapsed time each frame and tells the camera manager when
 * the background is nearly opaque. Link buttons open a URL from Game.GetPaymentURL and log an
 * analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class UIMenu : UIPage
{
    public Graphic[] Socials;

    public RectTransform Container;

    public Graphic Background;

    public Image[] Sparkles;

    public Image IMG_BannerAds;

    public Color COL_BannerAdsImgActive = Color.white;

    public Color COL_BannerAdsImgInactive = Color.white;

    public Text TXT_BannerAds;

    public Text TXT_LoginOrUName;

    /// <summary>
    /// Start positions and right axes of the sparkles, captured in Awake so each sparkle drifts
    /// from its own origin.
    /// </summary>
    private Vector3[] sparklePos;

    private Vector3[] sparkleFwd;

    public override void Activate()
    {
        // Asks for time quality 1.1 while the menu is open; closing asks for 0.3.
        Singleton<Scene>.Instance.TimeQuality.Require(1.1f);
        base.Activate();
    }

    public override void Deactivate()
    {
        Singleton<Scene>.Instance.TimeQuality.Require(0.3f);
        // The page is left enabled so the exit animation can play, and Update disables it
        // afterwards.
        Deactivate_NoDisable();
    }

    public override void Disable()
    {
        // Clears the opaque-UI report so the camera manager does not keep treating the menu as
        // covering the screen.
        Singleton<Scene>.Instance.CameraManager.NotifyOpaqueUI(this, false);
        base.Disable();
    }

    private void Awake()
    {
        base.Awake();
        sparklePos = new Vector3[Sparkles.Length];
        sparkleFwd = new Vector3[Sparkles.Length];
        for (int i = 0; i < Sparkles.Length; i++)
        {
            sparklePos[i] = Sparkles[i].transform.localPosition;
            sparkleFwd[i] = Sparkles[i].transform.right;
        }
    }

    public void Update()
    {
        // Waits out the 0.3 s exit animation before disabling.
        if (!base.IsActive && base.TimeSinceDeactivation > 0.3f)
        {
            Disable();
        }
        if (TXT_LoginOrUName != null)
        {
            TXT_LoginOrUName.text = (GPGames._IsLoggedIn ? GPGames.Instance.Username : "Login");
        }
    }

    public void LateUpdate()
    {
        // The container's top and bottom offsets slide from 1160 and -1300 to 0 over 0.3 s on
        // opening and back out on closing.
        Container.offsetMax = Container.offsetMax.OY(IsActive ? Easing.PowerOut(1160f, 0f, 3f, Mathf.InverseLerp(0f, 0.3f, TimeSinceActivation)) : Easing.PowerIn(0f, 1160f, 3f, Mathf.InverseLerp(0f, 0.3f, TimeSinceDeactivation)));
        Container.offsetMin = Container.offsetMin.OY(IsActive ? Easing.PowerOut(-1300f, 0f, 3f, Mathf.InverseLerp(0f, 0.3f, TimeSinceActivation)) : Easing.PowerIn(0f, -1300f, 3f, Mathf.InverseLerp(0f, 0.3f, TimeSinceDeactivation)));

        // Scale is the inverse of a factor eased from 0.5 to 1, so it starts at 2x and settles at
        // 1x; closing reverses it.
        Container.localScale = Vector3.one / (IsActive ? Easing.PowerOut(0.5f, 1f, 3f, Mathf.InverseLerp(0f, 0.3f, TimeSinceActivation)) : Easing.PowerIn(1f, 0.5f, 3f, Mathf.InverseLerp(0f, 0.3f, TimeSinceDeactivation)));
        // The background fades in within 0.1 s of opening; on closing it holds for 0.1 s, then
        // fades out by 0.3 s.
        float backgroundAlpha = (IsActive ? Easing.PowerIn(0f, 1f, 2f, Mathf.InverseLerp(0f, 0.1f, TimeSinceActivation)) : Easing.PowerInOut(1f, 0f, 3f, Mathf.InverseLerp(0.1f, 0.3f, TimeSinceDeactivation)));
        Background.color = Background.color.SetA(backgroundAlpha);
        // Only a background with alpha of 0.95 or more is reported as covering the scene.
        Singleton<Scene>.Instance.CameraManager.NotifyOpaqueUI(this, backgroundAlpha >= 0.95f);
        float timeSinceActivation = base.TimeSinceActivation;
        // The first social item pops in between 0.2 s and 1.2 s after opening; Socials must hold
        // at least one item.
        Socials[0].transform.localScale = Vector3.one * Easing.BubbleEase2(0f, 1f, 0.2f, 5f, Mathf.InverseLerp(0.2f, 1.2f, timeSinceActivation));
        for (int i = 1; i < Socials.Length; i++)
        {
            float slide = Mathf.InverseLerp(0.7f, 1.2f, timeSinceActivation);
            Socials[i].gameObject.SetActive(slide > 0f);
            Transform tr = Socials[i].transform;
            // The other items stay hidden until 0.7 s, then slide to x = -300 for index 1 and +300
            // for the rest by 1.2 s, growing from half size.
            tr.localPosition = tr.localPosition.YZ().X(Easing.PowerOut(0f, 300 * ((i != 1) ? 1 : (-1)), 5f, slide));
            tr.localScale = Vector3.one * Easing.PowerOut(0.5f, 1f, 2f, slide);
        }
        Settings settings = Singleton<Scene>.Instance.Settings;
        if (IMG_BannerAds != null)
        {
            IMG_BannerAds.color = (settings.GetBannerAds() ? COL_BannerAdsImgActive : COL_BannerAdsImgInactive);
        }
        if (TXT_BannerAds != null)
        {
            TXT_BannerAds.text = (settings.GetBannerAds() ? "ON" : "OFF");
        }
        for (int j = 0; j < Sparkles.Length; j++)
        {
            // Each sparkle repeats on its own period of 5 s plus 0.3 times j squared, giving 5,
            // 5.3 and 6.2 s for the first three.
            float sparkleTime = Time.time % (5f + j * j * 0.3f);
            Image image = Sparkles[j];
            // Each sparkle fades in over 0.5 s, fades out until 4 s and then stays invisible,
            // while it spins and drifts 14 units per second along its right axis.
            image.color = image.color.SetA((sparkleTime < 0.5f) ? Easing.PowerIn(0f, 1f, 2f, Mathf.InverseLerp(0f, 0.5f, sparkleTime)) : Easing.PowerOut(1f, 0f, 2f, Mathf.InverseLerp(0.5f, 4f, sparkleTime)));
            RectTransform rt = image.rectTransform;
            rt.localRotation = Quaternion.AngleAxis(180f * sparkleTime * (1f + j * 0.2f), Vector3.forward);
            rt.localPosition = sparklePos[j] + sparkleFwd[j] * (sparkleTime * 14f);
        }
    }

    public void Resume()
    {
        Manager.SendBack();
    }

    public void ToggleBannerAds()
    {
        Settings settings = Singleton<Scene>.Instance.Settings;
        settings.SetBannerAds(!settings.GetBannerAds());
    }

    public void OpenLogin()
    {
        if (GPGames.Instance.IsLoggedIn)
        {
            // A logged-in player is asked to confirm before logging out; otherwise login starts
            // directly.
            Singleton<Game>.Instance.ShowConfirm("Logout?", "Would you like to logout of " + GPGames.Instance.Username + "?", delegate (bool result)
            {
                if (result)
                {
                    GPGames.Instance.Logout();
                }
            });
        }
        else
        {
            GPGames.Instance.Login();
        }
    }

    public void OpenAchievements()
    {
        GPGames.Instance.ShowAchievementsUI();
    }

    public void OpenLeaderboard()
    {
        GPGames.Instance.ShowLeaderboardsUI();
    }

    public void OpenCloud()
    {
        Singleton<Scene>.Instance.Persistence.EnableCloudSave();
    }

    public void OpenMore()
    {
        OpenTask(Currency.MoreGames);
    }

    public void OpenReview()
    {
        OpenTask(Currency.Review);
    }

    public void OpenFacebook()
    {
        OpenTask(Currency.Facebook);
    }

    public void OpenTwitter()
    {
        OpenTask(Currency.Twitter);
    }

    public void OpenSharkJump()
    {
        OpenTask(Currency.SharkJump);
    }

    /// <summary>
    /// Opens the URL for the task and logs a "url" analytics event with the task name as type and
    /// "menu" as source.
    /// </summary>
    private void OpenTask(Currency task)
    {
        Game.InvokeURL(Game.GetPaymentURL(task));
        Analytics.CustomEvent("url", new Dictionary<string, object>
        {
            {
                "type",
                task.ToString()
            },
            {
                "source",
                "menu"
            }
        });
    }
}
