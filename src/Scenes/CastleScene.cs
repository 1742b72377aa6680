using TMPro;
using UnityEngine;

/// <summary>
/// The additive "S4_Castle" scene: the castle that the castle stage (SCastle) adopts, with its
/// level label, level visuals and the dragon egg, and the mech that walks round it.
/// </summary>
public static class CastleScene
{
    public static void Build()
    {
        var root = SceneKit.Add<SR_S4_Castle>("S4_Castle");
        var rt = root.transform;

        var castle = SceneKit.Add<ECastle>("Castle", rt);
        var ct = castle.transform;
        castle.Visuals = SceneKit.Go("Visuals", ct).transform;
        castle.Animator = castle.gameObject.AddComponent<Animator>();
        castle.IncomePivot = SceneKit.Put(SceneKit.Go("IncomePivot", ct).transform, 0, 6, 0);
        castle.TXT_Level = SceneKit.Add<TextMeshPro>("Level", ct);
        castle.TXT_Level.transform.localPosition = new Vector3(0, 8, 0);
        // Bigger keeps for levels 0-1, 2-4 and 5 on.
        int[] starts = { 0, 2, 5, 1000 };
        castle.TForms = new ECastle.TFormLevelData[3];
        for (int i = 0; i < 3; i++)
        {
            castle.TForms[i] = new ECastle.TFormLevelData
            {
                Transform = SceneKit.Block("Keep" + i, castle.Visuals, new Vector3(0, 1.5f + i, 0), new Vector3(4 + i, 3 + 2 * i, 4 + i)),
                LevelRanges = new ECastle.TFormLevelData.LevelRange[] { new ECastle.TFormLevelData.LevelRange { Start = starts[i], End = starts[i + 1] } },
            };
        }
        root.Castle = castle;

        // The egg: one stage per castle level from 2 to 4; the last stage's entry hatches it.
        var egg = SceneKit.Add<DragonEgg>("Egg", ct);
        var et = egg.transform;
        et.localPosition = new Vector3(4, 0, -2);
        egg.Animator = egg.gameObject.AddComponent<Animator>();
        egg.Stages = new DragonEgg.StageNames[3];
        for (int i = 0; i < 3; i++)
        {
            egg.Stages[i] = new DragonEgg.StageNames { Entry = "Egg" + i + "In", Idle = "Egg" + i, IdleClips = new string[0] };
        }
        SceneKit.Block("Shell", et, new Vector3(0, 0.5f, 0), new Vector3(0.8f, 1f, 0.8f));
        egg.EggTop = SceneKit.Block("EggTop", et, new Vector3(0, 1.2f, 0), new Vector3(0.7f, 0.4f, 0.7f)).gameObject;
        egg.BabyDragon = new GameObject[] { SceneKit.Block("BabyDragon", et, new Vector3(0, 1.3f, 0), new Vector3(0.5f, 0.5f, 0.8f)).gameObject };
        egg.LightBlast = new GameObject[] { SceneKit.Block("LightBlast", et, new Vector3(0, 1.5f, 0), Vector3.one * 2).gameObject };
        egg.Castle = castle;
        egg.StageTimers = new float[0];
        var clip = egg.gameObject.AddComponent<ClipEvents>();
        clip.Animator = egg.Animator;
        clip.Events = new ClipEvents.ClipEvent[]
        {
            ClipEvents.Event("Egg2In", 0.8f, egg, "Hatch"),
            ClipEvents.Exit("Egg0In", "Egg0"), ClipEvents.Exit("Egg1In", "Egg1"), ClipEvents.Exit("Egg2In", "Egg2"),
        };

        // A mech walking a loop round the castle; the castle stage moves it under its NonGlobe.
        var mechs = SceneKit.Go("Mechs", rt).transform;
        var mech = SceneKit.Add<MechLogic4>("Mech", mechs);
        SceneKit.Block("Body", mech.transform, new Vector3(0, 1, 0), new Vector3(1, 2, 1));
        mech.Barrels = new Transform[0];
        mech.Pathing = SceneKit.Path("MechPath", mechs, true, new Vector3(-7, 0, -3), new Vector3(0, 0, -6), new Vector3(7, 0, -3), new Vector3(0, 0, 5));
        root.MechTransform = mechs;
    }
}
