/*
 * Wraps Google Play Games sign-in, achievements, leaderboards and saved-game deletion behind one
 * scene object. The platform is configured with saved games and activated once into a static
 * field, either by BeginPreload or by the first scene load step; a second load step then tries a
 * silent login. Login results go first to the caller's callback, then to OnLogin subscribers with
 * the actual authenticated state. Achievement and leaderboard calls check authentication first and
 * return only whether the request was sent, not whether the service accepted it.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class GPGames : MonoBehaviour
{
    public Action<bool> OnLogin;

    private float loggingInTime = 0;

    private static bool hasCloudSave = false;

    private static GPGames instance;

    private static PlayGamesPlatform platform = null;


    /// <summary>
    /// Stores the most recently constructed component as the static instance returned by Instance.
    /// </summary>
    public GPGames()
    {
        instance = this;
    }

    public static bool _IsLoggedIn
    {
        get { return Instance != null && Instance.IsLoggedIn; }
    }

    public bool IsLoggedIn
    {
        get { return platform != null && platform.localUser != null && platform.localUser.authenticated; }
    }

    public string Username
    {
        get
        {
            return platform != null && platform.localUser != null
                ? platform.localUser.userName
                : string.Empty;
        }
    }

    public bool HasCloudSave
    {
        get { return hasCloudSave; }
    }

    public bool IsLoggingIn { get; private set; }

    /// <summary>
    /// Counts from the last login start or finish, since both update loggingInTime.
    /// </summary>
    public float TimeSinceLoggingIn {
        get { return Time.time - loggingInTime; }
    }

    public static GPGames Instance
    {
        get { return instance; }
    }




    /// <summary>
    /// Init1 runs as a scene load step and queues Init2, so the silent login happens only after the
    /// platform is activated.
    /// </summary>
    public void Start()
    {
        Scene.Instance.AddLoadItem(Init1);
    }

    public static void BeginPreload()
    {
        RequireGPGames();
    }

    private static void RequireGPGames()
    {
        // Guarded so the calls from BeginPreload and Init1 activate the platform only once.
        if (platform == null) {
            // Init GameCenter
            PlayGamesClientConfiguration configuration =
                new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames().Build();
            PlayGamesPlatform.InitializeInstance(configuration);

            // Activate the Google Play Games platform
            platform = PlayGamesPlatform.Activate();
        }
    }

    public void Init1()
    {
        RequireGPGames();
        Scene.Instance.AddLoadItem(Init2);
    }

    private void Init2()
    {
        // Silently authenticate user
        Login(true);
    }

    public void Login(bool silent = false, Action<bool> callback = null)
    {
        IsLoggingIn = true;
        loggingInTime = Time.time;

        try
        {
            // IsLoggingIn is cleared in the callback, and a caller exception is swallowed so
            // OnLogin subscribers are still notified.
            platform.Authenticate((result) =>
            {
                IsLoggingIn = false;
                loggingInTime = Time.time;

                try
                {
                    if (callback != null) {
                        callback.Invoke(result);
                    }
                }
                catch
                {
                    // ignored
                }

                LoginInCallback(result);
            }, silent);
        }
        catch
        {
            // If Authenticate throws at once, the caller receives false and the exception is
            // rethrown; OnLogin is not notified on this path.
            IsLoggingIn = false;

            try
            {
                if (callback != null)
                {
                    callback.Invoke(false);
                }
            }
            catch
            {
                // ignored
            }

            throw;
        }
    }

    public void Logout()
    {
        platform.SignOut();
        NotifySignedIn(false);
    }

    public bool TriggerAchievement(string achievement)
    {
        // Requires prior activation by BeginPreload or Init1, since platform is read without a
        // null check here and in the calls below.
        if (!platform.localUser.authenticated)
        {
            return false;
        }

        platform.UnlockAchievement(achievement, success => { });
        return true;
    }

    public bool SetAchievementProgress(string achievement, double progress)
    {
        if (!platform.localUser.authenticated)
        {
            return false;
        }

        platform.ReportProgress(achievement, progress, success => { });
        return true;
    }

    public void ShowAchievementsUI()
    {
        if (platform.localUser.authenticated)
        {
            platform.ShowAchievementsUI();
        }
    }

    public void ShowLeaderboardsUI(string board = null)
    {
        if (platform.localUser.authenticated)
        {
            platform.ShowLeaderboardUI(board);
        }
    }

    public bool SetLeaderboard(string leaderboardId, long value)
    {
        if (!platform.localUser.authenticated)
        {
            return false;
        }

        platform.ReportScore(value, leaderboardId, success =>{ });
        return true;
    }

    private void LoginInCallback(bool signedIn)
    {
        // Reports the current authenticated state rather than the raw result argument.
        NotifySignedIn(IsLoggedIn);
    }

    private void NotifySignedIn(bool signedIn)
    {
        if (OnLogin != null)
        {
            OnLogin(signedIn);
        }
    }

    /// <summary>
    /// Subscribes and then invokes the action at once with the current state, so a subscriber added
    /// after login still learns the state.
    /// </summary>
    public void WhenLogIn(Action<bool> action)
    {
        OnLogin += action;
        action(IsLoggedIn);
    }

    public void ClearGame(Action<bool> result)
    {
        // API for saving snapshots (Requires Google sign-in to have been requested)
        ISavedGameClient savedGameClient = platform.SavedGame;
        // Opens the snapshot, resolving conflicts by longest playtime, then deletes it;
        // result(true) means the delete was issued, and false means no snapshot was returned.
        savedGameClient.OpenWithAutomaticConflictResolution("cloud.sav", DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, (status, game) =>
            {
                if (game != null)
                {
                    // Delete - Deletes the indicated game with the provided metadata.
                    savedGameClient.Delete(game);
                    if (result != null)
                    {
                        result(true);
                    }
                }
                else
                {
                    if (result != null)
                    {
                        result(false);
                    }
                }
            });
    }
}
