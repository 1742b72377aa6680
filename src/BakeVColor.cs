/*
 * Editor context-menu action. For each listed renderer whose material colour is not white, it
 * copies the mesh into a new one with that colour written to every vertex and assigns the copy to
 * the renderer's filter. Renderers share copies only within one run.
 */
using System.Collections.Generic;
using UnityEngine;

public class BakeVColor : MonoBehaviour
{
    [System.Serializable]
    public class Bake
    {
        public Color Color;
        public Mesh Source;
        public Mesh Mesh;
    }

    public MeshRenderer[] MeshRenderers;

    [ContextMenu("Bake VColor")]
    public void BakeColor()
    {
        // Holds only the bakes made in this call, so a later run builds fresh meshes.
        List<Bake> bakes = new List<Bake>();
        for (int i = 0; i < MeshRenderers.Length; i++)
        {
            MeshRenderer rend = MeshRenderers[i];
            Color col = rend.sharedMaterial.color;
            // White-coloured renderers keep their current mesh.
            if (col == Color.white)
                continue;

            MeshFilter filter = rend.GetComponent<MeshFilter>();
            Mesh source = filter.sharedMesh;
            Mesh mesh = null;
            // Reuse is keyed on colour and source mesh, so renderers share a bake only when both
            // match.
            for (int j = 0; j < bakes.Count; j++)
                if (bakes[j].Color == col && bakes[j].Source == source)
                    mesh = bakes[j].Mesh;

            if (mesh == null)
            {
                mesh = new Mesh { name = $"{source.name} {col}" };
                mesh.vertices = source.vertices;
                mesh.normals = source.normals;
                mesh.tangents = source.tangents;
                mesh.uv = source.uv;
                // One colour per vertex, matching the copied vertex count.
                Color[] colors = new Color[mesh.vertices.Length];
                for (int j = 0; j < colors.Length; j++)
                    colors[j] = col;
                mesh.colors = colors;
                // The sub-mesh count is set before the triangles so that each sub-mesh index
                // exists when it is filled.
                mesh.subMeshCount = source.subMeshCount;
                for (int j = 0; j < source.subMeshCount; j++)
                    mesh.SetTriangles(source.GetTriangles(j), j);

                bakes.Add(new Bake
                {
                    Color = col,
                    Source = source,
                    Mesh  = mesh
                });
            }

            filter.sharedMesh = mesh;
        }
    }
}
