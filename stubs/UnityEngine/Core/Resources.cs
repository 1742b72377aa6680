// Stand-in for UnityEngine.Resources (Unity engine): answers from assets the start registered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Assets by path; the stand-in's start registers them with Register.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Stand-in only: what Load(path) returns.</summary>
        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>The asset at path if it is of the type; a GameObject also answers for its component of the type.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (!assets.TryGetValue(path, out asset) || !asset)
                return null;
            if (systemTypeInstance.IsInstanceOfType(asset))
                return asset;
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
                return go.GetComponent(systemTypeInstance);
            return null;
        }

        internal static void Reset()
        {
            assets.Clear();
        }
    }
}
