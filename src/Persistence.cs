using System;
using System.IO;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Saves the game to a file in the data folder and loads it at start. When cloud saving is
/// allowed, saves also go to the Play Games saved game, and a cloud save written elsewhere is
/// offered against the local one in DLG_CloudConflict.
/// </summary>
public class Persistence : MonoBehaviour
{
    /// <summary>
    /// The cloud side: whether saves go to the cloud, and the query that reaches it.
    /// </summary>
    public class CloudSaveData
    {
        public bool AllowSave;
        public bool IsBusy;
        public CloudQuery Query = new GPGamesQuery();
    }

    /// <summary>
    /// The cloud save as the "cloud.sav" snapshot of Play Games saved games.
    /// </summary>
    private class GPGamesQuery : CloudQuery
    {
        private const string FileName = "cloud.sav";

        public override void Begin(Action<bool> callback)
        {
            if (GPGames._IsLoggedIn)
                callback(true);
            else
                GPGames.Instance.Login(false, callback);
        }

        /// <summary>
        /// Gives the snapshot's data (empty when there is none yet), or null when it failed.
        /// </summary>
        public override void Load(Action<byte[]> callback)
        {
            var client = PlayGamesPlatform.Instance.SavedGame;
            client.OpenWithAutomaticConflictResolution(FileName, DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseLongestPlaytime, (status, game) =>
                {
                    if (status != SavedGameRequestStatus.Success)
                    {
                        callback(null);
                        return;
                    }
                    client.ReadBinaryData(game, (readStatus, data) =>
                    {
                        callback(readStatus == SavedGameRequestStatus.Success ? data : null);
                    });
                });
        }

        public override void Save(byte[] data, GameMeta meta, Action<bool> callback)
        {
            var client = PlayGamesPlatform.Instance.SavedGame;
            client.OpenWithAutomaticConflictResolution(FileName, DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseLongestPlaytime, (status, game) =>
                {
                    if (status != SavedGameRequestStatus.Success)
                    {
                        callback(false);
                        return;
                    }
                    var update = new SavedGameMetadataUpdate.Builder()
                        .WithUpdatedDescription(meta.ToString())
                        .WithUpdatedPlayedTime(meta.PlayTime)
                        .Build();
                    client.CommitUpdate(game, update, data, (commitStatus, committed) =>
                    {
                        callback(commitStatus == SavedGameRequestStatus.Success);
                    });
                });
        }

        public override void Clear()
        {
            GPGames.Instance.ClearGame(null);
        }
    }

    public const string FileName = "game.sav";
    private const string Key_ChannelId = "PER_ChannelId";
    private const string Key_CloudAllow = "PER_CloudAllow";
    /// <summary>
    /// The cloud save last taken over from another channel, so it is not offered again.
    /// </summary>
    private const string Key_CloudTaken = "PER_CloudTaken";

    public DLG_CloudConflict DLG_CloudConflict;

    [NonSerialized]
    public CloudSaveData CloudSave = new CloudSaveData();

    private bool saveRequested;
    /// <summary>
    /// Set once the scene is about to be replaced, so nothing overwrites the save file.
    /// </summary>
    private bool suspended;
    private bool awaitingChoice;

    /// <summary>
    /// This install's id, written into every save; a new one is made by ForkLocal.
    /// </summary>
    public static string ChannelId
    {
        get
        {
            string id = PlayerPrefs.GetString(Key_ChannelId, string.Empty);
            if (id.Length == 0)
            {
                id = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(Key_ChannelId, id);
                PlayerPrefs.Save();
            }
            return id;
        }
    }

    public static string SavePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

    private Game Game { get { return Singleton<Scene>.Instance.Game; } }

    public void Awake()
    {
        CloudSave.AllowSave = PlayerPrefs.GetInt(Key_CloudAllow, 0) == 1;
    }

    public void Start()
    {
        Singleton<Scene>.Instance.AddLoadItem(Init1);
    }

