// Stand-in for UnityEngine.Mesh and MeshTopology (Unity engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Vertex data (positions, normals, tangents, two UV sets, colours) and index lists per submesh, with
    /// Unity's checks and copies: getters return new arrays, channels must match the vertex count,
    /// setting triangles recalculates the bounds.
    /// </summary>
    public class Mesh : Object
    {
        Vector3[] positions = new Vector3[0];
        Vector3[] normalsValue = new Vector3[0];
        Vector4[] tangentsValue = new Vector4[0];
        Vector2[] uv0 = new Vector2[0];
        Vector2[] uv1 = new Vector2[0];
        Color[] colorsValue = new Color[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        List<MeshTopology> topologies = new List<MeshTopology> { MeshTopology.Triangles };
        Bounds boundsValue;

        public Mesh() { }

        public int vertexCount { get { return positions.Length; } }

        public Bounds bounds { get { return boundsValue; } set { boundsValue = value; } }

        /// A new vertex count resizes the other channels that hold data.
        public Vector3[] vertices
        {
            get { return (Vector3[])positions.Clone(); }
            set
            {
                Vector3[] v = value ?? new Vector3[0];
                if (v.Length != positions.Length)
                {
                    if (normalsValue.Length > 0) Array.Resize(ref normalsValue, v.Length);
                    if (tangentsValue.Length > 0) Array.Resize(ref tangentsValue, v.Length);
                    if (uv0.Length > 0) Array.Resize(ref uv0, v.Length);
                    if (uv1.Length > 0) Array.Resize(ref uv1, v.Length);
                    if (colorsValue.Length > 0) Array.Resize(ref colorsValue, v.Length);
                }
                positions = (Vector3[])v.Clone();
            }
        }

        public Vector3[] normals { get { return (Vector3[])normalsValue.Clone(); } set { SetChannel(ref normalsValue, value, "normals"); } }
        public Vector4[] tangents { get { return (Vector4[])tangentsValue.Clone(); } set { SetChannel(ref tangentsValue, value, "tangents"); } }
        public Vector2[] uv { get { return (Vector2[])uv0.Clone(); } set { SetChannel(ref uv0, value, "uv"); } }
        public Color[] colors { get { return (Color[])colorsValue.Clone(); } set { SetChannel(ref colorsValue, value, "colors"); } }

        void SetChannel<T>(ref T[] channel, T[] value, string channelName)
        {
            if (value == null || value.Length == 0)
            {
                channel = new T[0];
                return;
            }
            if (value.Length != positions.Length)
            {
                Debug.LogError("Mesh." + channelName + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return;
            }
            channel = (T[])value.Clone();
        }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                if (value < 0) return;
                while (subMeshes.Count < value) { subMeshes.Add(new int[0]); topologies.Add(MeshTopology.Triangles); }
                if (subMeshes.Count > value)
                {
                    subMeshes.RemoveRange(value, subMeshes.Count - value);
                    topologies.RemoveRange(value, topologies.Count - value);
                }
            }
        }

        /// All submeshes' triangles one after the other; setting makes a single submesh.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                for (int i = 0; i < subMeshes.Count; i++)
                    if (topologies[i] == MeshTopology.Triangles) all.AddRange(subMeshes[i]);
                return all.ToArray();
            }
            set
            {
                int[] t = value ?? new int[0];
                if (!CheckIndices(t, MeshTopology.Triangles)) return;
                subMeshCount = 1;
                subMeshes[0] = (int[])t.Clone();
                topologies[0] = MeshTopology.Triangles;
                RecalculateBounds();
            }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes.Count)
            {
                Debug.LogError("Failed getting triangles. Submesh index is out of bounds.");
                return new int[0];
            }
            return topologies[submesh] == MeshTopology.Triangles ? (int[])subMeshes[submesh].Clone() : new int[0];
        }

        public void SetTriangles(int[] triangles, int submesh) { SetIndices(triangles, MeshTopology.Triangles, submesh, true); }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            if (submesh < 0 || submesh >= subMeshes.Count)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            int[] t = indices ?? new int[0];
            if (!CheckIndices(t, topology)) return;
            subMeshes[submesh] = (int[])t.Clone();
            topologies[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }

        bool CheckIndices(int[] indices, MeshTopology topology)
        {
            int per = topology == MeshTopology.Triangles ? 3 : topology == MeshTopology.Quads ? 4 : topology == MeshTopology.Lines ? 2 : 1;
            if (indices.Length % per != 0)
            {
                Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of " + per + ".");
                return false;
            }
            foreach (int i in indices)
            {
                if (i < 0 || i >= positions.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + indices.Length + ", VertexCount: " + positions.Length);
                    return false;
                }
            }
            return true;
        }

        /// Removes all vertex data and indices, leaving one empty submesh.
        public void Clear()
        {
            positions = new Vector3[0];
            normalsValue = new Vector3[0];
            tangentsValue = new Vector4[0];
            uv0 = new Vector2[0];
            uv1 = new Vector2[0];
            colorsValue = new Color[0];
            subMeshes = new List<int[]> { new int[0] };
            topologies = new List<MeshTopology> { MeshTopology.Triangles };
            boundsValue = new Bounds();
        }

        /// The stand-in has no GPU buffers; a dynamic mesh behaves like any other.
        public void MarkDynamic() { }

        public void RecalculateBounds()
        {
            if (positions.Length == 0)
            {
                boundsValue = new Bounds();
                return;
            }
            Vector3 min = positions[0], max = positions[0];
            for (int i = 1; i < positions.Length; i++)
            {
                min = Vector3.Min(min, positions[i]);
                max = Vector3.Max(max, positions[i]);
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            boundsValue = b;
        }

        /// Each vertex gets the normalised sum of the area-weighted normals of its triangles.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[positions.Length];
            for (int s = 0; s < subMeshes.Count; s++)
            {
                if (topologies[s] != MeshTopology.Triangles) continue;
                int[] t = subMeshes[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 a = positions[t[i]], b = positions[t[i + 1]], c = positions[t[i + 2]];
                    Vector3 face = Vector3.Cross(b - a, c - a);
                    n[t[i]] += face;
                    n[t[i + 1]] += face;
                    n[t[i + 2]] += face;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normalsValue = n;
        }

        internal void CopyFrom(Mesh source)
        {
            positions = (Vector3[])source.positions.Clone();
            normalsValue = (Vector3[])source.normalsValue.Clone();
            tangentsValue = (Vector4[])source.tangentsValue.Clone();
            uv0 = (Vector2[])source.uv0.Clone();
            uv1 = (Vector2[])source.uv1.Clone();
            colorsValue = (Color[])source.colorsValue.Clone();
            subMeshes = new List<int[]>();
            foreach (int[] t in source.subMeshes) subMeshes.Add((int[])t.Clone());
            topologies = new List<MeshTopology>(source.topologies);
            boundsValue = source.boundsValue;
        }
    }

    /// <summary>How a submesh's indices are read.</summary>
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }
}
