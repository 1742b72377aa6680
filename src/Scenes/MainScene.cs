using UnityEngine;

/// <summary>
/// The main scene (build index 1), built in code as the Unity scene held it. Each part builds its
/// objects first, then every part sets the fields that reference other parts' objects.
/// </summary>
public static partial class MainScene
{
    public const string Name = "Main";

    /// <summary>
    /// The inactive holder of the prefabs that the scene's components instantiate.
    /// </summary>
    public static Transform Prefabs;

    public static void Build()
    {
        Prefabs = SceneKit.Holder("Prefabs");
        BuildCore();
        BuildContent();
        BuildWorld();
        BuildUI();
        BuildDialogs();
        WireCore();
        WireContent();
        WireWorld();
        WireUI();
        WireDialogs();
    }

    static partial void BuildCore();
    static partial void BuildContent();
    static partial void BuildWorld();
    static partial void BuildUI();
    static partial void BuildDialogs();
    static partial void WireCore();
    static partial void WireContent();
    static partial void WireWorld();
    static partial void WireUI();
    static partial void WireDialogs();
}
