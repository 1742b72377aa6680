using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The splash scene (build index 0): a canvas with the load bar and the SplashScript that loads
/// the main scene additively and then unloads itself.
/// </summary>
public static class SplashScene
{
    public const string Name = "Splash";

    public static void Build()
    {
        var canvas = SceneKit.Canvas("SplashCanvas", null, null, 0);
        var background = SceneKit.Picture("Background", canvas.transform);
        background.color = Color.black;
        SceneKit.Label("TXT_Loading", canvas.transform, "Loading...");

        // The bar fills its frame from the left: SplashScript moves its anchorMax.x from 0 to 1.
        var frame = SceneKit.Box("LoadBarFrame", canvas.transform, 0, -400, 800, 40);
        var bar = SceneKit.Ui("LoadBar", frame, Vector2.zero, Vector2.zero, new Vector2(0, 40));
        bar.pivot = new Vector2(0, 0);
        var fill = bar.gameObject.AddComponent<Image>();
        fill.sprite = SceneKit.Blank;
        fill.raycastTarget = false;

        var splash = SceneKit.Add<SplashScript>("SplashScript");
        splash.RT_LoadBar = bar;
    }
}
