// Stand-in for UnityEngine.Material (Unity engine).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader with property values; keeps what is set, by property id.</summary>
    public class Material : Object
    {
        readonly Dictionary<int, object> values = new Dictionary<int, object>();

        static readonly int ColorId = Shader.PropertyToID("_Color");

        /// A new material starts with the shader's usual white _Color.
        public Material(Shader shader)
        {
            values[ColorId] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            values = new Dictionary<int, object>(source.values);
        }

        public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }

        T Get<T>(int id)
        {
            object v;
            return values.TryGetValue(id, out v) && v is T ? (T)v : default(T);
        }

        public void SetColor(int nameID, Color value) { values[nameID] = value; }
        public Color GetColor(int nameID) { return Get<Color>(nameID); }
    }
}