    private void Init1()
    {
        if (GPGames.Instance != null)
            GPGames.Instance.WhenLogIn(NotifyLogin);
    }

    /// <summary>
    /// After a login, an allowed cloud save is checked against this game.
    /// </summary>
    private void NotifyLogin(bool loggedIn)
    {
        if (loggedIn && CloudSave.AllowSave && Game.IsLoaded())
            TryLoadCloud(Game, false);
    }

    public void LateUpdate()
    {
        if (saveRequested)
        {
            saveRequested = false;
            PerformSave(true, false);
        }
    }

    public void OnApplicationQuit()
    {
        // Scene saves on pause only; quitting is saved here, skipped in developer mode as on
        // pause.
        if (!Singleton<Scene>.Instance.Settings.GetDeveloperMode())
            AttemptSaveGame(true);
    }

    /// <summary>
    /// Loads the save file into the game and starts it as a loaded game; a missing, unreadable or
    /// newer save leaves the game unloaded.
    /// </summary>
    public void LoadGame(Game game)
    {
        if (!File.Exists(SavePath))
            return;

        byte[] data = File.ReadAllBytes(SavePath);
        GameMeta meta;
        if (!ReadMeta(data, out meta) || meta.Incompatible)
        {
            Debug.LogError("The saved game could not be loaded.");
            return;
        }

        Game.Serialize(new Serializer(data), game, ref meta);
        game.NotifyGameStart(true);
        game.Achievements.NotifyLoad();
    }

    /// <summary>
    /// Asks for a save; it is made at the end of the frame.
    /// </summary>
    public void NotifySaveAction()
    {
        saveRequested = true;
    }

    /// <summary>
    /// Saves on pause (local and cloud) and on quit (local only: the cloud call could not finish).
    /// </summary>
    public void AttemptSaveGame(bool isQuit)
    {
        PerformSave(true, !isQuit);
    }

    /// <summary>
    /// Saves the game to the file and, when allowed and signed in, to the cloud.
    /// </summary>
    public void PerformSave(bool local, bool cloud)
    {
        var game = Game;
        if (suspended || game == null || !game.IsLoaded())
            return;

        saveRequested = false;
        GameMeta meta = default(GameMeta);
        var serializer = new Serializer(global::Game.SerialVersion);
        Game.Serialize(serializer, game, ref meta);
        byte[] data = serializer.ToArray();

        if (local)
            File.WriteAllBytes(SavePath, data);

        if (cloud && CloudSave.AllowSave && GPGames._IsLoggedIn)
        {
            CloudSave.Query.Save(data, meta, (result) =>
            {
                if (!result)
                    Debug.LogWarning("Cloud save failed.");
            });
        }
    }

    /// <summary>
    /// Deletes the save (and the cloud save when it is in use); nothing is saved afterwards, as
    /// the scene is about to restart.
    /// </summary>
    public void Clear()
    {
        suspended = true;
        saveRequested = false;
        if (File.Exists(SavePath))
            File.Delete(SavePath);
        if (CloudSave.AllowSave && GPGames._IsLoggedIn)
            CloudSave.Query.Clear();
    }

    /// <summary>
    /// The menu's cloud button: signs in if needed, then checks the cloud save.
    /// </summary>
    public void EnableCloudSave()
    {
        var game = Game;
        if (GPGames._IsLoggedIn)
        {
            TryLoadCloud(game, true);
        }
        else
        {
            GPGames.Instance.Login(false, (result) =>
            {
                if (result)
                    TryLoadCloud(game, true);
            });
        }
    }

    public void DisallowCloud(string reason)
    {
        Debug.Log("Cloud save off: " + reason);
        SetAllowSave(false);
    }

