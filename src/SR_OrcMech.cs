/*
 * Scene root for the additively loaded OrcMech scene, holding its mech and strip references;
 * Require starts the load, and GetInstance returns the root once loaded.
 */
using UnityEngine;

public class SR_OrcMech : SceneRoot<SR_OrcMech>
{
    public const string SceneName = "OrcMech";

    // References.
    public MechLogic Mech;
    public SGStripGen[] Strips;

    // Loading.
    private static bool attemptedLoad = false;

    public static bool Require()
    {
        return Require(SceneName, ref attemptedLoad);
    }

    public static SR_OrcMech GetInstance()
    {
        return GetInstance(SceneName);
    }
}
