/*
 * Feeds the MeshFilter's shared mesh to the UI as Graphic geometry, tinting each vertex with the
 * graphic colour and texturing it with Texture.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

public class UIMeshRenderer : Graphic{
    private MeshFilter filter;
    public Texture Texture;

    public override Texture mainTexture{get{return Texture;}}

    protected override void OnPopulateMesh(VertexHelper vh){
        vh.Clear();

        // Looked up on first use, then cached.
        if (filter == null)
            filter = GetComponent<MeshFilter>();

        var mesh = filter.sharedMesh;

        if (mesh == null) return;

        var vertices = mesh.vertices;
        var uvs = mesh.uv;

        for (int i = 0; i < vertices.Length; i++){
            _vertices.Add(new UIVertex(){
                position = vertices[i],
                color = this.color,
                uv0 = uvs[i]
            });
        }

        var indices = mesh.triangles;
        for (int i = 0; i < indices.Length; i++)
            _indices.Add(indices[i]);
        
        // Static buffers shared by all instances are cleared after each call, so the next call
        // starts empty.
        vh.AddUIVertexStream(_vertices, _indices);

        _vertices.Clear();
        _indices.Clear();
    }

    static List<UIVertex> _vertices = new List<UIVertex>();
    static List<int> _indices = new List<int>();
}
