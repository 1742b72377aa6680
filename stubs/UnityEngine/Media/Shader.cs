// Stand-in for UnityEngine.Shader (Unity engine).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader by name; property ids and global keywords.</summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        static readonly HashSet<string> globalKeywords = new HashSet<string>();

        Shader() { }

        /// The stand-in knows every shader name: each name gives one Shader object.
        public static Shader Find(string name)
        {
            Shader s;
            if (!shaders.TryGetValue(name, out s))
                shaders[name] = s = new Shader { name = name };
            return s;
        }

        /// The same id for the same name for the whole run.
        public static int PropertyToID(string name)
        {
            int id;
            if (!propertyIds.TryGetValue(name, out id))
                propertyIds[name] = id = propertyIds.Count + 1;
            return id;
        }

        public static void EnableKeyword(string keyword) { globalKeywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { globalKeywords.Remove(keyword); }
    }
}
