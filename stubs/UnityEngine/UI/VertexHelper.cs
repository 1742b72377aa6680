// Stand-in for UnityEngine.UI.VertexHelper and UnityEngine.UIVertex (Unity UI).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One vertex of a UI mesh.</summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero,
            normal = Vector3.back,
            tangent = new Vector4(1f, 0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255),
            uv0 = Vector4.zero
        };
    }
}

namespace UnityEngine.UI
{
    /// <summary>Collects the vertices and triangles a Graphic builds in OnPopulateMesh.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public void Clear()
        {
            verts.Clear();
            indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
        {
            UIVertex v = UIVertex.simpleVert;
            v.position = position;
            v.color = color;
            v.uv0 = uv0;
            verts.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }

        /// <summary>Adds the vertices and the triangles (indices into verts), offset past what is there.</summary>
        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            int start = this.verts.Count;
            this.verts.AddRange(verts);
            foreach (int i in indices)
                this.indices.Add(start + i);
        }
    }
}
