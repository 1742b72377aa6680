/*
 * Syncs a list of spawned UI items with a source list, in order. It reuses items whose Item
 * already matches the next source entry, destroys mismatched ones, and creates missing ones from a
 * prefab. The List and array overloads wrap their arguments into ListOrArray and PrefabData.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class UIListItems {
    /// <summary>
    /// PrefabGet, when set, picks a prefab per data item; ParentOverride reparents new items, and
    /// SiblingIndexStart places the first one when the list is empty.
    /// </summary>
    public struct PrefabData<T, S> where T : MonoBehaviour, IUIItem<T, S> where S : class{
        public T Prefab;
        public Func<S, T> PrefabGet;
        public Transform ParentOverride;
        public int SiblingIndexStart;

        public PrefabData(T prefab){
            this.Prefab = prefab;
            this.PrefabGet = null;
            this.ParentOverride = null;
            this.SiblingIndexStart = 0;
        }
    }

    public static void RefreshList<T, S>(List<T> items, List<S> source, T prefab, Func<S, bool> selector = null) where T : MonoBehaviour, IUIItem<T, S> where S : class
        => RefreshList(items, new ListOrArray<S>(source), new PrefabData<T, S>(prefab), selector);
    
    public static void RefreshList<T, S>(List<T> items, S[] source, T prefab, Func<S, bool> selector = null) where T : MonoBehaviour, IUIItem<T, S> where S : class
        => RefreshList(items, new ListOrArray<S>(source), new PrefabData<T, S>(prefab), selector);
    
    public static void RefreshList<T, S>(List<T> items, ListOrArray<S> source, PrefabData<T, S> prefabs, Func<S, bool> selector = null) where T : MonoBehaviour, IUIItem<T, S> where S : class{
        var prefab = prefabs.Prefab;
        // The template prefab is hidden.
        if (prefab != null) prefab.gameObject.SetActive(false);
        int itemsI = 0;
        for (int i = 0; i < source.Count; i++){
            var data = source[i];
            if (selector != null && !selector(data)) continue;

            // Items are destroyed until one matches. Items [A,B,C] with source [A,C] keep A and C
            // and destroy B; source [C,A] destroys all three and creates C and A.
            while (itemsI < items.Count && items[itemsI].Item != data){
                UnityEngine.Object.Destroy(items[itemsI].gameObject);
                items.RemoveAt(itemsI);
            }

            if (itemsI < items.Count){
                if (items[itemsI].Item == data){
                    itemsI++;
                    continue;
                }
            }

            if (prefabs.PrefabGet != null) prefab = prefabs.PrefabGet(data);

            var item = prefab.Create();
            if (data is MonoBehaviour){
                // A clone whose name contains "Prefab" has that part replaced by the data object's
                // name.
                var prefabIndex = item.name.IndexOf("Prefab");
                if (prefabIndex >= 0) item.name = item.name.Remove(prefabIndex, "Prefab".Length).Insert(prefabIndex, ((MonoBehaviour)(object)data).name);
            }
            if (prefabs.ParentOverride != null){
                item.transform.SetParent(prefabs.ParentOverride, false);
                if (items.Count == 0) item.transform.SetSiblingIndex(prefabs.SiblingIndexStart);
            }

            // New items go right after the last kept item in sibling order.
            if (items.Count > 0) item.transform.SetSiblingIndex(items[items.Count-1].transform.GetSiblingIndex()+1);

            items.Add(item);
            item.Initialise(data);
            itemsI++;
        }
        // Items left past the last source entry are destroyed.
        while (itemsI < items.Count){
            UnityEngine.Object.Destroy(items[itemsI].gameObject);
            items.RemoveAt(itemsI);
        }
    }

    public static void ClearList<T>(List<T> items) where T : MonoBehaviour{
        for (int i = 0; i < items.Count; i++){
            UnityEngine.Object.Destroy(items[i].gameObject);
        }
        items.Clear();
    }
}
