using UnityEngine;

/// <summary>
/// Base for scene-wide components reached through a static Instance; the instance is looked up
/// when first asked for, so it works before (or without) the subclass's own Awake.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// Null while no such component exists. A destroyed instance compares equal to null, so the
    /// next call looks again. An active object is preferred; an inactive one is found too, since
    /// Scene.Awake initialises Game while it is deactivated.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    instance = FindObjectOfType<T>(true);
                }
            }
            return instance;
        }
    }
}
