using UnityEngine;

/// <summary>
/// Root of the additively loaded tavern scene; its GameObject also holds the STavern stage.
/// </summary>
public class SR_Tavern : SceneRoot<SR_Tavern>
{
    public const string SceneName = "Tavern";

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
    /// Null until the tavern scene is fully loaded.
    /// </summary>
    public static SR_Tavern GetInstance()
    {
        return GetInstance(SceneName);
    }
}
