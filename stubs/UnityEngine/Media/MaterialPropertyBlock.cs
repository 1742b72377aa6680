// Stand-in for UnityEngine.MaterialPropertyBlock (Unity engine).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Per-renderer property overrides; keeps what is set, by property id.</summary>
    public class MaterialPropertyBlock
    {
        readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public void Clear() { values.Clear(); }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            values.Clear();
            foreach (KeyValuePair<int, object> kv in other.values) values[kv.Key] = kv.Value;
        }

        T Get<T>(int id)
        {
            object v;
            return values.TryGetValue(id, out v) && v is T ? (T)v : default(T);
        }

        public void SetColor(string name, Color value) { values[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { values[nameID] = value; }
        public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get<Color>(nameID); }
        public void SetFloat(string name, float value) { values[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { values[nameID] = value; }
        public float GetFloat(string name) { return Get<float>(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Get<float>(nameID); }
    }
}
