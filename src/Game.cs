/*
 * Central game controller. It holds the Earth and Tavern worlds, the UI, the tutorial coordinator,
 * technology, stats, rank and resources, and drives each frame through Update. Update turns the
 * wall-clock time since UpdateTime into simulation steps for both worlds and for technology.
 * Startup runs Initialise, then NotifyGameStart; on a load, NotifyGameStart replays the elapsed
 * time as idle time before NotifySceneLoaded activates Earth. Payouts, costs and affordability go
 * through Deliver, Consume and CanAfford, which map a Currency onto the Resources array. Serialize
 * writes or reads the whole save in one fixed field order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

using UnityEngine.Purchasing;

public class Game : Singleton<Game>
{
    /// <summary>
    /// Save format version reported by GetGameMeta. Serialize itself takes the version from the
    /// serializer, and the channel id only exists in the stream from version 2 on.
    /// </summary>
    public const int SerialVersion = 4;
    /// <summary>
    /// Rank progress added per merge through IncreaseLevel: 160 merges add one full level.
    /// </summary>
    public const float LevelXP_TowerMerged = 0.00625f;
    /// <summary>
    /// Rank progress added per opened crate: 600 crates add one full level.
    /// </summary>
    public const float LevelXP_CrateOpened = 1f / 600f;

    /// <summary>
    /// Scene references for the overlays, the sequences, the merge animation template, and the
    /// icons and colours used for special currencies and income notices.
    /// </summary>
    [Serializable]
    public struct ActionData
    {
        public TechItem Tech_IdleCollect;

        public OLevelUp Overlay_LevelUp;
        public OUnlockTurret Overlay_UnlockTower;
        public OPrestige Overlay_Prestige;

        public Sequence_Welcome Sequence_Welcome;
        public Sequence_TowerSpawn Sequence_TowerSpawn;

        public Anim_Merge Anim_Merge;

        public Sprite IMG_IAP;
        public Sprite IMG_Ads;
        public Sprite IMG_Review;
        public Sprite IMG_DailyGems;
        public Sprite IMG_LuckyScraps;
        public Sprite IMG_Sale;


        public Color COL_IAP;
        public Color COL_Free;
    }

    /// <summary>
    /// Shared dialog instances. ShowMessage, ShowConfirm and the other helpers reinitialise one of
    /// these before each Show.
    /// </summary>
    [Serializable]
    public struct DialogBoxPrefabs
    {
        public DLG_MessageBox DLG_GenericMessage;
        public DLG_MessageBox DLG_GenericMessageImg;
        public DLG_ActionBox DLG_InsufficientResource;
        public DLG_Confirm DLG_GenericConfirmImg;
        public DLG_Confirm DLG_GenericConfirm;
        public DLG_IdleIncome DLG_IdleIncome;
        public DLG_IdleIncome DLG_IdleIncomeNoUp;
        public DLG_Prestige DLG_Prestige;
        public DLG_TowerHold DLG_TowerDetails;
        public DLG_TechItem DLG_TechItem;
        public DLG_Confirm DLG_ReviewBribe;
        public DialogBox DLG_GameEnd;
        public DLG_Message DLG_Message;
    }

    public WEarth Earth;
    public WTavern Tavern;

    /// <summary>
    /// Currently active world. As long as changes go through SetWorld, it is the only one of Earth
    /// and Tavern whose game object is active.
    /// </summary>
    [NonSerialized]
    public World World;
    public UIGame GameUI;
    public Coordinator Coordinator;
    public TechnologyGame Technology;
    public AchievementManager Achievements;

    /// <summary>
    /// Indexed by currency value minus one (see GetResource). GetGameMeta and Serialize treat
    /// indices 0, 1 and 2 as standard, premium and prestige.
    /// </summary>
    public ResourceItem[] Resources;
    public DialogBoxPrefabs DialogBoxes;
    public ActionData Action;

    public UIWorld WorldUI { get { return GameUI.WorldUI; } }
    public UITavern TavernUI { get { return GameUI.TavernUI; } }

    public GameStats Stats = new GameStats();

    /// <summary>
    /// UTC wall-clock time up to which the simulation has been advanced. DateTime.MinValue means no
    /// game has been started or loaded yet (see IsLoaded).
    /// </summary>
    public DateTime UpdateTime = DateTime.MinValue;
    public TimeSpan TimeSinceUpdate { get { return DateTime.UtcNow - UpdateTime; } }

    public RankLevel Rank;
    public Quest Quest;

    /// <summary>
    /// Simulation clock in seconds, moved by SimUpdate to the end of each simulated slice. time is
    /// the same value narrowed to float.
    /// </summary>
    public double dtime { get { return worldTime; } }
    public float time { get { return (float) worldTime; } }

    double worldTime;
    /// <summary>
    /// True when the device clock reads earlier than the last recorded update, for example after
    /// the clock was set back.
    /// </summary>
    public bool IsTimeCheated { get { return DateTime.UtcNow < UpdateTime; } }

    /// <summary>
    /// Raised during Initialise and Serialize. NotifyTowerBuilt skips analytics while it is set.
    /// </summary>
    public bool IsLoading { get; protected set; }

    /// <summary>
    /// Navigation is locked either explicitly through LockWorldNavigation or while the prestige
    /// overlay is active and blocking.
    /// </summary>
    public bool IsNavLocked { get { return navLocked || Action.Overlay_Prestige.IsActive && Action.Overlay_Prestige.IsBlocking; } }
    bool navLocked;

    /// <summary>
    /// Brings up stats and both worlds with IsLoading raised, then deactivates both worlds. A world
    /// only becomes visible later, when NotifySceneLoaded calls SetWorld.
    /// </summary>
    public void Initialise()
    {
        IsLoading = true;

        Stats.Initialise(this);
        Stats.Awake();

        Earth.Initialise();
        Tavern.Initialise();

        Earth.gameObject.SetActive(false);
        Tavern.gameObject.SetActive(false);

        IsLoading = false;
    }

    /// <summary>
    /// Fresh-game defaults. Stamping UpdateTime makes IsLoaded true, which is what lets Update
    /// start advancing time. The rank starts at 0.85 of a level.
    /// </summary>
    public void NotifyGameFreshStart()
    {
        Technology.Require();
        UpdateTime = DateTime.UtcNow;
        Rank.LevelF = 0.85f;
    }

    /// <summary>
    /// On a new game the defaults are applied first. On a load, the time since the saved UpdateTime
    /// is replayed as idle time, which may show the idle-income dialog, before the scene is wired
    /// up. Starting the tutorial and calling NotifySceneLoaded are both skipped while Scene reports
    /// it is not loaded.
    /// </summary>
    public void NotifyGameStart(bool isLoad)
    {
        if (!isLoad)
        {
            NotifyGameFreshStart();
        }

        if (Scene.Instance.IsLoaded)
        {
            Coordinator.StartTutorial(isLoad);
        }

        if (isLoad)
        {
            // Passing true sends the elapsed time through the idle-income path instead of the
            // per-frame path.
            UpdateTimePassed(true);
        }

        if (Scene.Instance.IsLoaded)
            NotifySceneLoaded();
    }

    /// <summary>
    /// Activates Earth on its first stage and restarts the tutorial once a game exists. UpdateTime
    /// must already have been set by the load or the fresh start for that branch to run.
    /// </summary>
    public void NotifySceneLoaded()
    {
        SetWorld(Earth);
        Earth.SetActiveStageId(0);

        if (IsLoaded())
        {
            Coordinator.StartTutorial(true);
        }

        Action.Sequence_Welcome.NavigateToSelf();
    }

    public void BeginLoading(bool isLoading)
    {
        IsLoading = isLoading;
    }

    /// <summary>
    /// A game counts as loaded once UpdateTime has left its DateTime.MinValue default, which
    /// happens on a fresh start or when Serialize reads a saved time.
    /// </summary>
    public bool IsLoaded()
    {
        return UpdateTime != DateTime.MinValue;
    }

    public void ShowInformation(string title, string msg)
    {
    }

    /// <summary>
    /// Uses the caller's dialog if one is given. Otherwise it picks the image or the plain generic
    /// box, depending on whether a sprite is passed. Returns the box that was shown.
    /// </summary>
    public DialogBox ShowMessage(string title, string msg, Sprite sprite = null, DLG_MessageBox dlgBox = null, string okTxt = "OK")
    {
        if (!dlgBox)
        {
            dlgBox = sprite ? DialogBoxes.DLG_GenericMessageImg : DialogBoxes.DLG_GenericMessage;
        }

        dlgBox.Initialise(title, msg, sprite, okTxt);
        dlgBox.Show();
        return dlgBox;
    }

    /// <summary>
    /// Titles the dialog with the resource name plus a question mark, falling back to a generic
    /// word when the currency has no ResourceItem. The dialog's button leads to the market offers
    /// tab.
    /// </summary>
    public void ShowMessage_InsufficientCost(ResourceSet cost, string msg)
    {
        var resourceItem = GetResource(cost.ResourceId);

        DialogBoxes.DLG_InsufficientResource.Initialise((resourceItem ? resourceItem.Name : "Stuff") + "?", msg,
            "Market", WorldUI.TAB_Offers, GetResourceIcon(cost));
        DialogBoxes.DLG_InsufficientResource.Show();
    }

    /// <summary>
    /// Earth's base income scaled by the technology income factor. The _Base variant leaves that
    /// factor out and is the one the lucky draw uses.
    /// </summary>
    public float EstimateIncomePerSecond()
    {
        return EstimateIncomePerSecond_Base() * Technology.State.StandardIncomeFactor;
    }

    public float EstimateIncomePerSecond_Base()
    {
        return Earth.EstimateIncomePerSecond_Base();
    }

    /// <summary>
    /// Finds the stage that holds the tower type, asks that stage for the type's income, and scales
    /// it by the same technology factor.
    /// </summary>
    public float EstimateIncomePerSecond(TowerType type)
    {
        int stageId;
        GetTowerId(type, out stageId);
        return Earth.Stages[stageId].EstimateIncomePerSecond(type) * Technology.State.StandardIncomeFactor;
    }

    /// <summary>
    /// Chooses the dialog by the same rule as ShowMessage. onResult is handed to the dialog, which
    /// reports the player's choice as a bool.
    /// </summary>
    public void ShowConfirm(string title, string msg, Action<bool> onResult, Sprite sprite = null, DLG_Confirm dlgBox = null)
    {
        if (!dlgBox)
        {
            dlgBox = sprite ? DialogBoxes.DLG_GenericConfirmImg : DialogBoxes.DLG_GenericConfirm;
        }

        dlgBox.Initialise(title, msg, sprite);
        dlgBox.Show(onResult);
    }

    /// <summary>
    /// Runs every frame. It advances time only once a game exists, then counts down the lucky-draw
    /// timer.
    /// </summary>
    public void Update()
    {
        // Track time
        if (IsLoaded())
            UpdateTimePassed(false);

        // Wildcards
        if (nextWildcardTimer < 0)
        {
            // The initial -1 marks the first run, which only arms the timer. Every later expiry
            // queues a reward, unless four or more notices are already waiting.
            if (nextWildcardTimer != -1 && GameUI.MessagesUI.Instances.Count < 4)
            {
                var inc_base = EstimateIncomePerSecond_Base();
                // The reward equals two minutes of base income; for example, 50 per second gives
                // 6000 scraps.
                var scraps = inc_base * 60 * 2;
                string title = "Lucky Draw";
                string msg = "The " + agents.SelectRandom() + " " + awards.SelectRandom()
                             + "!" + "\n" + "Collect " + UIGame.StringifyValue(scraps) + " scraps.";
                ShowIncomeMessage(title, msg, Action.IMG_LuckyScraps, new ResourceSet(Currency.Standard, scraps));
            }

            // The integer overload of Random.Range excludes its upper bound, so the next draw
            // comes 300 to 7199 seconds later.
            nextWildcardTimer = UnityEngine.Random.Range(300, 7200);
        }
        else
        {
            // Counts down in scaled frame time, so setting timeScale to zero also halts the draw.
            nextWildcardTimer = nextWildcardTimer - Time.deltaTime;
        }
    }

    /// <summary>
    /// Word pools combined at random into the lucky-draw message.
    /// </summary>
    private static string[] agents = new[] { "Jester", "Knight", "Mage", "Princess", "Queen", "King" };
    private static string[] awards = new[] { "won first in a beauty contest", "returned from a quest", "conquered foreign lands", "discovered priceless artefacts", "scavenged the battlefield" };
    private float nextWildcardTimer = -1;

    /// <summary>
    /// Deactivates the previous world before activating the new one. Passing null leaves no world
    /// active.
    /// </summary>
    public void SetWorld(World world)
    {
        if (World != null)
            World.gameObject.SetActive(false);

        World = world;

        if (World != null)
            World.gameObject.SetActive(true);
    }

    /// <summary>
    /// The camera update runs in LateUpdate, so it sees positions after every Update call of the
    /// frame.
    /// </summary>
    public void LateUpdate()
    {
        Scene.Instance.CameraManager.UpdateCamera();
    }

    /// <summary>
    /// Clones the merge animation template under the same parent and links the clone back to the
    /// template. Only then is the clone initialised with the result and the two source towers.
    /// </summary>
    public Anim_Merge BeginMergeAnimation(ETower newTower, ETower oTower0, ETower oTower1) 
    {
        var inst = UnityExt.Instantiate(Action.Anim_Merge, Action.Anim_Merge.transform.parent, true, true);
        inst.ParentMerge = Action.Anim_Merge;
        inst.Initialise(newTower, oTower0, oTower1);
        return inst;
    }

    /// <summary>
    /// Does nothing when no unlock overlay is assigned. A delay of zero shows the overlay without
    /// delay.
    /// </summary>
    public void BeginShowoffAnimation(ETower tower, float delay = 0)
    {
        if (Action.Overlay_UnlockTower != null)
        {
            Action.Overlay_UnlockTower.Initialise(tower);
            Action.Overlay_UnlockTower.NavigateToSelf();

            if (delay != 0)
            {
                Action.Overlay_UnlockTower.Delay(delay);
            }
        }
    }

    /// <summary>
    /// Core time step. It measures the real time since UpdateTime, grants daily gems and sale
    /// notices, optionally splits the gap into idle and normal time, simulates it, and finally
    /// delivers all deferred income. idle is true for time spent away, as on a load, and false for
    /// ordinary frames. forceIdle shows the idle dialog even for short gaps.
    /// </summary>
    public void UpdateTimePassed(bool idle, bool forceIdle = false)
    {
        // GET PASSED TIME
        DateTime now = DateTime.UtcNow;
        double passed = (now - UpdateTime).TotalSeconds;

        // A clock that ran backwards gives a negative gap, so one frame's delta is used instead
        // and the game keeps moving.
        if (passed < 0)
        {
            passed = Time.deltaTime;
        }
        // Elapsed time is capped at 31 days, so a longer absence earns no more than that.
        passed = Math.Min(passed, TimeSpan.FromDays(31).TotalSeconds);

        if (!idle)
        {
            // Frame time follows timeScale. A scaled gap within 0.15 s of Unity's delta is snapped
            // to that delta; a larger gap, such as a return from a pause, stays as measured.
            passed *= Time.timeScale;
            if (Math.Abs(passed - Time.deltaTime) < 0.15f)
            {
                passed = Time.deltaTime;
            }
        }

        // Window running from the current simulation time forward by the measured gap. Income it
        // produces is tagged as delivered.
        SimTime dtUpdate = new SimTime(World, SimTime.IncomeTypes.Delivered) {OldTime = dtime, NewTime = dtime + passed};

        #region Daily Gem Gift

        // Runs only when the real clock moved forward. UpdateTime is overwritten inside this
        // branch, so the daily and bonus checks compare the previous update time with now.
        if (now.Ticks > UpdateTime.Ticks)
        {
            // Counts local calendar-day boundaries crossed, not 24-hour periods: from 23:50 to
            // 00:10 the next day gives 1.
            var daysPassed = (int) (now.ToLocalTime().Ticks / TimeSpan.TicksPerDay
                         - UpdateTime.ToLocalTime().Ticks / TimeSpan.TicksPerDay);

            if(daysPassed > 0)
            {
                // Capped at one day's allowance however many days passed. For example,
                // PremiumPerDay 2 over three days still gives 2 gems.
                var gems = Mathf.Min(1, daysPassed) * Technology.State.PremiumPerDay;
                if (gems > 0)
                {
                    ShowIncomeMessage("Special Delivery",
                        "You earned " + (gems == 1 ? "a daily gem" : gems + " daily gems!"),
                        Action.IMG_DailyGems, new ResourceSet(Currency.Premium, gems));
                }
            }

            // Evaluated before UpdateTime is overwritten, so the change from unavailable to
            // available is detected only on the update where it happens.
            var wasBonus = this.Technology.GetIsBonusAvailable(UpdateTime);
            var isBonus = this.Technology.GetIsBonusAvailable(now);

            UpdateTime = now;

            if (isBonus && !wasBonus)
            {
                GameUI.MessagesUI.ShowMessage(new MessageItem()
                {
                    IsValid = (instance) =>
                    {
                        // The queued notice withdraws itself while the offers tab is open, or once
                        // the bonus is no longer available at the latest update time.
                        if (GameUI.WorldUI.TAB_Offers.IsActive)
                        {
                            return false;
                        }

                        if (!Technology.GetIsBonusAvailable(UpdateTime))
                        {
                            return false;
                        }

                        return true;
                    },
                    OnOpen = (instance) =>
                    {
                        // The dialog's visit button removes the notice and opens the offers tab.
                        var db = Instance.DialogBoxes.DLG_Message;
                        db.InitialiseAndShow("Bonus available!",
                            "A sale just started in the market!",
                            Action.IMG_Sale, () =>
                            {
                                GameUI.MessagesUI.RemoveMessage(instance, 0.5f);
                                GameUI.WorldUI.TAB_Offers.NavigateToSelf();
                            }, "VISIT");
                        db.Show();
                    },
                    Icon = Action.IMG_Sale
                });
            }
        }
        else if (UpdateTime > now + TimeSpan.FromDays(1))
        {
            // Cheat - set time forward
            UpdateTime = now + TimeSpan.FromDays(1);
        }

        #endregion

        #region Deliver Idle Income

        // Idle path. The first IdleCollectDuration × 60 seconds of the gap earn deferred income,
        // which is scaled by IdleIncomeFactor and offered through a dialog. The rest of the gap is
        // simulated with no income type.
        if (idle)
        {
            // The dialog is shown for gaps longer than 60 simulated seconds, or always when
            // forced.
            bool showDlg = (forceIdle || dtUpdate.DT > 60);
            float totalIdle = Technology.State.IdleCollectDuration * 60;

            var idleDuration = totalIdle;
            // The window is split into the idle part, with deferred income, and the remainder,
            // with no income type.
            var idleTime = dtUpdate.Slice(idleDuration, SimTime.IncomeTypes.Deferred);

            var normalTime = dtUpdate.Slice(float.MaxValue, SimTime.IncomeTypes.None);
            var idleTimeStart = idleTime;

            int itr;
            // Runs at most 20 passes, each simulating one Slice(6) piece, idle time first, so the
            // start of the gap is simulated in small steps. Whatever is left after 20 passes is
            // simulated below in one step per window.
            for (itr = 0; itr < 20; itr++)
            {
                var isIdle = idleTime.DT > 0;
                var dt = isIdle
                    ? idleTime.Slice(6)
                    : normalTime.Slice(6);

                // Stops early once both windows are used up.
                if (dt.DT <= 0) break;

                SimUpdate(ref dt);

                // Income earned in an idle piece is pulled back into the idle window, so it
                // accumulates there.
                if(isIdle)
                    idleTime.PullResources(dt);
            }

            if (idleTime.DT > 0)
            {
                SimUpdate(ref idleTime);
            }

            if (normalTime.DT > 0)
            {
                SimUpdate(ref normalTime);
            }

            // All idle income is gathered into dtUpdate. The idle factor is applied there, and
            // both the dialog and the final delivery read from it.
            dtUpdate.PullResources(idleTime);

            // Apply idle factor
            dtUpdate.DeferredIncomeStd *= Technology.State.IdleIncomeFactor;

            // Show DLG
            if (showDlg)
            {
                // With no idle window, the no-upgrade dialog is shown only once the tutorial is
                // finished. Otherwise the normal dialog is shown, unless the scaled income is
                // below 1.
                var dlg =
                    totalIdle <= 0
                        ? (Coordinator.HasPassed(Coordinator.TutorialFinishId) ? DialogBoxes.DLG_IdleIncomeNoUp : null)
                        : ((dtUpdate.DeferredIncomeStd.Amount < 1) ? null : DialogBoxes.DLG_IdleIncome);

                if (dlg != null)
                {
                    // The second argument compares idleTimeStart's length against the idle window,
                    // with a one-millisecond tolerance.
                    dlg.Initialise(showDlg, idleTimeStart.DT >= idleDuration - 0.001, dtUpdate);
                    dlg.NavigateToSelf();
                }
            }
        }

        #endregion

        #region Deliver BURST

        // For per-frame calls this simulates the whole gap in one step. After the idle path it
        // runs only if time is still left in dtUpdate.
        if (dtUpdate.DT > 0)
        {
            SimUpdate(ref dtUpdate);
        }

        // Force delivery of inline incomes
        Deliver(dtUpdate.DeferredIncomeStd);
        // Premium and prestige deferred income are delivered the same way as the standard amount,
        // through the implicit ResourceSet conversion with default delivery settings.
        Deliver(dtUpdate.DeferredIncomePrem);
        Deliver(dtUpdate.DeferredIncomePrest);

        #endregion

        // UPDATE PLAY STATS
        Stats.NotifyTimePassed(TimeSpan.FromSeconds(passed), idle);
    }

    /// <summary>
    /// Queues a notice that shows the shared message dialog when it is opened. Claiming removes the
    /// notice and delivers the income with a 1 s delay over 0.5 s, zooming out from the dialog's
    /// rect.
    /// </summary>
    private void ShowIncomeMessage(string title, string message, Sprite sprite, ResourceSet income)
    {
        GameUI.MessagesUI.ShowMessage(new MessageItem()
        {
            OnOpen = (instance) =>
            {
                var db = Instance.DialogBoxes.DLG_Message;
                db.InitialiseAndShow(title,
                    message,
                    sprite, () =>
                    {
                        GameUI.MessagesUI.RemoveMessage(instance, 0.5f);
                        var rt = (RectTransform) db.transform;
                        Deliver(new ResourceDelivery(income, 1, 0.5f)
                            .SetSource(rt).SetSourceRadius(1));
                    }, "CLAIM");
                db.Show();
            },
            Icon = sprite
        });
    }

    /// <summary>
    /// worldTime is set to the slice's end before the worlds update, so dtime read during this step
    /// already gives the end time. Earth and Tavern receive the slice by reference; technology gets
    /// whatever they leave in it.
    /// </summary>
    void SimUpdate(ref SimTime dt)
    {
        worldTime = dt.NewTime;

        Earth.SimUpdate(ref dt);
        Tavern.SimUpdate(ref dt);
        Technology.SimUpdate(dt);
    }

    /// <summary>
    /// Describes one payout and how its zoom animation starts. It is built by chaining the Set and
    /// Make methods, and each of them returns the modified struct by value.
    /// </summary>
    public struct ResourceDelivery
    {
        public ResourceSet Income;

        /// <summary>
        /// Time to delay income for.
        /// </summary>
        public float Delay;

        /// <summary>
        /// Length of income.
        /// </summary>
        public float Duration;

        /// <summary>
        /// Delay before the zoom animation starts, passed on to ZoomInitData.
        /// </summary>
        public float ZoomDelay;
        /// <summary>
        /// Transform the zoom starts from. When it is set, SourcePosition is an offset in its local
        /// space.
        /// </summary>
        public Transform Source;
        public Vector3 SourcePosition;
        public float SourceRadius;
        public Vector3 BounceSpread;
        public Vector3 BounceOffset;
        public AudioSourceRandomizer CollectSound;

        /// <summary>
        /// Defaults to a delay of -1 and a duration of 0, with the zoom, bounce and sound fields
        /// empty.
        /// </summary>
        public ResourceDelivery(ResourceSet income, float delay = -1, float duration = 0f)
        {
            Income = income;
            Delay = delay;
            ZoomDelay = 0;
            Duration = duration;

            Source = null;
            SourcePosition = Vector3.zero;
            SourceRadius = 0;

            BounceSpread = Vector3.zero;
            BounceOffset = Vector3.zero;
            CollectSound = null;
        }

        public ResourceDelivery SetSource(Transform source)
        {
            return SetSource(source, Vector3.zero);
        }

        public ResourceDelivery SetSource(Vector3 pos)
        {
            return SetSource(null, pos);
        }

        /// <summary>
        /// These variants take a world position and store it relative to a transform: the UI
        /// camera, the main camera, or the game object.
        /// </summary>
        public ResourceDelivery SetSourceUICam(Vector3 pos)
        {
            return SetSourceAbs(Scene.Instance.CameraManager.UICamera.transform, pos);
        }

        public ResourceDelivery SetSourceMainCam(Vector3 pos)
        {
            return SetSourceAbs(Scene.Instance.CameraManager.MainCamera.transform, pos);
        }

        public ResourceDelivery SetSourceWorld(Vector3 pos)
        {
            return SetSourceAbs(Game.Instance.transform, pos);
        }

        ResourceDelivery SetSourceAbs(Transform source, Vector3 pos)
        {
            return SetSource(source, source.InverseTransformPoint(pos));
        }

        /// <summary>
        /// Returns this copy, so a chain only carries the change forward if the returned value is
        /// used.
        /// </summary>
        public ResourceDelivery SetSource(Transform source, Vector3 offset)
        {
            Source = source;
            SourcePosition = offset;
            return this;
        }

        public ResourceDelivery SetSourceRadius(float radius)
        {
            SourceRadius = radius;
            return this;
        }

        /// <summary>
        /// A negative duration derives one from the amount as 0.3 + ln(amount)/20; for example, 100
        /// gives about 0.53 s. Amounts of 1 or less get 0.
        /// </summary>
        public ResourceDelivery MakeAnimated(float delay = 1, float duration = -1)
        {
            Delay = delay;
            Duration = duration >= 0 ? duration : (Income.Amount > 1
                ? 0.3f + Mathf.Log(Income.Amount) / 20f
                : 0f);
            return this;
        }

        public ResourceDelivery MakeBounce(Vector3 spread, Vector3 offset)
        {
            BounceSpread = spread;
            BounceOffset = offset;
            return this;
        }

        public ResourceDelivery SetSound(AudioSourceRandomizer sound)
        {
            CollectSound = sound;
            return this;
        }

        /// <summary>
        /// Lets a ResourceSet be passed wherever a delivery is expected, using the constructor
        /// defaults.
        /// </summary>
        public static implicit operator ResourceDelivery(ResourceSet set)
        {
            return new ResourceDelivery(set);
        }
    }

    /// <summary>
    /// Plays the castle animation for the first four castle levels. The castle stage is brought
    /// into view on those levels, and also whenever this level makes prestige newly possible.
    /// </summary>
    public void LevelCastle()
    {
        // Read before leveling, so that crossing the prestige threshold can be detected.
        var couldPrestige = CanPrestige();

        Stats.LevelCastle();

        // First time
        if (Stats.CastleLevel <= 4)
        {
            // Stage 3 is the castle stage, as in ForceSpawnTower and ComputeLevelStats.
            var castle = (SCastle) Earth.Stages[3];
            castle.QueueAnimation();
        }

        if (Stats.CastleLevel <= 4   // First time
            || CanPrestige() && !couldPrestige) // Allow player to prestige now
        {
            // Enable Castle UI
            Earth.SetActiveStageId(3, true);
        }
    }

    /// <summary>
    /// Six tower levels per stage: MaxTowerLevel 13 gives stage 2. Any castle level gives the
    /// castle stage 3.
    /// </summary>
    public int GetMaxStage()
    {
        if (Stats.CastleLevel > 0) return 3;
        return Stats.MaxTowerLevel / 6;
    }

    /// <summary>
    /// Castle levels needed to prestige: 4 before the first prestige, one more per prestige, capped
    /// at 10 from the sixth prestige on.
    /// </summary>
    public int GetRequiredCastleLevel()
    {
        return Mathf.Min(10, 4 + Stats.PrestigeCount);
    }

    public bool CanPrestige()
    {
        return Stats.CastleLevel >= GetRequiredCastleLevel();
    }

    /// <summary>
    /// Gems = ((log10(scraps) − 5)² + 5) × factor, with the log term floored at 0. Up to 100000
    /// scraps gives 5 × factor; 10^8 gives 14 × factor.
    /// </summary>
    public float GetPrestigeGemConversion(float scraps)
    {
        return (Mathf.Pow(Mathf.Max(Mathf.Log10(scraps) - 5, 0), 2) + 5) * Technology.State.PrestigeDiamondFactor;
    }

    /// <summary>
    /// Castle leveling has no gate here.
    /// </summary>
    public bool CanLevelCastle()
    {
        return true;
    }

    /// <summary>
    /// Sends analytics first so it records the pre-prestige castle level. It then converts scraps
    /// into gems, resets scraps to the technology's starting amount, resets both worlds, and
    /// notifies stats, rank, technology and the coordinator.
    /// </summary>
    public void Prestige()
    {
        AnalyticEvent("prestige", new Dictionary<string, object>()
        {
            {"clevel", Stats.CastleLevel}
        });

        // Resources[0] is passed through an implicit conversion to float. The conversion has to
        // happen before the amount is reset on the next line.
        Deliver(new ResourceSet(Currency.Premium, GetPrestigeGemConversion(Resources[0])));
        Resources[0].Amount = Technology.State.StartingScrap;

        Earth.Prestige();
        Tavern.Prestige();

        Stats.NotifyPrestige();
        Rank.NotifyPrestige();
        Technology.MarkUpgradesDirty();
        Coordinator.NotifyPrestige();
    }

    public void LockWorldNavigation(bool locked)
    {
        navLocked = locked;
    }

    /// <summary>
    /// Currency value n maps to Resources[n − 1]. Values below 1 or past the end of the array give
    /// null.
    /// </summary>
    public ResourceItem GetResource(Currency currency)
    {
        var id = (int)currency - 1;
        return id < 0 || id >= Resources.Length ? null : Resources[id];
    }

    /// <summary>
    /// IAP and review have fixed icons. Other currencies use their normal icon when affordable and
    /// their unavailable icon otherwise; an unknown currency gives null.
    /// </summary>
    public Sprite GetResourceIcon(ResourceSet resr)
    {
        if (resr.ResourceId == Currency.IAP)
            return Action.IMG_IAP;
        if (resr.ResourceId == Currency.Review)
            return Action.IMG_Review;

        ResourceItem resrItem = GetResource(resr.ResourceId);
        if (resrItem != null)
            return CanAfford(resr) ? resrItem.Icon : resrItem.IconNA;
        return null;
    }

    /// <summary>
    /// Unlike the ResourceSet overload, this one ignores affordability and has no review case.
    /// </summary>
    public Sprite GetResourceIcon(Currency currency)
    {
        if (currency == Currency.IAP)
            return Action.IMG_IAP;

        var ri = GetResource(currency);
        return ri != null ? ri.Icon : null;
    }

    /// <summary>
    /// Same structure as the ResourceSet GetResourceIcon, falling back to defCol for currencies
    /// that have no item.
    /// </summary>
    public Color GetResourceColour(ResourceSet resr, Color defCol)
    {
        if (resr.ResourceId == Currency.IAP)
            return Action.COL_IAP;
        if (resr.ResourceId == Currency.Free)
            return Action.COL_Free;

        ResourceItem resrItem = GetResource(resr.ResourceId);
        if (resrItem != null)
            return CanAfford(resr) ? resrItem.Colour : resrItem.ColourNA;
        return defCol;
    }

    /// <summary>
    /// Snapshot of save metadata from the current state, matching the values Serialize stores into
    /// meta.
    /// </summary>
    public GameMeta GetGameMeta()
    {
        return new GameMeta()
        {
            DeviceName = UnityEngine.SystemInfo.deviceModel,
            SerialVersion = SerialVersion,
            ChannelId = Persistence.ChannelId,
            Resource_Standard = Resources[0].Amount,
            Resource_Premium = Resources[1].Amount,
            Resource_Prestige = Resources[2].Amount,
            UpdateTime = UpdateTime,
            PlayTime = Stats.ActiveGameTime,
        };
    }

    /// <summary>
    /// Entry point for payouts. A zero amount returns before anything happens, and an unknown
    /// currency logs an error. With deliver false nothing is added; only a display modifier is
    /// created, so the zoom can still show the amount.
    /// </summary>
    public void Deliver(ResourceDelivery delivery, bool deliver = true)
    {
        ResourceSet income = delivery.Income;
        if (income.Amount == 0) return;

        var resrItem = GetResource(income.ResourceId);
        if (resrItem == null)
        {
            Debug.LogError("Resource " + income.ResourceId + " not found");
            return;
        }

        ResourceItem.Modifier modifier = null;
        if (deliver)
        {
            modifier = resrItem.Deliver(income.Amount, delivery.Duration, delivery.Delay);
            Stats.NotifyDeliverResource(income);
        }
        else
        {
            modifier = resrItem.CreateDisplayModifier(income.Amount, delivery.Duration, delivery.Delay);
        }

        // The zoom runs only when there is a modifier and the resource has a zoomer. Its start
        // point is, in order: a source transform, with the camera matching its layer; a non-zero
        // SourcePosition in main-camera space; or the UI camera's origin.
        if (modifier != null && resrItem.Zoomer != null)
        {
            var camMgr = Scene.Instance.CameraManager;
            ResourceZoomer.ZoomInitData init;

            if (delivery.Source != null)
            {
                // A source on the UI camera's layer is projected with the UI camera, anything else
                // with the main camera.
                var srcCam = delivery.Source.gameObject.layer == camMgr.UICamera.gameObject.layer
                    ? camMgr.UICamera
                    : camMgr.MainCamera;
                init = new ResourceZoomer.ZoomInitData(srcCam, delivery.Source, delivery.SourcePosition,
                    delivery.ZoomDelay,
                    delivery.SourceRadius);
            }
            else if (delivery.SourcePosition != Vector3.zero)
            {
                init = new ResourceZoomer.ZoomInitData(camMgr.MainCamera, delivery.SourcePosition, delivery.ZoomDelay);
            }
            else
            {
                init = new ResourceZoomer.ZoomInitData(camMgr.UICamera, Vector3.zero, delivery.ZoomDelay);
            }

            init.SetBounce(delivery.BounceSpread, delivery.BounceOffset);

            if (delivery.CollectSound != null)
            {
                init.SetCollectSound(delivery.CollectSound);
            }

            resrItem.Zoomer.AddInstance(init.SetModifier(modifier));
        }
    }

    /// <summary>
    /// Free is always affordable and currency 0 never is. A currency with no ResourceItem counts as
    /// affordable.
    /// </summary>
    public bool CanAfford(ResourceSet cost)
    {
        if (cost.ResourceId == Currency.Free)
            return true;

        if (cost.ResourceId == 0)
            return false;

        var resrItem = GetResource(cost.ResourceId);
        if (resrItem == null)
            return true;

        return resrItem.CanAfford(cost.Amount);
    }

    /// <summary>
    /// Free succeeds without cost. A currency with no item succeeds by opening its payment link, or
    /// fails if it has none. Otherwise the whole amount must be taken at once, after which the
    /// purchase sound plays and stats record the spend.
    /// </summary>
    public bool Consume(ResourceSet cost)
    {
        if (cost.ResourceId == Currency.Free)
            return true;

        var resrItem = GetResource(cost.ResourceId);
        if (resrItem == null)
        {
            var url = GetPaymentURL(cost.ResourceId);
            if (url == null)
                return false;

            InvokeURL(url);
            return true;
        }

        if (resrItem.TakeWhole(cost.Amount))
        {
            resrItem.Sound_MakePurchase.PlayOrNull();
            Stats.NotifyConsumeResource(cost);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Level estimate from the towers on Earth: each tower adds power^(id+1), and the sum is turned
    /// back into a level with a base-power log. At power 2.5, towers with ids 0 and 2 give 2.5 +
    /// 15.625 = 18.125; log base 2.5 of that is about 3.16, with a max level of 3.
    /// </summary>
    public LevelStats ComputeLevelStats(float power = 2.5f)
    {
        // Compute level
        var levelSum = 0f;
        var maxLevel = 0;
        var earth = Earth;
        for (var iStage = 0; iStage < earth.Stages.Length; iStage++)
        {
            var stage = earth.Stages[iStage];
            for (var iTower = 0; iTower < stage.Towers.Count; iTower++)
            {
                var tower = stage.Towers[iTower];

                maxLevel = Mathf.Max(maxLevel, tower.Type.TowerId + 1);
                levelSum += Mathf.Pow(power, tower.Type.TowerId + 1);
            }
        }

        var castle = earth.Stages[3] as SCastle;

        levelSum = Mathf.Log(levelSum) / Mathf.Log(power);
        // With no towers, the log of 0 is negative infinity, which is clamped here to 0.
        levelSum = Mathf.Max(levelSum, 0);
        // Once the castle has levels, the level becomes 18 plus the castle level, with tower
        // progress added as a fraction. Castle level 2 and a tower level of 3.16 give about 20.17.
        if (castle.Level > 0)
        {
            maxLevel = 18 + castle.Level;
            levelSum = (18 + castle.Level) + levelSum / 19f;
        }

        return new LevelStats()
        {
            MaxLevel = maxLevel,
            LevelF = levelSum
        };
    }

    public struct LevelStats
    {
        public int MaxLevel;
        public float LevelF;
    }

    /// <summary>
    /// Adds raw progress to the rank. CommitLevel reports a level-up, which opens the level-up
    /// overlay when one is assigned.
    /// </summary>
    public void IncreaseLevel(float amount)
    {
        Rank.LevelF += amount;
        if(Rank.CommitLevel() && Action.Overlay_LevelUp != null)
        {
            Action.Overlay_LevelUp.NavigateToSelf();
        }
    }

    /// <summary>
    /// Attempts to spawn tower by force.
    /// Will result in region to unlock
    /// </summary>
    public ETower ForceSpawnTower(int tid)
    {
        // Tower id 6s + i is type i of stage s, so 14 is type 2 of stage 2. Ids 18 to 23 reach the
        // castle, which levels the castle instead and returns null.
        var stage = Earth.Stages[tid/6];
        if (stage == Earth.Stages[3])
        {
            // Can't spawn on castle
            LevelCastle();
            return null;
        }

        // Slotted stages need a free slot; other stages spawn without one.
        ESlot spawnSlot = stage.TryGetSlotRandomAvailable();
        if (stage is SSlotted && spawnSlot == null)
        {
            // No slots available
            return null;
        }

        var tType = stage.TowerTypes.Towers[tid % 6];

        // The tower is created first, then its stage is made visible, then it is bound to the slot
        // if there is one.
        var tower = stage.CreateTower(tType);

        // Ensure tower stage is visible
        Earth.SetActiveStage(stage);

        // Bind tower to slot
        if (spawnSlot != null)
            spawnSlot.Bind(tower);

        return tower;
    }

    public int GetTowerCount()
    {
        return Earth.GetTowerCount();
    }

    public TowerType GetTowerType(int towerId)
    {
        return Earth.GetTowerType(towerId);
    }

    public int GetTowerId(TowerType type)
    {
        int stageId;
        return GetTowerId(type, out stageId);
    }

    /// <summary>
    /// Logs an error when Earth does not know the type and returns -1 in that case; stageId is
    /// whatever Earth set.
    /// </summary>
    public int GetTowerId(TowerType type, out int stageId)
    {
        var id = Earth.GetTowerId(type, out stageId);
        if (id == -1)
        {
            Debug.LogError("Unable to get id for " + type);
        }
        return id;
    }

    /// <summary>
    /// Types up to four levels below the highest built are available: MaxTowerLevel 7 unlocks ids 0
    /// to 3.
    /// </summary>
    public int GetUnlockedTowerId()
    {
        return Mathf.Max(0, Stats.MaxTowerLevel - 4);
    }

    public bool IsAvailable(TowerType item)
    {
        return Earth.GetTowerTypeId(item) <= GetUnlockedTowerId();
    }

    /// <summary>
    /// Only the newest unlocked type qualifies, and it must be above id 0; from id 17 upward the
    /// offer stays on id 17.
    /// </summary>
    public bool IsAdvertAvailable(TowerType item)
    {
        var towerId = Earth.GetTowerTypeId(item);
        return towerId > 0 && towerId == Mathf.Min(GetUnlockedTowerId(), 17);
    }

    /// <summary>
    /// Analytics fire only for level increases outside loading. A save is requested for every built
    /// tower.
    /// </summary>
    public bool NotifyTowerBuilt(ETower tower, Currency currency)
    {
        var levelIncrease = Stats.NotifyTowerBuilt(tower.Type, currency);
        if (levelIncrease)
        {
            // Analytics
            if (!IsLoading)
            {
                AnalyticEvent("tunlock", new Dictionary<string, object>()
                {
                    {"name", tower.name}
                });
            }
        }

        Scene.Instance.NotifySaveAction();

        return levelIncrease;
    }

    public void NotifyHolding(bool holding = true)
    {
    }

    /// <summary>
    /// Either tower may be null; its type is then passed on as null.
    /// </summary>
    public void NotifyTowerMerge(ETower t1, ETower t2, ETower.MergeParameters result)
    {
        Stats.NotifyTowerMerged(t1 != null ? t1.Type : null, t2 != null ? t2.Type : null);
        IncreaseLevel(LevelXP_TowerMerged);
    }

    /// <summary>
    /// Charges the active quest, rolls CrateDiamondChance for one gem, and adds rank progress.
    /// </summary>
    public void NotifyCrateOpened(EBox box)
    {
        if (Quest != null)
        {
            Quest.DeliverCharge(0.02f);
        }

        Stats.NotifyCrateOpened(box);
        if (UnityEngine.Random.value < Technology.State.CrateDiamondChance)
        {
            var resr = new ResourceSet(Currency.Premium, 1);

            // Deliver dia
            var source = Scene.Instance.CameraManager.MainToUI(box.transform.position, 10f);
            // MakeAnimated(1, -1) replaces the constructor's 0.5 s delay and 0.1 s duration with a
            // delay of 1 and, for an amount of 1, a duration of 0. The crate's world position is
            // mapped into UI camera space at depth 10.
            Deliver(new ResourceDelivery(resr, 0.5f, 0.1f).MakeAnimated(1, -1).SetSourceUICam(source));
        }

        IncreaseLevel(LevelXP_CrateOpened);
    }

    /// <summary>
    /// The coordinator is notified only when Stats reports the completion as new.
    /// </summary>
    public void NotifyTavernComplete()
    {
        if (!Stats.NotifyTavernComplete()) return;

        // Update Coordinator
        Coordinator.NotifyTavernComplete();
    }

    public static string GetPaymentURL(ResourceSet set)
    {
        return GetPaymentURL(set.ResourceId);
    }

    /// <summary>
    /// Maps external link currencies to fixed addresses or store links. Every other currency gets
    /// null, which Consume treats as not payable.
    /// </summary>
    public static string GetPaymentURL(Currency currency)
    {
        switch (currency)
        {
            case Currency.Facebook:
                return "https://www.facebook.com/examplestudio/";
            case Currency.Twitter:
                return "https://twitter.com/examplestudio";
            case Currency.Review:
                return "market://details?id=" + Scene.Instance.AppId;
            case Currency.MoreGames:
                return "market://dev?id=DEVELOPER_ID";
            case Currency.AlveLin:
                return "http://studio.example/";
            case Currency.SharkJump:
                return "market://details?id=SHARKJUMP_APP_ID";
        }

        return null;
    }

    /// <summary>
    /// Builds an Android ACTION_VIEW intent for the parsed URI and starts it from the current Unity
    /// activity.
    /// </summary>
    private static bool LaunchIntent(string marketURL)
    {
        // open app market with "parsed URL".
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", new object[] { intentClass.GetStatic<string>("ACTION_VIEW") });
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", new object[] { marketURL });
        intentObject.Call<AndroidJavaObject>("setData", uriObject);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
        return false;
    }
    
    /// <summary>
    /// An M_ prefix is stripped and the rest is sent as an intent. Links starting with the store
    /// scheme go to an intent unchanged, and anything else opens through Application.OpenURL.
    /// </summary>
    public static void InvokeURL(string url)
    {
        if(url.StartsWith("M_"))
        {
            LaunchIntent(url.Substring(2));
            return;
        }
        
        if (url.StartsWith("market"))
        {
            LaunchIntent(url);
        }
        else
        {
            Application.OpenURL(url);
        }
    }

    public bool IsAvailable(TechItem item)
    {
        return IsAvailable(item.GetLevelData());
    }

    public bool IsAvailable(TechItem.LevelData data)
    {
        return RequirementsMet(data.Requirements);
    }

    /// <summary>
    /// IAP items depend only on the store's purchasable flag. All other items need both the cost
    /// and the requirements.
    /// </summary>
    public bool CanPurchase(TechItem item)
    {
        return CanPurchase(item.GetLevelData());
    }

    public bool CanPurchase(TechItem.LevelData data)
    {
        if (data.IAP.IsValid)
        {
            return data.IAP.IsPurchasable;
        }
        return CanAfford(data.Cost) && RequirementsMet(data.Requirements);
    }

    public void NotifyPurchase(TechItem techItem)
    {
    }

    /// <summary>
    /// Reads or writes a save in one fixed order, so adding or moving a field changes the format;
    /// later fields are guarded by version checks. With game null, the whole stream is still walked
    /// and only meta is filled.
    /// </summary>
    public static void Serialize(Serializer serializer, Game game, ref GameMeta meta)
    {
        if(game != null)
        {
            game.IsLoading = true;
        }
        // The time comes first and is stored with SerializeLQ. On a read it lands in UpdateTime,
        // which makes IsLoaded true whenever a real time was saved.
        var updateTime = game != null ? game.UpdateTime : DateTime.MinValue;
        serializer.SerializeLQ(ref updateTime);
        if (game != null) game.UpdateTime = updateTime;

        // DeviceName comes from the device when writing and from the stream when reading.
        // ChannelId is in the stream only from version 2.
        meta.DeviceName = serializer.IsWriting ? SystemInfo.deviceModel : null;
        meta.ChannelId = Persistence.ChannelId;        
        meta.SerialVersion = serializer.Version;
        serializer.Serialize(ref meta.DeviceName);
        if (serializer.Version >= 2)
        {
            serializer.Serialize(ref meta.ChannelId);
        }

        meta.UpdateTime = updateTime;
        // Resource amounts are stored in index order 0, 1, 2 and also copied into meta.
        meta.Resource_Standard = Serialize(serializer, game, game != null ? game.Resources[0] : null);
        meta.Resource_Premium = Serialize(serializer, game, game != null ? game.Resources[1] : null);
        meta.Resource_Prestige = Serialize(serializer, game, game != null ? game.Resources[2] : null);
        Coordinator.Serialize(serializer, game != null ? game.Coordinator : null);
        GameStats.Serialize(serializer, game != null ? game.Stats : null, ref meta);
        TechnologyGame.Serialize(serializer, game != null ? game.Technology : null);
        TechnologyTavern.Serialize(serializer, game != null ? game.Tavern.Technology : null);
        RankLevel.Serialize(serializer, game != null ? game.Rank : null);
        AchievementManager.Serialize(serializer, game != null ? game.Achievements : null);
        WEarth.Serialize(serializer, game != null ? game.Earth : null);
        WTavern.Serialize(serializer, game != null ? game.Tavern : null);

        if (game != null)
        {
            game.IsLoading = false;
        }
    }

    /// <summary>
    /// SerializeInline returns the amount written or read. Only a read with a resource present
    /// updates that resource; without a resource, 0 is written.
    /// </summary>
    private static float Serialize(Serializer serializer, Game game, ResourceItem resource)
    {
        var amt = serializer.SerializeInline(resource != null ? resource.Amount : 0);
        if ((resource != null) && serializer.IsReading)
        {
            resource.Amount = amt;
        }

        return amt;
    }

    /// <summary>
    /// Every check must pass: the parent bought at least once, the coordinator step passed, every
    /// required state present, and the prestige gate.
    /// </summary>
    public bool RequirementsMet(TechItem.RequirementData requirements)
    {
        // Does item have a pre-requisite?
        if (requirements.Parent != null && requirements.Parent.PurchaseCount == 0)
        {
            return false;
        }

        if (!Coordinator.HasPassed(requirements.CoordinatorId))
        {
            return false;
        }

        if (requirements.RequiredStates != null)
        {
            for (var iState = 0; iState < requirements.RequiredStates.Length; iState++)
            {
                if (!Coordinator.HasState(requirements.RequiredStates[iState]))
                {
                    return false;
                }
            }
        }

        // A required prestige above the current count fails. One equal to it also requires the
        // tower level; one below it ignores the tower level. For PrestiegeId 1 and TowerId 8, one
        // prestige with MaxTowerLevel 6 fails, while two prestiges pass.
        if (requirements.PrestiegeId >= Stats.PrestigeCount)
        {
            if (requirements.PrestiegeId > Stats.PrestigeCount)
            {
                return false;
            }

            if (requirements.TowerId > Stats.MaxTowerLevel)
            {
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// AddAnalyticItems adds five keys, so callers can pass at most five of their own before the
    /// error is logged. The event is sent either way.
    /// </summary>
    public static void AnalyticEvent(string name, Dictionary<string, object> dictionary)
    {
        AddAnalyticItems(dictionary);
        if (dictionary.Count > 10)
            Debug.LogError("Too many events for " + name);

        Analytics.CustomEvent(name, dictionary);
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so callers must not already use any of these five
    /// names.
    /// </summary>
    public static Dictionary<string, object> AddAnalyticItems(Dictionary<string, object> dictionary)
    {
        var game = Instance;
        var levelStats = game.ComputeLevelStats(3);

        // glvl is the prestige count times 100 plus a level clamped into [MaxLevel, MaxLevel +
        // 0.99], computed at power 3. For example, one prestige with MaxLevel 3 and LevelF 3.4
        // gives 103.4.
        dictionary.Add("glvl", game.Stats.PrestigeCount * 100 + Mathf.Clamp(levelStats.LevelF, levelStats.MaxLevel, levelStats.MaxLevel + 0.99f));
        dictionary.Add("agtime", game.Stats.ActiveGameTime);
        dictionary.Add("ptime", game.Stats.TimeSincePrestige);
        dictionary.Add("r0", game.GetResource(Currency.Standard).Amount);
        dictionary.Add("r1", game.GetResource(Currency.Premium).Amount);
        return dictionary;
    }
}