    /// <summary>
    /// Makes this install a new channel, so the local game goes its own way: the cloud save it
    /// wrote so far counts as another's and is offered in the conflict dialog next time.
    /// </summary>
    public void ForkLocal()
    {
        PlayerPrefs.SetString(Key_ChannelId, Guid.NewGuid().ToString("N"));
        PlayerPrefs.DeleteKey(Key_CloudTaken);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads the cloud save. None yet, or one this channel wrote (or took over): cloud saving is
    /// turned on and this game is saved there. Another's: the conflict dialog decides.
    /// </summary>
    public void TryLoadCloud(Game game, bool isUserAction)
    {
        if (CloudSave.IsBusy || awaitingChoice)
            return;

        CloudSave.IsBusy = true;
        CloudSave.Query.Begin((loggedIn) =>
        {
            if (!loggedIn)
            {
                CloudSave.IsBusy = false;
                if (isUserAction)
                    game.ShowMessage("Cloud Save", "Couldn't sign in. Try again later.");
                return;
            }
            CloudSave.Query.Load((data) =>
            {
                CloudSave.IsBusy = false;
                NotifyCloudLoaded(game, data, isUserAction);
            });
        });
    }

    private void NotifyCloudLoaded(Game game, byte[] data, bool isUserAction)
    {
        if (data == null)
        {
            if (isUserAction)
                game.ShowMessage("Cloud Save", "Couldn't reach the cloud save. Try again later.");
            return;
        }

        GameMeta cloud = default(GameMeta);
        bool readable = data.Length > 0 && ReadMeta(data, out cloud);
        if (data.Length == 0 || readable && (cloud.ChannelId == ChannelId || GetCloudKey(cloud) == PlayerPrefs.GetString(Key_CloudTaken, string.Empty)))
        {
            SetAllowSave(true);
            PerformSave(true, true);
            if (isUserAction)
                game.ShowMessage("Cloud Save", "Your game is saved to the cloud.");
            return;
        }

        awaitingChoice = true;
        bool answered = false;
        DLG_CloudConflict.InitialiseAndShow(game.GetGameMeta(), cloud, (result) =>
        {
            // Only the first answer counts; the dialog reports Cancel again when it closes later.
            if (answered)
                return;
            answered = true;
            awaitingChoice = false;
            NotifyConflictResult(game, result, data, cloud);
        });
    }

    private void NotifyConflictResult(Game game, DLG_CloudConflict.Results result, byte[] data, GameMeta cloud)
    {
        if (result == DLG_CloudConflict.Results.Local)
        {
            SetAllowSave(true);
            PerformSave(true, true);
        }
        else if (result == DLG_CloudConflict.Results.Cloud)
        {
            if (cloud.IsCorrupt || cloud.Incompatible)
            {
                DisallowCloud("Cloud save unreadable.");
                game.ShowMessage("Cloud Save", "The cloud save can't be loaded.");
                return;
            }
            // The cloud save becomes the local one and the game restarts with it.
            SetAllowSave(true);
            PlayerPrefs.SetString(Key_CloudTaken, GetCloudKey(cloud));
            PlayerPrefs.Save();
            File.WriteAllBytes(SavePath, data);
            suspended = true;
            SceneManager.LoadScene(0);
        }
        else
        {
            DisallowCloud("Conflict not resolved.");
        }
    }

    private void SetAllowSave(bool allow)
    {
        CloudSave.AllowSave = allow;
        PlayerPrefs.SetInt(Key_CloudAllow, allow ? 1 : 0);
        PlayerPrefs.Save();
    }

    private static string GetCloudKey(GameMeta meta)
    {
        return meta.ChannelId + ":" + meta.UpdateTime.Ticks;
    }

    /// <summary>
    /// Reads a save's summary without touching the game; false (and IsCorrupt) when it can't be
    /// read.
    /// </summary>
    private static bool ReadMeta(byte[] data, out GameMeta meta)
    {
        meta = default(GameMeta);
        Serializer serializer = null;
        try
        {
            serializer = new Serializer(data);
            Game.Serialize(serializer, null, ref meta);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Save unreadable" + (serializer != null ? " in " + serializer.Section : string.Empty) + ": " + e.Message);
            meta.IsCorrupt = true;
            return false;
        }
    }
}
