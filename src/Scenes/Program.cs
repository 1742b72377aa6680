using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

/// <summary>
/// The start: registers the scenes with the stand-in engine in build order and runs the player.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        RegisterScenes();
        Player.Run(Console.In);
    }

    /// <summary>
    /// Index 0 the splash, 1 the main scene, then the scenes loaded additively by name.
    /// </summary>
    public static void RegisterScenes()
    {
        Resources.Register(PurchaseManager.IAPPath, MainScene.Catalogue());
        SceneManager.Register(0, SplashScene.Name, SplashScene.Build);
        SceneManager.Register(1, MainScene.Name, MainScene.Build);
        SceneManager.Register(2, SR_OrcMech.SceneName, OrcMechScene.Build);
        SceneManager.Register(3, SR_DVLMode.SceneName, DevModeScene.Build);
        SceneManager.Register(4, SR_S4_Castle.SceneName, CastleScene.Build);
        SceneManager.Register(5, SR_Tavern.SceneName, TavernScene.Build);
    }
}
