/*
 * A welcome-back dialog that shows what was earned while away and lets the player claim it, watch
 * an ad to double it, or open the idle upgrade. Initialise fills the premium and prestige amounts,
 * delivers the extra scrap from the income factor straight away, and holds the full scrap figure
 * in a display modifier on the scrap resource. While open, LateUpdate counts the shown scrap up,
 * enables doubling once a rewarded ad is ready, and animates both button glows. Deactivate ends
 * the camera tilt, delivers the modifier's amount from whichever button was used, and releases the
 * modifier.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DLG_IdleIncome : DLG_MessageBox
{
    private bool isIdle;
    private SimTime simTime;

    public TechItem IdleUpgrade;
    public Button BTN_Claim;
    public Button BTN_Double;
    public Image IMG_ClaimFill;
    private Rect IMG_ClaimFillRect;
    public Image IMG_ClaimGlow;
    public Image IMG_DoubleGlow;
    public RectTransform RT_Gems;
    public RectTransform RT_Souls;
    public DynamicTextSet DynamicText;

    // Effects
    private CameraManager.Modification camModification;
    /// <summary>
    /// Display modifier holding the scrap amount shown on the scrap counter. While it is non-null,
    /// Deactivate delivers that amount when the box closes.
    /// </summary>
    private ResourceItem.Modifier scrapModif;
    private bool isDoubled;
    /// <summary>
    /// The time at which the double button became available; it stays -1 until a rewarded ad is
    /// reported ready.
    /// </summary>
    private float doubleTime = -1f;

    public AudioSourceRandomizer Sound_Tick;
    public AudioSourceRandomizer Sound_Claim;
    public AudioSourceRandomizer Sound_Double;
    public AudioSourceRandomizer Sound_Collect;

    public Game Game
    {
        get
        {
            return Singleton<Game>.Instance;
        }
    }

    public float TimeSinceDouble
    {
        get
        {
            return Time.time - doubleTime;
        }
    }

    /// <summary>
    /// Dialog variants without a claim button close without the 0.4 s delay used in
    /// UpdateAnimation.
    /// </summary>
    public bool IsClaim
    {
        get
        {
            return BTN_Claim != null; // Null if claim does not exist
        }
    }

    public void Awake()
    {
        base.Awake();

        // The fill image's original anchor rect is cached so that LateUpdate can grow it from the
        // bottom as a fraction of this rect.
        if (IMG_ClaimFill != null)
            IMG_ClaimFillRect = IMG_ClaimFill.rectTransform.GetAnchorRect();
    }

    /// <summary>
    /// The camera shift has no end time (float.MaxValue) and lasts until Deactivate ends it with a
    /// 0.5 s release.
    /// </summary>
    public override void Activate()
    {
        // Begin camera modif
        camModification = Singleton<Scene>.Instance.CameraManager.BeginModification(
            new Vector3(0f, 0f, 0.2f), Quaternion.AngleAxis(1.5f, Vector3.right),
            0f, float.MaxValue);

        // Reset so that a doubled close from a previous showing does not carry over.
        isDoubled = false;

        base.Activate();
    }
    public override void Deactivate()
    {
        // End camera modif
        Singleton<Scene>.Instance.CameraManager.EndModification(ref camModification, 0.5f);

        // Collect scrap
        if (scrapModif != null)
        {
            // Position delivery at button
            Button button = isDoubled ? BTN_Double : BTN_Claim; // Target will be the button
            // Without the matching button the scrap is not delivered here, but the modifier is
            // still released below.
            if (button != null)
            {
                // Deliver scrap
                Game.Deliver(new Game.ResourceDelivery(
                    new ResourceSet(Currency.Standard, scrapModif.Amount), 1f, 0.5f)
                    .SetSource(button.transform).SetSourceRadius(1f)
                    .SetSound(Sound_Collect), false);
            }

            // Release scrap modifier
            EndModifier(ref scrapModif);
        }

        base.Deactivate();
    }

    public void Initialise(bool _isIdle, bool _isCapped, SimTime dt)
    {
        isIdle = _isIdle;
        simTime = dt;

        DynamicText.Require();

        // Set values
        if (RT_Gems != null && RT_Souls != null)
        {
            DynamicText.SetDynamic("Gems", UIGame.StringifyValue(dt.DeferredIncomePrem.Amount, false));
            DynamicText.SetDynamic("Souls", UIGame.StringifyValue(dt.DeferredIncomePrest.Amount, false));

            // Set activity
            RT_Gems.gameObject.SetActive(dt.DeferredIncomePrem.Amount > 0f);
            RT_Souls.gameObject.SetActive(dt.DeferredIncomePrest.Amount > 0f);

            // Reposition
            bool both = RT_Gems.gameObject.activeSelf && RT_Souls.gameObject.activeSelf;
            // When both gems and souls are shown they sit at x -250 and 250; a single one is
            // centred at 0.
            RT_Gems.localPosition = RT_Gems.localPosition.YZ().X(both ? -250 : 0);
            RT_Souls.localPosition = RT_Souls.localPosition.YZ().X(both ? 250 : 0);
        }

        ResourceSet scrapAmount = simTime.DeferredIncomeStd;

        // Determine if anything to collect
        bool anythingToCollect = IdleUpgrade.PurchaseCount == 0
            || (!IdleUpgrade.IsComplete && Singleton<Game>.Instance.CanAfford(IdleUpgrade.GetLevelData().Cost));

        // With no idle upgrade bought nothing is multiplied, but the scrap amount still drives the
        // counter display below.
        if (IdleUpgrade.PurchaseCount == 0)
        {
            Initialise("Welcome Back", "Unlock scrap collectors to collect while you are away!", null);
        }
        else
        {
            // The extra from the income factor is base × (factor − 1) and is delivered
            // immediately. For example, factor 3 on 100 scrap delivers 200 here, and scrapAmount
            // becomes 300, which is the figure shown and held by the display modifier.
            ResourceSet doubled = scrapAmount * (Game.Technology.State.IdleIncomeFactor - 1f);
            Game.Deliver(doubled, true);
            scrapAmount += doubled;

            // The upgrade hint appears only when income was capped and the idle upgrade is either
            // unbought, or incomplete and its next level is affordable now.
            Initialise("Idle earnings", "You got " + scrapAmount + " while away!" +
                (_isCapped && anythingToCollect ? "\nUpgrade scrap collectors for more" : string.Empty),
                null);
        }

        // Any modifier left from an earlier Initialise is released before a new one is created, so
        // the two do not stack on the counter.
        EndModifier(ref scrapModif);

        // Display new scrap value
        if (scrapAmount.Amount > 0f)
        {
            ResourceItem scrap = Game.GetResource(Currency.Standard);
            scrapModif = scrap.CreateDisplayModifier(scrapAmount.Amount, 0f, float.MaxValue);
        }
    }

    public void LateUpdate()
    {
        base.LateUpdate();

        ResourceSet scrapAmount = simTime.DeferredIncomeStd;

        // incTime runs from 0 to 1 between 0.8 s and 2 s after opening, and drives both the fill
        // bar and the count-up.
        float incTime = Mathf.InverseLerp(0.8f, 2f, TimeSinceActivation);

        // Checked every frame until a rewarded ad becomes ready, then fixed. When there is no
        // scrap to double, the double button stays disabled.
        if (doubleTime == -1f && scrapAmount.Amount > 0f)
        {
            if (Singleton<Scene>.Instance.AdvertManager.RewardReady)
            {
                doubleTime = Time.time;
            }
        }

        if (BTN_Double != null)
        {
            BTN_Double.interactable = doubleTime >= 0f;
        }

        // Animate
        if (IMG_ClaimFill != null)
            IMG_ClaimFill.rectTransform.SetAnchorRect(IMG_ClaimFillRect.MinMaxNormalised(0f, 0f, 1f, incTime));

        // Ticks play only during the count-up. The minimum gap between ticks grows from 0 to 0.15
        // s as the count-up progresses, so the ticks slow down toward the end.
        if (Sound_Tick != null && incTime > 0f && incTime < 1f && Sound_Tick.TimeSinceLastPlay > incTime * 0.15f)
        {
            Sound_Tick.PlayOrNull();
        }

        // Increasing increments
        float scrapDisplayMax = scrapAmount.Amount;
        // maxOrder is the digit count minus one; for example, it is 4 for 12345.
        int maxOrder = Mathf.FloorToInt(Mathf.Log10(scrapDisplayMax));

        // InverseLerp with reversed bounds makes orderVariance equal maxOrder until incTime 0.4,
        // then fall toward 0 as incTime reaches 1.
        int orderVariance = Mathf.CeilToInt(maxOrder * Mathf.InverseLerp(1f, 0.4f, incTime));

        if (orderVariance > 0)
        {
            int orderVariance2 = orderVariance - 1;

            float orderFraction = maxOrder * Mathf.InverseLerp(1f, 0.4f, incTime) % 1f;

            float orderValue = Mathf.Max(
                scrapDisplayMax % Mathf.Pow(10f, orderVariance),
                Mathf.Pow(10f, orderVariance) / 10);

            float orderValue2 = Mathf.Max(
                 scrapDisplayMax % Mathf.Pow(10f, orderVariance2),
                 Mathf.Pow(10f, orderVariance2) / 10);

            // Digits below the current order are stripped, blending between two neighbouring
            // orders. For 12345 with orderVariance 2, orderValue is 45 and orderValue2 is 5, so
            // between 5 and 45 is subtracted, and the low digits settle as the variance shrinks.
            scrapDisplayMax -= Mathf.Lerp(orderValue2, orderValue, orderFraction);
        }

        // Final easing
        scrapDisplayMax *= Easing.PowerIn(
            0f, 1f, 10f,
            Mathf.InverseLerp(0f, 0.4f, incTime));

        // Show final value
        string scrapString = UIGame.StringifyValueLarge(scrapDisplayMax);

        DynamicText.SetDynamic("Earned", scrapString);
        DynamicText.Push();

        // Glow intensities
        float glowTime = Mathf.Sin(3.14f * TimeSinceActivation);
        float glowIdleAmount = 0.6f + 0.4f * glowTime;
        // The doubled glow fades in over 0.5 s from the moment doubling became available.
        float glowDoubledAmount = (0.6f + 0.4f * glowTime) * Mathf.InverseLerp(0f, 0.5f, TimeSinceDouble);
        if (doubleTime < 0f)
        {
            // No rewarded ad yet: the double button is disabled and does not glow.
            glowDoubledAmount = 0f;
        }

        // After closing, transitionTime blends both glows toward their end state over 0.1 s.
        // Between 0.1 s and 0.8 s, deactivationCrossTime fades out the used button's glow while
        // finalScale grows it toward 3x; the unused button's glow goes to 0.
        float deactivationCrossTime = IsActive ? 0f : Mathf.InverseLerp(0.1f, 0.8f, TimeSinceDeactivation);
        float transitionTime = IsActive ? 0f : Mathf.InverseLerp(0f, 0.1f, TimeSinceDeactivation);

        glowIdleAmount = Mathf.Lerp(glowIdleAmount, isDoubled ? 0f : 1f-deactivationCrossTime, transitionTime);
        glowDoubledAmount = Mathf.Lerp(glowDoubledAmount, isDoubled ? 1f-deactivationCrossTime : 0f, transitionTime);

        float finalScale = Easing.PowerOut(1f, 3f, 2f, deactivationCrossTime);

        // Set values
        SetAScale(IMG_ClaimGlow, glowIdleAmount, isDoubled ? 1f : finalScale);
        SetAScale(IMG_DoubleGlow, glowDoubledAmount, isDoubled ? finalScale : 1f);
    }

    private void SetAScale (Image img, float alpha, float scale)
    {
        if (img == null)
            return;

        img.color = img.color.SetA(alpha);
        img.transform.localScale = Vector3.one*scale;
    }

    public override void UpdateAnimation()
    {
        // With a claim button, the slide-out waits 0.4 s and then eases pivot y from 0.5 to 2.5
        // over 0.4 s, so the box is disabled 0.8 s after closing.
        float closeDelay = IsClaim ? 0.4f : 0f;

        RectTransform rt = (RectTransform)transform;
        Vector2 pivot = rt.pivot;

        pivot.y = 0.5f+ // Active to hide
                (IsActive ? 0f : Easing.PowerIn(             // Ease in
                 0f,
                    2f,
                    3f,
                    Mathf2.Unlerp(0f, 0.4f, TimeSinceDeactivation-closeDelay)
                ));

        rt.pivot = pivot;

        // Disable if not active and after anim finish
        if (!IsActive && TimeSinceDeactivation > 0.4f+closeDelay)
        {
            Disable();
        }
    }

    public void ClaimIncome()
    {
        // Ignored once closing has begun, so repeated taps do not replay sounds.
        if (!IsActive)
            return;

        isDoubled = false;
        Hide();
        Sound_Claim.PlayOrNull();
    }

    public void DoubleIncome()
    {
        if (!IsActive)
            return;
        // Set before Hide so that Deactivate delivers the scrap from the double button and
        // animates that button's glow.
        isDoubled = true;
        Hide();
        Sound_Double.PlayOrNull();

        // Request ad award
        Singleton<Scene>.Instance.AdvertManager.ShowRewardedAd((result) =>
        {
            // Deliver non-doubled scrap again once the ad was watched, meaning we have effectively
            // doubled
            if (!result)
                return;
            ResourceSet scrapAmount = simTime.DeferredIncomeStd;
            Game.Deliver(scrapAmount, true);
        });
    }

    public void OpenUpgrades()
    {
        if (!IsActive)
            return;
        isDoubled = false;

        // Closing still delivers the held scrap from the claim button; the UI then moves to the
        // idle collector upgrade.
        Hide();
        // Center UI onto upgrades
        DLG_ActionBox.ShowAction(Game.Action.Tech_IdleCollect);
    }

    /// <summary>
    /// Releases a modifier by setting its start time to the current time, then clears the caller's
    /// reference through ref so the owning field becomes null. A null modifier is ignored.
    /// </summary>
    private void EndModifier(ref ResourceItem.Modifier modif)
    {
        if (modif == null)
            return;
        modif.StartTime = Time.time; // Release scrap modifier
        modif = null;
    }
}
