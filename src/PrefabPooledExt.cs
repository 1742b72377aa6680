using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes pooled copies of a prefab and gives them back.
/// </summary>
public static class PrefabPooledExt
{
    /// <summary>
    /// Reuses a returned copy of the prefab (moved under parent and activated) or makes a new one.
    /// </summary>
    public static T InstantiatePooled<T>(this T prefab, Transform parent) where T : Component, IPrefabPooled<T>
    {
        if (prefab.Pool == null)
        {
            prefab.Pool = new List<T>();
        }
        List<T> pool = prefab.Pool;
        while (pool.Count > 0)
        {
            T item = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            if (item != null)
            {
                item.transform.SetParent(parent, true);
                item.gameObject.SetActive(true);
                return item;
            }
        }
        T copy = prefab.Instantiate(parent, true, true);
        copy.PrefabParent = prefab;
        copy.Pool = pool;
        return copy;
    }

    /// <summary>
    /// Hides a pooled copy and puts it back in its pool; a component without a pool is destroyed.
    /// </summary>
    public static void Return<T>(this T item) where T : Component, IPrefabPooled<T>
    {
        if (item.Pool == null)
        {
            Object.Destroy(item.gameObject);
            return;
        }
        item.gameObject.SetActive(false);
        item.Pool.Add(item);
    }
}
