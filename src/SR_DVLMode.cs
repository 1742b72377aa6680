/*
 * Scene root for the additively loaded DVLMD scene; Require starts its load, and GetInstance
 * returns the root once it is loaded.
 */
using UnityEngine;

public class SR_DVLMode : SceneRoot<SR_DVLMode>
{
    public const string SceneName = "DVLMD";
    private static bool attemptedLoad = false;

    public static bool Require()
    {
        return Require(SceneName, ref attemptedLoad);
    }

    public static SR_DVLMode GetInstance()
    {
        return GetInstance(SceneName);
    }
}
