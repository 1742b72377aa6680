using UnityEngine;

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
        SceneKit.Button("BTN_Scraps", root, -290, 50, 140, 80, "Scraps", panel, "GiveScraps");
        SceneKit.Button("BTN_Gems", root, -140, 50, 140, 80, "Gems", panel, "GiveGems");
        SceneKit.Button("BTN_Souls", root, 10, 50, 140, 80, "Souls", panel, "GiveSouls");
        SceneKit.Button("BTN_Tower", root, 160, 50, 140, 80, "Tower", panel, "SpawnTower", 0);
        SceneKit.Button("BTN_Close", root, 450, 50, 140, 80, "Close", panel, "Close");

        panel.TGL_AdsEnable = SceneKit.Toggle("TGL_Ads", root, -300, -50, 240, 80, "Ads");
        panel.TGL_AdsEnable.onValueChanged.AddPersistentListener(panel, "SetAdsEnabled");
        panel.TGL_FFwd = SceneKit.Toggle("TGL_FFwd", root, 0, -50, 240, 80, "Fast Forward");
        panel.TGL_FFwd.onValueChanged.AddPersistentListener(panel, "SetFFwd");
    }
}
