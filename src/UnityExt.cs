using UnityEngine;

/// <summary>
/// Cloning helper: copies a component's GameObject under a parent and sets whether the copy is
/// active. Usable as an extension (prefab.Instantiate(parent)) or as UnityExt.Instantiate(...).
/// </summary>
public static class UnityExt
{
    /// <summary>
    /// With active false the copy is made from a deactivated original, so its Awake waits until
    /// the caller activates it; the original's own active state is put back afterwards.
    /// </summary>
    public static T Instantiate<T>(this T original, Transform parent, bool active = true, bool worldPositionStays = true) where T : Component
    {
        GameObject source = original.gameObject;
        bool hide = !active && source.activeSelf;
        if (hide)
        {
            source.SetActive(false);
        }
        T copy = Object.Instantiate(original, parent, worldPositionStays);
        if (hide)
        {
            source.SetActive(true);
        }
        copy.gameObject.SetActive(active);
        return copy;
    }
}
