using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base for additively loaded scenes whose root object is looked up through a per-type singleton.
/// </summary>
public class SceneRoot<T> : Singleton<SceneRoot<T>> where T : class
{
    private static bool unloaded;

    public void OnDestroy()
    {
        unloaded = true;
    }

    /// <summary>
    /// The load is requested only once per attemptedLoad flag (and again after the root was
    /// destroyed); later calls just report whether the root instance exists.
    /// </summary>
    protected static bool Require(string name, ref bool attemptedLoad)
    {
        // Boot this scene if not already loaded, or again once a restart has unloaded it.
        if (!attemptedLoad || unloaded)
        {
            SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
            attemptedLoad = true;
            unloaded = false;
        }

        // Return whether scene is loaded.
        return Singleton<SceneRoot<T>>.Instance != null;
    }

    /// <summary>
    /// Returns null until the named scene has finished loading, even if the singleton is already
    /// set.
    /// </summary>
    protected static T GetInstance(string name)
    {
        if (UnityEngine.SceneManagement.SceneManager.GetSceneByName(name).isLoaded)
        {
            return Singleton<SceneRoot<T>>.Instance as T;
        }
        return null;
    }
}
