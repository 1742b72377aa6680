using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component whose copies are kept in a pool shared with its prefab: PrefabParent is the prefab
/// a copy came from, Pool the copies waiting for reuse (see PrefabPooledExt).
/// </summary>
public interface IPrefabPooled<T> where T : Component, IPrefabPooled<T>
{
    T PrefabParent { get; set; }
    List<T> Pool { get; set; }
}
