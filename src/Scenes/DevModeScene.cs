using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The developer scene "DVLMD", loaded additively when developer mode turns on: its root holds
/// SR_DVLMode and the UIDVLMD panel, which UIGame moves under itself as a strip above the page.
/// </summary>
public static class DevModeScene
{
    public static void Build()
    {
        // Anchored to the top edge of its parent and sitting above it: UIGame lowers its own top
        // edge by 200 while developer mode is on.
        var root = SceneKit.Ui("DVLMD", null, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 200));
        root.pivot = new Vector2(0.5f, 0);
        root.gameObject.AddComponent<SR_DVLMode>();
        var panel = root.gameObject.AddComponent<UIDVLMD>();
        SceneKit.Picture("Background", root).raycastTarget = false;

        panel.TXT_FPSCounter = SceneKit.Label("TXT_FPS", SceneKit.Box("FPS", root, -450, 50, 160, 80));
        Button("BTN_Scraps", root, -290, "Scraps", panel, "GiveScraps");
        Button("BTN_Gems", root, -140, "Gems", panel, "GiveGems");
        Button("BTN_Souls", root, 10, "Souls", panel, "GiveSouls");
        Button("BTN_Tower", root, 160, "Tower", panel, "SpawnTower", 0);
        Button("BTN_Close", root, 450, "Close", panel, "Close");

        panel.TGL_AdsEnable = SceneKit.Toggle("TGL_Ads", root, -300, -50, 240, 80, "Ads");
        panel.TGL_AdsEnable.onValueChanged.AddPersistentListener(panel, "SetAdsEnabled");
        panel.TGL_FFwd = SceneKit.Toggle("TGL_FFwd", root, 0, -50, 240, 80, "Fast Forward");
        panel.TGL_FFwd.onValueChanged.AddPersistentListener(panel, "SetFFwd");
    }

    static void Button(string name, Transform parent, float x, string caption, UIDVLMD panel, string method, object argument = null)
    {
        SceneKit.Button(name, parent, x, 50, 140, 80, caption).onClick.AddPersistentListener(panel, method, argument);
    }
}
