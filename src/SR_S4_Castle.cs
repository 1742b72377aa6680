using UnityEngine;

/// <summary>
/// Root of the additively loaded castle scene: the castle that SCastle takes over, and the mech
/// transform it moves under its NonGlobe.
/// </summary>
public class SR_S4_Castle : SceneRoot<SR_S4_Castle>
{
    public const string SceneName = "S4_Castle";

    // References.
    public ECastle Castle;
    public Transform MechTransform;

    // Loading.
    private static bool attemptedLoad = false;

    /// <summary>
    /// Call repeatedly: the first call starts the load and it returns true once the scene root is
    /// up.
    /// </summary>
    public static bool Require()
    {
        return Require(SceneName, ref attemptedLoad);
    }

    /// <summary>
    /// Null until the castle scene is fully loaded.
    /// </summary>
    public static SR_S4_Castle GetInstance()
    {
        return GetInstance(SceneName);
    }
}
