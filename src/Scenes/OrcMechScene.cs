using UnityEngine;

/// <summary>
/// The additive "OrcMech" scene: the mech that the globe stage (SGlobe) adopts, stomping on the
/// spot while the terrain scrolls under it and firing missiles at the globe, and the generator of
/// the terrain strips that scroll past.
/// </summary>
public static class OrcMechScene
{
    public static void Build()
    {
        var root = SceneKit.Add<SR_OrcMech>("OrcMech");
        var rt = root.transform;

        var mech = SceneKit.Add<MechLogic>("Mech", rt);
        var mt = mech.transform;
        mt.localPosition = new Vector3(0, 0, 13);
        mt.localRotation = Quaternion.Euler(0, 180, 0);
        SceneKit.Block("Body", mt, new Vector3(0, 3, 0), new Vector3(3, 4, 2));
        mech.Barrels = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            mech.Barrels[i] = SceneKit.Put(SceneKit.Go("Barrel" + i, mt).transform, -1.5f + 3f * i, 5, 0.5f);
            mech.Barrels[i].localRotation = Quaternion.Euler(-30, 0, 0);
        }
        mech.TargetPoints = new Transform[0];
        mech.MissilePrefab = SceneKit.Block("Missile", mt, Vector3.zero, new Vector3(0.3f, 0.3f, 0.8f));
        SceneKit.Add<ParticleSystem>("Trail", mech.MissilePrefab);
        mech.Animator = mech.gameObject.AddComponent<Animator>();
        mech.Animator.speed = 0.4f;
        mech.Sound_Stomp = SceneKit.Sound("Sound_Stomp", mt);
        mech.Sound_Reload = SceneKit.Sound("Sound_Reload", mt);
        mech.Sound_ArtilleryShoot = SceneKit.Sound("Sound_ArtilleryShoot", mt);
        // The walk clip's events: a stomp, a missile from each barrel, the reload.
        var clip = mech.gameObject.AddComponent<ClipEvents>();
        clip.Animator = mech.Animator;
        clip.DefaultState = "Walk";
        clip.Events = new ClipEvents.ClipEvent[]
        {
            ClipEvents.Event("Walk", 0.1f, mech, "PlayStomp"),
            ClipEvents.Event("Walk", 0.3f, mech, "Shoot", 0),
            ClipEvents.Event("Walk", 0.6f, mech, "Shoot", 1),
            ClipEvents.Event("Walk", 0.8f, mech, "PlayReload"),
        };
        root.Mech = mech;

        // Strips of rocks beside the track, placed on the globe's surface (radius 10).
        var strips = SceneKit.Add<SGStripGen>("Strips", rt);
        strips.StripTypes = new SGStrip[2];
        for (int i = 0; i < 2; i++)
        {
            var strip = SceneKit.Add<SGStrip>("Strip" + i, strips.transform);
            strip.Entry = "Plain";
            strip.Exit = "Plain";
            var props = SceneKit.Add<StripProps>("Props", strip.transform);
            props.Groups = new StripProps.GroupData[]
            {
                new StripProps.GroupData { Options = new Transform[]
                {
                    SceneKit.Block("RockL", props.transform, new Vector3(-5 - i, 10, 0), Vector3.one * (1 + i)),
                    SceneKit.Block("RockR", props.transform, new Vector3(5 + i, 10, 0), Vector3.one * (1 + i)),
                } },
            };
            strip.Props = new StripProps[] { props };
            strips.StripTypes[i] = strip;
        }
        root.Strips = new SGStripGen[] { strips };
    }
}
