using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The stand-in engine and the game keep their state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as Program does (scenes registered, scene 0 loaded, frames run until the main
/// scene is loaded) in a data folder of its own, runs player commands and captures what they print.
/// </summary>
public sealed class GameRunner : IDisposable
{
    static readonly TextWriter console = Console.Out;
    static readonly string plainDir = Path.Combine(Path.GetTempPath(), "game-test-plain-" + Environment.ProcessId);
    readonly StringWriter output = new StringWriter();
    bool keepDataDir;

    /// <summary>The data folder (GAME_DATA_DIR) of this run.</summary>
    public string DataDir { get; private set; }

    /// <summary>Everything printed since the boot began.</summary>
    public string Output { get { return output.ToString(); } }

    public Game Game { get { return Singleton<Game>.Instance; } }
    public Scene Scene { get { return Singleton<Scene>.Instance; } }

    static GameRunner()
    {
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => DeleteDir(plainDir);
    }

    GameRunner(string dataDir)
    {
        DataDir = dataDir;
    }

    /// <summary>Boots a fresh game in a new temporary data folder, or in dataDir (kept) when given.</summary>
    public static GameRunner Boot(string dataDir = null)
    {
        GameRunner runner = new GameRunner(dataDir ?? NewDataDir());
        runner.keepDataDir = dataDir != null;
        runner.Start();
        return runner;
    }

    /// <summary>
    /// Boots a game whose save says the tutorial is finished (Coordinator.TutorialFinishId): a fresh
    /// boot, the coordinator's progress set, quit (the game saves), boot again (it loads).
    /// </summary>
    public static GameRunner BootPastTutorial()
    {
        GameRunner run = Boot();
        typeof(Coordinator).GetField("tutorialId", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(run.Game.Coordinator, (short)Coordinator.TutorialFinishId);
        return run.Restart();
    }

    /// <summary>A new empty temporary folder.</summary>
    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    void Start()
    {
        Console.SetOut(output);
        Reset(DataDir);
        Program.RegisterScenes();
        Player.Start();
        for (int i = 0; i < 900 && !IsBooted(); i++)
            Engine.RunFrame();
        if (!IsBooted())
        {
            Dispose();
            Assert.Fail("the main scene did not finish loading:\n" + Output);
        }
    }

    bool IsBooted()
    {
        Scene scene = Singleton<Scene>.Instance;
        return scene != null && scene.IsLoaded && scene.IsLoadQueueEmpty
            && !UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(0).isLoaded;
    }

    /// <summary>Runs player command lines (see the README's "The player's commands") and returns what they printed.</summary>
    public string Run(params string[] lines)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string line in lines)
            Player.Execute(line);
        return output.GetStringBuilder().ToString(start, output.GetStringBuilder().Length - start);
    }

    /// <summary>
    /// Runs the frames of the given seconds, each advancing the game by exactly one frame: the game
    /// steps by the wall clock and snaps only short gaps to the frame, so on a slow machine "wait"
    /// may add time.
    /// </summary>
    public void WaitSteadily(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds * 30); i++)
        {
            Game.UpdateTime = DateTime.UtcNow;
            Run("frames 1");
        }
    }

    /// <summary>Runs action and returns what it printed.</summary>
    public static string Capture(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
            old.Write(writer.ToString());
        }
        return writer.ToString();
    }

    /// <summary>
    /// Quits (the game saves, PlayerPrefs are written; with quit false, as if the process were
    /// killed), then boots again in the same folder. Use the returned runner from then on.
    /// </summary>
    public GameRunner Restart(bool quit = true)
    {
        if (quit)
            Run("quit");
        GameRunner next = new GameRunner(DataDir);
        next.keepDataDir = keepDataDir;
        keepDataDir = true;
        Dispose();
        next.Start();
        return next;
    }

    /// <summary>Stops capturing output, destroys the game and deletes the temporary data folder.</summary>
    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        if (!keepDataDir)
            DeleteDir(DataDir);
    }

    static void DeleteDir(string dir)
    {
        if (Directory.Exists(dir))
            Directory.Delete(dir, true);
    }

    /// <summary>A scene-less engine with just a Game and its TechnologyGame (no upgrades) on one object.</summary>
    public static Game PlainGame()
    {
        Reset();
        GameObject go = new GameObject("Game");
        go.SetActive(false);
        Game game = go.AddComponent<Game>();
        game.Technology = go.AddComponent<TechnologyGame>();
        game.Technology.DefaultUpgrades = new Upgrade[0];
        go.SetActive(true);
        return game;
    }

    /// <summary>
    /// A fresh, scene-less engine and game: destroys everything, sets every static field of the
    /// game and the stand-ins back to its initial value, and points GAME_DATA_DIR at dataDir (else
    /// at an emptied folder of this process).
    /// </summary>
    public static void Reset(string dataDir = null)
    {
        if (dataDir == null)
            DeleteDir(plainDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir ?? plainDir);
        Engine.Reset();
        List<Type> types = new List<Type>();
        foreach (Assembly assembly in new[] { typeof(Game).Assembly, typeof(Engine).Assembly })
        {
            foreach (Type type in assembly.GetTypes())
            {
                for (Type t = type; t != null && t.Assembly == assembly; t = t.BaseType)
                    if (!t.ContainsGenericParameters && !types.Contains(t))
                        types.Add(t);
            }
        }
        foreach (Type type in types)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly)
                    f.SetValue(null, null);
        }
        foreach (Type type in types)
        {
            // Reflection's Invoke skips a type initializer that already ran: call it from IL.
            if (type.TypeInitializer == null)
                continue;
            DynamicMethod cctor = new DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
            ILGenerator il = cctor.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            ((Action)cctor.CreateDelegate(typeof(Action)))();
        }
        Engine.Reset();
    }
}
