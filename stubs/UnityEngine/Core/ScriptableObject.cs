// Stand-in for UnityEngine.ScriptableObject (Unity engine).
using System;

namespace UnityEngine
{
    /// <summary>A data asset object that lives outside scenes.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}
