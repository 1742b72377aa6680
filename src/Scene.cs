/*
 * Central scene singleton that owns the game's managers and drives start-up, pause and resume,
 * local notifications and frame pacing. Other code queues actions with AddLoadItem. LateUpdate
 * runs at most one queued action per frame, with null entries acting as empty frames, and skips
 * frame pacing while anything is queued or the splash is still loading. With power save on,
 * LateUpdate switches vsync between high quality, skipped frames and uncapped, based on
 * TimeQuality windows and measured frame rate. Pausing saves the game and schedules reminder
 * notifications; resuming clears them and catches up elapsed time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fusion.Mosaic;

// =============================================================================
// Scene.

public class Scene : Singleton<Scene>
{
    public static readonly Notifications.Configuration Notif_ComeBack = Notifications.Configuration.Default;
    public static readonly Notifications.Configuration Notif_IdleScraps;
    public static readonly Notifications.Configuration Notif_DailyGems;

    static Scene()
    {
        // Each configuration starts as a copy of the default. Idle scraps gets its own channel
        // with vibration, while daily gems differs only in its large icon.
        var config1 = new Notifications.Configuration(Notifications.Configuration.Default);
        config1.Channel = "Event";
        config1.EnableVibrate = true;
        config1.IconFile_Large = "idle_income";
        Notif_IdleScraps = config1;

        var config2 = new Notifications.Configuration(Notifications.Configuration.Default);
        config2.IconFile_Large = "daily_gems";
        Notif_DailyGems = config2;
    }

    public TimeQualityRange TimeQuality = new TimeQualityRange();
    public const float TQ_BoxOpen       = 4.8f;
    public const float TQ_TowerMerge    = 5f;
    public const float TQ_TabOpen       = 1f;
    public const float TQ_TabClose      = 0.3f;

    // Busy priorities.
    public const int BusyId_Wait                = 2;
    /// <summary>
    /// Larger numbers win in Busy.currentBusyId, and camera overlays outrank all of them by
    /// reporting 1000.
    /// </summary>
    public const int BusyId_Acorn               = 3;
    public const int BusyId_Achievement         = 5;
    public const int BusyId_PreConversation     = 8;
    public const int BusyId_Conversation        = 10;
    public const int BusyId_AchievementBegin    = 20;
    public const int BusyId_Zoomer              = 40;
    public const int BusyId_Castle              = 50;

    /// <summary>
    /// Entries are processed front to back, one per LateUpdate; a null entry only uses up a frame.
    /// </summary>
    private List<System.Action> LoadQueue = new List<System.Action>();


    [NonSerialized] public bool IsLoaded = false;
    public CameraManager CameraManager;
    public Settings Settings;
    public AdvertManager AdvertManager;
    public AudioManager AudioManager;
    public Persistence Persistence;
    public PurchaseManager PurchaseManager;
    

    // Scene references.
    public Game Game { get { return Singleton<Game>.Instance; } }
    public string AndroidAppId;
    public string IOSAppId;
    public string WindowsAppId;
    /// <summary>
    /// Returns the Android id on every platform.
    /// </summary>
    public string AppId { get { return AndroidAppId; } }

    public bool IsLoadQueueEmpty { get { return LoadQueue.Count == 0; } }

    // Performance tracking.
    private float slowL;
    /// <summary>
    /// slowL gathers seconds of slow frames as a positive total and seconds of fast frames as a
    /// negative one. isSlow turns on above +8 s and off below -2 s, which gives hysteresis.
    /// </summary>
    private bool isSlow;

    // Unity internal.
    public void Awake()
    {
        // Initialise runs while Game's object is inactive; reactivating it afterwards makes Unity
        // run its OnEnable callbacks.
        Game.gameObject.SetActive(false);
        Game.Initialise();
        Game.gameObject.SetActive(true);
        // This starting entry makes the first LateUpdate an empty frame, before any vsync logic
        // runs.
        LoadQueue.Add(null);
    }

    public void Start()
    {
        // Load the saved game.
        Persistence.LoadGame(Game);
        // No save was loaded, so a fresh game is started.
        if (!Game.IsLoaded())
        {
            Game.NotifyGameStart(false);
        }

        // When the game starts through the splash scene, SplashScript.UnloadSelf calls
        // NotifySceneLoaded and raises the frame rate instead.
        if (!SplashScript.Exists)
        {
            // Set the application target frame rate.
            Application.targetFrameRate = 60;
            NotifySceneLoaded();
        }
    }

    public void AddLoadItem(System.Action action)
    {
        LoadQueue.Add(action);
    }
    
    // Focus
    bool isFocused = true;
    public void OnEnable()
    {
        Shader.EnableKeyword("UNITY_PLAYING");
    }
    public void OnDisable()
    {
        Shader.DisableKeyword("UNITY_PLAYING");
    }
    public void OnApplicationFocus(bool focus)
    {
        isFocused = focus;
    }
    public void OnApplicationPause(bool paused)
    {
        wasPaused = paused;
        if (paused)
        {
            // Going to the background saves (outside developer mode) and schedules reminders;
            // NotifyResume clears them again on return.
            NotifyIdleBegin(false);
        }
        else
        {
            NotifyResume();
        }
    }
    public void OnApplicationQuit()
    {
    }
    public void NotifySceneLoaded()
    {
        IsLoaded = true;
        AudioManager.NotifySceneLoaded();
        Game.NotifySceneLoaded();
    }

    public void LateUpdate()
    {
        bool queueOverride = false;
        if (LoadQueue.Count > 0)
        {
            // If we invoke this on the first frame of Splash being active, it completes before the loading bar animation is processed.
            var action = LoadQueue[0];
            LoadQueue.RemoveAt(0);
            if (action != null)
            {
                action();
            }
            // Any frame that ran a queue entry, even an empty one, skips the frame pacing below.
            queueOverride = true;
        }

        if ((SplashScript.Exists && !SplashScript.IsLoaded) || queueOverride)
        {
            // Do nothing until SplashScript completes.
        }
        else if (!Settings.GetPowerSave())
        {
            if (QualitySettings.vSyncCount != 1)
            {
                QualitySettings.vSyncCount = 1;
            }
        }
        else
        {
            int vSyncGoal = 1;

            // Update level of detail, based on performance.
            bool wantHQ = TimeQuality.GetIsHQ();

            // High quality is always requested while TutorialId is below 30.
            if (Game.Coordinator.TutorialId < 30)
            {
                wantHQ = true;
            }

            // High quality is kept for 15 s after the last TimeQuality window ends, as long as the
            // main camera is rendering.
            if (TimeQuality.TimeSinceHQ() < 15 && CameraManager.MainCamera.isActiveAndEnabled)
            {
                wantHQ = true;
            }

            if (TimeQuality.TimeSinceHQ() > 20)
            {
                // More than 20 s after the last high-quality window, the advert and
                // stage-transition load points are signalled; their return values do not change
                // anything here.
                if (Singleton<Scene>.Instance.AdvertManager.NotifyLoadPoint(false))
                {
                }
                if (Game.Earth.StageTransition.NotifyLoadPoint())
                {
                }
            }

            // Once slow, frames must beat 33 fps instead of 25 to count as fast, and anything
            // under 28 instead of 20 counts as slow.
            int frameGoal = isSlow ? 28 : 20;
            if (1f / Time.smoothDeltaTime < frameGoal && wantHQ)
            {
                // Slow time only counts while high quality is wanted. Max first resets a negative
                // total to zero; for example, slowL of -1.5 plus a 0.05 s frame becomes 0.
                slowL = Mathf.Max(slowL + Time.deltaTime, 0f);
            }
            if (1f / Time.smoothDeltaTime > frameGoal + 5)
            {
                // This mirrors the step above: a positive total drops straight to zero or below,
                // so recovery starts from scratch.
                slowL = Mathf.Min(slowL - Time.deltaTime, 0f);
            }

            // For example, at a steady 15 fps with high quality wanted, slow mode turns on after
            // about 8 s. It then needs about 2 s above 33 fps to turn off.
            if (slowL > 8f)
            {
                isSlow = true;
            }
            else if (slowL < -2f)
            {
                isSlow = false;
            }

            // Slow mode turns vsync off, high quality syncs every refresh, and otherwise 2 selects
            // the half-rate path.
            vSyncGoal = isSlow ? 0 : wantHQ ? 1 : 2;
            if (vSyncGoal == 2)
            {
                // Special case: SKIP a frame (2 means 30fps), instead of wasting it on a blurry graphics frame.
                Thread.Sleep(16);
                vSyncGoal = 1;
            }

            if (QualitySettings.vSyncCount != vSyncGoal)
            {
                QualitySettings.vSyncCount = vSyncGoal;
            }
        }
    }

    public void NotifySaveAction()
    {
        Persistence.NotifySaveAction();
    }

    public void SaveGame()
    {
        Persistence.PerformSave(true, false);
    }

    public void RestartGame()
    {
        // Clear content, then load the loading scene.
        Persistence.Clear();
        // Reloads the first scene in the build list.
        SceneManager.LoadScene(0);
    }

    bool wasPaused = false;
    private void NotifyIdleBegin(bool isQuit = false)
    {
        // This method is not guaranteed to run before OnApplicationQuit, on some platforms (Android).
        if (!Game.IsLoaded())
        {
            return;
        }

        bool isDev = false;

        // Developer mode skips the save, but notifications are still scheduled.
        if (Settings.GetDeveloperMode())
        {
            isDev = true;
        }

        // Save the game.
        if (!isDev)
        {
            Persistence.AttemptSaveGame(isQuit);
        }

        // Set notification in future.
        SetNotifications();
    }

    private void NotifyResume()
    {
        // Clear notifications.
        ClearNotifications();

        // Resume stuff.
        Game.Coordinator.NotifyResume();
        if (Game.IsLoaded())
        {
            // Applies the time spent in the background, but only when a game is loaded.
            Game.UpdateTimePassed(true, false);
        }
    }


    private static string[] _quipIdleCollect = new string[]
    {
    "You've got scrap waiting."
    ,"Scrap collection reached capacity."
    ,"Scrap collection full."
    ,"Your scrap is capped."
    };
    public void SetNotifications()
    {
        if (!Settings.GetNotifications()) return;

        // These lists are built fresh on each call because Consume removes the entries it picks.
        // titlesOld supplies a title for any quip whose key is null.
        var titlesOld = new List<string> { "Where are you?", "Come back", "Castle Fusion", "We're waiting", "Castle Fusion" };
        var quipsOld = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>("Come back", "What a load of scrap!"),
            new KeyValuePair<string, string>("Where are you?", "Dont forget to spend your scrap"),
            new KeyValuePair<string, string>("We're waiting...", "Come back, its getting orcward"),
            new KeyValuePair<string, string>("Lets battle", "This war is really dragon out"),
            new KeyValuePair<string, string>("Lets battle", "Ready for more battle?"),
        };
        if (Game.CanPrestige())
        {
            quipsOld.Add(new KeyValuePair<string, string>("Prestige ready", "Time to prestige!"));
            quipsOld.Add(new KeyValuePair<string, string>(null, "Your castle is ready."));
        }
        else if (Game.Stats.MaxTowerLevel >= 18)
        {
            quipsOld.Add(new KeyValuePair<string, string>(null, "Build up that castle."));
            quipsOld.Add(new KeyValuePair<string, string>(null, "Your dragon is waiting to hatch."));
        }
        else
        {
            var level = Game.ComputeLevelStats(2.5f);
            if (level.LevelF > level.MaxLevel - .5f)
            {
                quipsOld.Add(new KeyValuePair<string, string>(null, "It's time to unlock a new tower."));
            }
            quipsOld.Add(new KeyValuePair<string, string>(null, "Your defences need improvement."));
        }

        List<NotifItem> items = new List<NotifItem>();

        // IdleCollectDuration is read as minutes. A zero or negative value, or a detected time
        // cheat, adds no idle reminder.
        var remainingTime = TimeSpan.FromMinutes(Game.Technology.State.IdleCollectDuration);
        if (remainingTime > TimeSpan.Zero && Game.IsTimeCheated == false)
        {
            items.Add(new NotifItem("IdleCollect", "Scrap Collectors", _quipIdleCollect.SelectRandom(), remainingTime, Notif_IdleScraps));
        }

        // Reminder delays are in days, and a daily-gems reminder takes the first slot. With gems
        // the plan is gems at 1.9 days and come-back reminders at 4.8, 7.95 and 13.85; without
        // gems there are four come-back reminders.
        var delays = new List<float> { 1.9f, 4.8f, 7.95f, 13.85f };
        var offset = 0;
        if (Game.Technology.State.PremiumPerDay > 0)
        {
            var gems = Game.Technology.State.PremiumPerDay;
            var dailyOffers = new List<string> {
                "Don't forget your daily gems!",
                "Grab your " + gems + " daily gems.",
                "Collect your " + gems + " daily gems.",
                "You've got " + gems + " gems waiting."
            };
            items.Add(new NotifItem("GemsDelivery", "Gem delivery", this.Consume(dailyOffers), TimeSpan.FromDays(delays[offset++]), Notif_DailyGems));
        }

        for (; offset < delays.Count; offset++)
        {
            var quip = this.Consume(quipsOld);
            // Each reminder draws a different quip, because Consume removes the entry it returns
            // while more than one remains.
            items.Add(new NotifItem("ComeBack" + offset, quip.Key != null ? quip.Key : this.Consume(titlesOld), quip.Value, TimeSpan.FromDays(delays[offset]), Notif_ComeBack));
        }

        // Sorting by Delay through NotifItem.CompareTo gives the earliest reminder id 0.
        items.Sort();

        // Reminders due within 10 seconds are dropped.
        while (items.Count > 0 && items[0].Delay <= TimeSpan.FromSeconds(10))
            items.RemoveAt(0);
                
        for (int i = 0; i < items.Count; i++)
        {
            // Reminders over 28 days are skipped but still use up their index, so each
            // notification id is the item's position in the sorted list.
            if (items[i].Delay > TimeSpan.FromDays(28)) continue;
            Notifications.SendNotification(i, items[i].Delay, items[i].Title, items[i].Quip, items[i].Configuration);
        }


    }

    private struct NotifItem : IComparable<NotifItem>
    {
        public string Name;
        public string Title;
        public string Quip;
        public TimeSpan Delay;
        public Notifications.Configuration Configuration;

        public NotifItem(string name, string title, string quip, TimeSpan delay, Notifications.Configuration config)
        {
            this.Name = name;
            this.Title = title;
            this.Quip = quip;
            this.Delay = delay;
            this.Configuration = config;
        }

        /// <summary>
        /// Orders by Delay only; equal delays compare as 0, and List.Sort does not keep a fixed
        /// order between them.
        /// </summary>
        public int CompareTo(NotifItem other)
        {
            return Delay < other.Delay ? -1 : Delay > other.Delay ? 1 : 0;
        }
    }

    public void ClearNotifications()
    {
        Notifications.Clear();
    }

    private TimeSpan TimeSpanFromSeconds(float timeSeconds)
    {
        // Clamps to a 28-day horizon: longer times map to TimeSpan.MaxValue and negatives to zero;
        // for example, 90 gives 1.5 minutes.
        if (timeSeconds > 28f * 24 * 3600) return TimeSpan.MaxValue;
        if (timeSeconds < 0) return TimeSpan.Zero;
        return TimeSpan.FromSeconds(timeSeconds);
    }

    private T Consume<T>(List<T> messages)
    {
        // Picks a random index over the whole list. The last remaining element is returned without
        // being removed; with an empty list, the indexing throws.
        int i = UnityEngine.Random.Range(0, messages.Count);
        T message = messages[i];
        if (messages.Count > 1)
        {
            messages.RemoveAt(i);
        }
        return message;
    }

    // Android minimise.

    public static bool TryMinimise()
    {
        Debug2.Log("Attempting minimise");
        try
        {
            var c = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var ca = c.GetStatic<AndroidJavaObject>("currentActivity");
            // This runs moveTaskToBack in the UnityPlayerActivity.
            if (ca != null) ca.Call<bool>("moveTaskToBack", true);
            // Returns true even when currentActivity is null; any exception gives false.
            return true;
        }
        catch (Exception e) { }
        return false;
    }

    // Busy tracking: the highest registered id is the active one.
    public struct Busy : IDisposable
    {
        public int BusyId;

        private static List<int> currentBusyIds = new List<int>();

        /// <summary>
        /// A negative id makes an invalid handle that is not registered. Any other id is inserted
        /// before the first id not smaller than it, and duplicates are allowed.
        /// </summary>
        public Busy(int id)
        {
            BusyId = id;
            if (id < 0)
            {
                return;
            }

            // Keep the list sorted ascending.
            int insertAt = 0;
            while (insertAt < currentBusyIds.Count && currentBusyIds[insertAt] < id)
            {
                insertAt++;
            }
            currentBusyIds.Insert(insertAt, BusyId);
        }

        public static int currentBusyId
        {
            get
            {
                // An empty list gives 0, so any id of 0 or more is active when nothing else is
                // registered.
                if (Singleton<Scene>.Instance.CameraManager.HasOverlays)
                {
                    return 1000;
                }
                if (currentBusyIds.Count == 0)
                {
                    return 0;
                }
                return currentBusyIds[currentBusyIds.Count - 1];
            }
        }

        public bool IsValid { get { return BusyId >= 0; } }

        /// <summary>
        /// True when this id is at least the current top, so handles with equal ids are all active
        /// together.
        /// </summary>
        public bool IsActive { get { return BusyId >= currentBusyId; } }

        public void Dispose()
        {
            if (BusyId < 0)
            {
                return;
            }
            // Removes one matching entry, leaving duplicates held by other handles. Setting BusyId
            // to -1 makes a second Dispose on this same variable do nothing, while copies of the
            // struct keep their id.
            currentBusyIds.Remove(BusyId);
            BusyId = -1;
        }
    }
}
