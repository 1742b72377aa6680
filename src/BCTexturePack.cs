/*
 * Serializable edit-mode data for a texture atlas: node bindings with their renderers' meshes and
 * materials, atlas entries pairing textures with rects, and an atlas size.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class BCTexturePack : MonoBehaviour
{
    public const float Scale = 50f;

    public Material BlitMaterial;

    public Material SharedMaterial;

    /// <summary>
    /// Inspector toggles; nothing in this class reacts to them.
    /// </summary>
    public bool Prepare, Process, Unprocess;

    public Material[] ExcludeMaterials;

    public List<NodeBinding> Nodes = new List<NodeBinding>();

    public List<PackData> Atlas;
    private Texture2D AtlasTexture;

    public int Size = 1024;

    [System.Serializable]
    public struct NodeBinding
    {
        public BCNode Node;
        public MeshRenderer[] Renderers;
        public Mesh[] OriginalMeshes;
        public MaterialSet[] OriginalMaterials;

        [System.Serializable]
        public struct MaterialSet
        {
            public Material[] Materials;
        }
    }

    [System.Serializable]
    public struct PackData
    {
        public Texture2D Texture;
        public Rect Rect;
    }
}
