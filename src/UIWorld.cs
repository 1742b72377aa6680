/*
 * Drives the world screen every frame from game state. UpdateSubManagers runs first, and an open
 * sub-panel hides the stage markers and can hide the rank button. Update then animates the rank
 * button, XP fill, level-up flash, notify glow and achievement pulse, fills the dynamic texts and
 * sets the enabled state of the stage, box and tavern buttons. LevelUpData eases a fractional
 * level and holds each level-up for a short window before the counter moves on. The navigation
 * handlers do nothing while navigation is locked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIWorld : UIPage
{
    public Game Game { get { return Singleton<Game>.Instance; } }

    public WEarth World { get { return Game.Earth; } }

    public DynamicTextSet DynamicText;

    public GUITabManager[] SubManagers;

    public UITShop TAB_Shop;

    public UITTech TAB_Upgrades;

    public UITAlchemy TAB_Stats;

    public UITTech TAB_Offers;

    public UIRank TAB_Rank;

    public Button BTN_StagePrev;

    public Button BTN_StageNext;

    public UIBoxDrop BoxDrop;

    public Image XPFill;

    public Button BTN_Tavern;

    public Button BTN_Rank;

    public ColourStack Overlay_Game;

    public RectTransform[] RT_Stages;

    [Header("Level Up")]
    public LevelUpData LevelUp = new LevelUpData { LevelO = -1, LevelUpTime = -1 };

    public LevelUpData AchieveUp = new LevelUpData { LevelO = -1, LevelUpTime = -1 };

    [Serializable]
    public struct LevelUpData
    {
        public RectTransform RT_Flag;

        public Graphic IMG_Shadow;

        public Image Glow;

        public Image GlowRing;

        public Image GlowTrim;

        [HideInInspector]
        public float LevelO;

        [HideInInspector]
        public float LevelUpTime;

        /// <summary>
        /// During the 0.8 s level-up window the level shown stays one below floor(LevelO). For
        /// example LevelO 5.1 shows 4, and XPProgress clamps 1.1 to 1, so the bar reads full until
        /// the window ends.
        /// </summary>
        public int Level { get { return Mathf.FloorToInt(LevelO) + (IsLevelingUp ? (-1) : 0); } }

        public float XPProgress { get { return Mathf.Clamp01(LevelO - Level); } }

        public float TimeSinceLevel { get { return (Time.time - LevelUpTime); } }

        public bool IsLevelingUp { get { return LevelUpTime != -1 && TimeSinceLevel < 0.8f; } }

        /// <summary>
        /// Meant to run every frame. It eases LevelO toward level and pauses while a level-up
        /// plays.
        /// </summary>
        public void SetLevel(float level)
        {
            if (LevelO < 0)
            {
                LevelO = level;
            }
            else if (!IsLevelingUp)
            {
                int prevLevel = Mathf.FloorToInt(LevelO);
                LevelO = Easing.PowerEase(LevelO, level, 2, Time.deltaTime);

                int newLevel = Mathf.FloorToInt(LevelO);

                // Crossing an integer starts the level-up window, and IsLevelingUp then blocks
                // further easing until it ends.
                if (newLevel != prevLevel)
                {
                    LevelUpTime = Time.time;
                }
            }
        }
    }

    public AnimationCurve FlagWaveCurve;

    private CameraManager.Modification camModification;

    public void Awake()
    {
        base.Awake();
        DynamicText.Initialise();
    }

    /// <summary>
    /// Returns the first sub-manager with an active tab, but only once it is fully open. While it
    /// is opening, or when none is active, it returns null. The sibling order is adjusted either
    /// way.
    /// </summary>
    private GUITabManager UpdateSubManagers()
    {
        int activeI = -1;
        for (int i = 0; i < SubManagers.Length; i++)
        {
            if (SubManagers[i].Active != null)
            {
                activeI = i;
                break;
            }
        }

        if (activeI >= 0)
        {
            Transform activeDim = SubManagers[activeI].DimStack.transform;

            for (int j = 0; j < SubManagers.Length; j++)
            {
                Transform t = SubManagers[j].transform;

                if (activeI == j)
                {
                    // Moving the active manager to the dim layer's sibling index places it after
                    // the dim in sibling order. Other managers found past the dim are moved back
                    // to index 1.
                    if (t.GetSiblingIndex() < activeDim.GetSiblingIndex())
                    {
                        t.SetSiblingIndex(activeDim.GetSiblingIndex());
                    }
                }
                else
                {
                    if (t.GetSiblingIndex() > activeDim.GetSiblingIndex())
                    {
                        t.SetSiblingIndex(1);
                    }
                }
            }

            if (SubManagers[activeI].IsFullyOpen())
            {
                // While a panel stays fully open and offers are available, BeginLoading is called
                // on every frame.
                if (TAB_Offers.IsAvailable)
                {
                    Singleton<PurchaseManager>.Instance.BeginLoading();
                }

                return SubManagers[activeI];
            }
        }

        return null;
    }

    public void Update()
    {
        WEarth world = this.World;

        GUITabManager activeSubManager = UpdateSubManagers();

        // -1 means the prestige overlay is not active; each later prestigeTime < 0 test hides its
        // element during prestige.
        float prestigeTime = Game.Action.Overlay_Prestige.IsActive ? Game.Action.Overlay_Prestige.TimeSinceActivation : -1;

        #region Stages

        for (int i = 0; i < RT_Stages.Length; i++)
        {
            RectTransform rt = RT_Stages[i];
            if (rt == null)
            {
                continue;
            }

            // d is the marker's offset from the fractional stage position. Only a marker within
            // half a stage shows, scaled by 1/(1+d³): d 0.4 gives about 0.94 and d -0.4 about
            // 1.07.
            float d = world.StageIdF - i;
            rt.gameObject.SetActive(activeSubManager == null && Mathf.Abs(d) < 0.5f && prestigeTime < 0);

            if (rt.gameObject.activeSelf)
            {
                rt.localScale = Vector3.one / (1 + Mathf.Pow(d, 3));
            }
        }

        #endregion

        #region Level Up & Click

        // LevelUp is a struct field, so calling SetLevel on it updates the stored value in place.
        LevelUp.SetLevel(Game.Rank.LevelF);

        int level = LevelUp.Level;
        float timeSinceLevel = LevelUp.TimeSinceLevel;

        // This needs at least two SubManagers. The rank button shows after a prestige or once
        // level 1 is reached, unless SubManagers[1] is open or prestige is running.
        bool showLevel = activeSubManager != SubManagers[1] && (Game.Stats.PrestigeCount > 0 || Game.Rank.LevelF >= 1) && prestigeTime < 0;

        //--Area--//
        RectTransform rt_Area = (RectTransform)BTN_Rank.transform;
        if (BTN_Rank.gameObject.activeSelf != showLevel)
        {
            BTN_Rank.gameObject.SetActive(showLevel);

            // Only in the page's first second is the pivot reset to 0, so the button slides up
            // from the bottom. Later toggles keep the current pivot.
            if (TimeSinceActivation < 1) // show from bottom beginning
            {
                rt_Area.pivot = rt_Area.pivot.OY(0); // show from bottom beginning
            }
        }

        //--Animate--//
        if (showLevel)
        {
            Vector2 p = rt_Area.pivot;

            p.y = Easing.PowerEase(p.y, 1, 2, Time.deltaTime);

            rt_Area.pivot = p;
        }

        //--XP--//
        if (XPFill != null)
        {
            XPFill.fillAmount = LevelUp.XPProgress;
        }

        bool showNotify = Game.Rank.GetUnspentBonusCount() > 0;

        //--Flash--//
        if (timeSinceLevel < 1)
        {
            // The first term rises over 0.6 s and the second fades out from 0.8 s to 1 s. The
            // blend weight grows to 1 by 0.8 s, after which only the fade counts.
            float alpha = Mathf.Lerp(Easing.PowerOut(0, 0.8f, 2, Mathf.InverseLerp(0, 0.6f, timeSinceLevel)), Easing.PowerIn(1, 0, 3, Mathf.InverseLerp(0.8f, 1, timeSinceLevel)), Mathf.InverseLerp(0, 0.8f, timeSinceLevel));

            SetAlphaScale(LevelUp.Glow, alpha, 1);
            // The ring also grows toward scale 1.3 during the final 0.2 s.
            SetAlphaScale(LevelUp.GlowRing, alpha, Easing.PowerOut(1, 1.3f, 2, Mathf.InverseLerp(0.8f, 1, timeSinceLevel)));
            SetAlphaScale(LevelUp.GlowTrim, alpha, 1);
        }
        else if (showNotify && !TAB_Rank.IsActive)
        {
            // t loops every 2 s after the flash; timeSinceLevel 4 gives (3/2) % 1 = 0.5. The ring
            // rises during the first 20% of the loop and falls for the rest, peaking at alpha 0.5.
            // The trim pulses between 0 and 0.5.
            float t = ((timeSinceLevel - 1) / 2) % 1.0f;

            SetAlphaScale(LevelUp.Glow, 0, 1);
            SetAlphaScale(LevelUp.GlowRing, (0.5f * (t < 0.2f ? Easing.PowerInOut(0, 1, 2, Mathf.InverseLerp(0, 0.2f, t)) : Mathf.Pow(Easing.PowerInOut(1, 0, 2, Mathf.InverseLerp(0.2f, 1, t)), 2))), 1);
            SetAlphaScale(LevelUp.GlowTrim, (0.5f - Mathf.Cos((timeSinceLevel - 1) * Mathf.PI) * 0.5f) * 0.5f, 1);
        }
        else
        {
            // -1 makes SetAlphaScale fade alpha to 0 and scale back to 1 at one unit per second.
            SetAlphaScale(LevelUp.Glow, -1, -1);
            SetAlphaScale(LevelUp.GlowRing, -1, -1);
            SetAlphaScale(LevelUp.GlowTrim, -1, -1);
        }

        UpdateFlagWave(LevelUp, true, 0.2f);

        //--Achieve--//
        AchievementManager achMan = Singleton<Game>.Instance.Achievements;
        int achieveCount = 0;
        for (int i = 0; i < achMan.Achievements.Length; i++)
        {
            achieveCount += achMan.Achievements[i].GetUnclaimed();
        }

        // The sign of achieveTime records the state: a positive stamp when unclaimed rewards
        // appear and a negated stamp when they run out. It is re-stamped only on a flip, so the
        // pulse phase counts from the change.
        if ((achieveTime >= 0) != (achieveCount > 0))
        {
            achieveTime = achieveCount > 0 ? Time.time : (-Time.time);
        }

        float timeSinceAchieve = Time.time - Mathf.Abs(achieveTime);
        if (achieveCount > 0)
        {
            float d = (0.5f - Mathf.Cos((timeSinceAchieve - 1) * Mathf.PI) * 0.5f) * 0.5f;
            SetAlphaScale(AchieveUp.GlowTrim, d, 1);
        }
        else
        {
            SetAlphaScale(AchieveUp.GlowTrim, -1, -1);
        }

        UpdateFlagWave(AchieveUp, true, 0);

        #endregion

        #region --DT Update--
        // Stage 3 is read as the castle stage. The as-cast gives null for any other stage type.
        SCastle castleStage = world != null ? world.Stages[3] as SCastle : null;
        ECastle castle = castleStage != null ? castleStage.Castle : null;

        Stage curStage = world != null ? world.Stage : null;
        Stage dispStage = curStage;

        float dispF = 0;
        if (world != null)
        {
            // The name shows the nearest whole stage. dispF, between -0.5 and 0.5, slides its
            // pivot and fades it: dispF 0.25 gives pivot y 0.25 and alpha 0.5.
            int stageI = Mathf.RoundToInt(world.StageIdF);
            dispStage = world.Stages[Mathf.Clamp(stageI, 0, world.Stages.Length - 1)];
            dispF = world.StageIdF - stageI;
        }

        // Each dynamic-text wrapper is created when it reports not valid and is then reused on
        // later frames.
        if (!dtResources.IsValid) { dtResources = new DT_GameResource(this.DynamicText); }
        dtResources.SetValues(Game);

        //--Stage--//
        DynamicText dt;
        dt = DynamicText.GetDynamic("StageName");
        dt.SetValue(dispStage != null ? dispStage.name : string.Empty);
        dt.SetPivot(new Vector2(0.5f, 0.5f - dispF));
        dt.SetAlpha(1 - (2 * Mathf.Abs(dispF)));

        //--Box--//
        DynamicText r0iT = DynamicText.GetDynamic("R0I");
        r0iT.SetColor(Game.Technology.HasRouletteBonus || Game.Technology.HasAdvertBonus ? new Color(1, 0.8f, 0.3f) : Color.gray);

        if (!dtS4Level.IsValid) { dtS4Level = new DT_Float(DynamicText.GetDynamic("S4Level")); }
        dtS4Level.Set(castle != null ? castle.Level : 0);
        if (!dtLevel.IsValid) { dtLevel = new DT_Float(DynamicText.GetDynamic("Level")); }
        dtLevel.Set(level);

        if (!dtALevel.IsValid) { dtALevel = new DT_Float(DynamicText.GetDynamic("ALevel")); }
        dtALevel.Set(Game.Achievements.GetStarCount());
        if (!dtAMax.IsValid) { dtAMax = new DT_Float(DynamicText.GetDynamic("AMax")); }
        dtAMax.Set(Game.Achievements.GetTotalStarCount());

        // Called after every value for this frame has been set.
        DynamicText.Push();
        #endregion

        #region ButtonsAndDT

        int maxStageId = Game.GetMaxStage();

        if (BTN_StagePrev != null) { BTN_StagePrev.interactable = world.StageId > 0; }
        if (BTN_StageNext != null) { BTN_StageNext.interactable = world.StageId < maxStageId; }

        if (BoxDrop != null)
        {
            // The box drop is shown while stage 0's spawner has a positive interval.
            BoxSpawner spawner = world.Stages[0].BoxSpawner;
            BoxDrop.SetActive(spawner.Interval > 0);
        }

        if (BTN_Tavern != null)
        {
            BTN_Tavern.gameObject.SetActive(Game.Stats.PrestigeCount > 0 && prestigeTime < 0);
        }
        #endregion
    }

    /// <summary>
    /// LevelUpData is passed by value, which is fine because only its object references are written
    /// through. timeOff shifts the phase, so the two flags (0.2 and 0) wave out of step.
    /// </summary>
    private void UpdateFlagWave(LevelUpData item, bool wave, float timeOff)
    {
        //--Flag--//
        Vector3 scale = item.RT_Flag != null ? item.RT_Flag.localScale : Vector3.zero;
        Color color = item.IMG_Shadow != null ? item.IMG_Shadow.color : Color.clear;

        if (wave)
        {
            // The last key's time is the loop length. y scale is cos(r/4), and the shadow is white
            // for negative r and black otherwise, with alpha |r| × 0.3.
            float end = FlagWaveCurve.keys[FlagWaveCurve.length - 1].time;
            float r = FlagWaveCurve.Evaluate((Time.time + timeOff) % end);
            scale.y = Mathf.Cos(r * 0.25f);

            color = r < 0 ? Color.white : Color.black;
            color.a = Mathf.Abs(r) * 0.3f;
        }
        else
        {
            color.a = Easing.PowerEase(color.a, 0, 2, Time.deltaTime);
            scale.y = Easing.PowerEase(scale.y, 1, 2, Time.deltaTime);
        }

        if (item.RT_Flag != null) { item.RT_Flag.localScale = scale; }
        if (item.IMG_Shadow != null)
        {
            item.IMG_Shadow.color = color;
            // The shadow object is disabled whenever its alpha is 0, for example when the curve
            // passes r = 0.
            item.IMG_Shadow.gameObject.SetActive(color.a > 0);
        }
    }

    /// <summary>
    /// -1 for either argument eases the current value (alpha toward 0, scale toward 1) by
    /// Time.deltaTime. A glow that is hidden and stays invisible is left untouched, and the object
    /// is disabled once alpha drops to float.Epsilon or below.
    /// </summary>
    private void SetAlphaScale(Image glow, float alpha, float scale)
    {
        if (alpha == -1)
        {
            alpha = Mathf.MoveTowards(glow.color.a, 0, Time.deltaTime);
        }

        if (scale == -1)
        {
            scale = Mathf.MoveTowards(glow.transform.localScale.x, 1, Time.deltaTime);
        }

        if (alpha > float.Epsilon || glow.gameObject.activeSelf)
        {
            glow.color = glow.color.SetA(alpha);
            glow.transform.localScale = Vector3.one * scale;
            glow.gameObject.SetActive(alpha > float.Epsilon);
        }
    }

    private DT_GameResource dtResources;
    private DT_Float dtS4Level, dtLevel;

    private DT_Float dtALevel, dtAMax;
    private float achieveTime;

    #region Navigation

    public void OpenLevel()
    {
        if (Game.IsNavLocked) { return; }
        TAB_Rank.ToggleSelf();
    }

    public void Prestige()
    {
        if (Game.IsNavLocked) { return; }

        if (!Game.CanPrestige())
        {
            // The message shows the current castle level against the level required to prestige.
            Game.ShowMessage("Prestige", "Fuse towers to level your castle more before you can prestige.\nCastle Level: " + Game.Stats.CastleLevel + " / " + Game.GetRequiredCastleLevel(), null, null, "OK");
        }
        else
        {
            Game.DialogBoxes.DLG_Prestige.Initialise();
            Game.DialogBoxes.DLG_Prestige.NavigateToSelf();
        }
    }

    public void DeltaStage(int stageD)
    {
        if (Game.IsNavLocked) { return; }

        // After the stage changes, the shop and rank panels are sent back.
        World.DeltaStage(stageD, true);

        TAB_Shop.Manager.SendBack();
        TAB_Rank.Manager.SendBack();
    }

    public void SetStage(int stageId)
    {
        if (Game.IsNavLocked) { return; }

        World.SetActiveStageId(stageId);

        TAB_Shop.Manager.SendBack();
        TAB_Rank.Manager.SendBack();
    }

    public void NavigateToTavern()
    {
        if (Game.IsNavLocked) { return; }

        Game.GameUI.NavigateToTavern();

        Game.Coordinator.NotifyButtonPressed(BTN_Tavern);
    }

    #endregion
}
