// Stand-in for UnityEngine.Material (Unity engine).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader with property values; keeps what is set, by property id.</summary>
    public class Material : Object
    {
        Shader shaderValue;
        int queue = -1;
        readonly Dictionary<int, object> values = new Dictionary<int, object>();

        static readonly int ColorId = Shader.PropertyToID("_Color");
        static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        /// A new material starts with the shader's usual white _Color.
        public Material(Shader shader)
        {
            shaderValue = shader;
            values[ColorId] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            shaderValue = source.shaderValue;
            queue = source.queue;
            values = new Dictionary<int, object>(source.values);
        }

        public Shader shader { get { return shaderValue; } set { shaderValue = value; } }

        /// -1 (the default) means the shader's queue, Geometry (2000) in the stand-in.
        public int renderQueue { get { return queue >= 0 ? queue : 2000; } set { queue = value; } }

        public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }
        public Texture mainTexture { get { return GetTexture(MainTexId); } set { SetTexture(MainTexId, value); } }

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
        public void SetVector(string name, Vector4 value) { values[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { values[nameID] = value; }
        public void SetTexture(string name, Texture value) { values[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { values[nameID] = value; }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID); }
    }
}
