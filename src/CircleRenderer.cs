/*
 * Builds a ring mesh in the MeshFilter's shared mesh. Each of the SegmentCount spokes gets an
 * inner and an outer vertex, and neighbouring spokes are joined into quads that wrap round to the
 * first spoke. The radii come from the fields and are widened by half a RectTransform's width when
 * there is one. Texture coordinates follow TexcoordMode. UpdateMesh runs from the context menu.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CircleRenderer : MonoBehaviour
{
    public float OuterRadius = 1;

    public float InnerRadius;

    public bool InvertInner;

    public int SegmentCount = 12;

    public enum TexcoordModes
    {
        RadialIn,
        RadialOut,
        Planar
    }

    public TexcoordModes TexcoordMode;

    public bool UseShader;

    [ContextMenu("Update Mesh")]
    public void UpdateMesh()
    {
        List<Vector3> v = new List<Vector3>();
        List<Vector3> n = new List<Vector3>();
        List<Vector2> u = new List<Vector2>();
        List<int> t = new List<int>();

        // Outer Radius
        float OuterRadius = this.OuterRadius;
        // On a RectTransform half the rect width is added, so OuterRadius 1 on a rect 100 wide
        // gives 51.
        if (base.transform is RectTransform)
        {
            RectTransform rt = (RectTransform)base.transform;
            OuterRadius += rt.rect.width / 2;
        }
        
        // Inner 
        float InnerRadius = Mathf.Clamp(InvertInner ? OuterRadius - this.InnerRadius : this.InnerRadius, 0, OuterRadius);

        for (int i = 0; i < SegmentCount; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                float a = i * Mathf.PI * 2 / SegmentCount;
                // Sine for x and cosine for y put spoke 0 at the top and step clockwise: a quarter
                // turn lands at (1, 0).
                Vector3 p = new Vector3(Mathf.Sin(a), Mathf.Cos(a), 0);
                // With UseShader every vertex sits at the origin, so only the normals and UVs
                // carry the layout.
                Vector3 vert = p * (UseShader ? 0 : j == 1 ? OuterRadius : InnerRadius);

                n.Add(p);

                switch (TexcoordMode)
                {
                    case TexcoordModes.RadialIn:
                        u.Add(new Vector2((float)i / SegmentCount, j));
                        break;
                    case TexcoordModes.RadialOut:
                        u.Add(new Vector2((float)i / SegmentCount, 1-j));
                        break;
                    case TexcoordModes.Planar:
                        u.Add(new Vector2(0.5f + 0.5f * vert.x / OuterRadius, 0.5f + 0.5f * vert.y / OuterRadius));
                        break;
                }

                v.Add(vert);
            }

            for (int k = 0; k < _quadInds.Length; k++)
            {
                // Even indices are inner vertices and odd ones are outer. The modulo closes the
                // ring: with 12 segments, spoke 11 gives 22, 23, 0, 23, 1, 0.
                t.Add((i * 2 + _quadInds[k]) % (SegmentCount * 2));
            }
        }

        MeshFilter mf = GetComponent<MeshFilter>();
        // The existing shared mesh is cleared and refilled, so any other MeshFilter sharing that
        // mesh changes too.
        if (mf.sharedMesh == null)
        {
            mf.sharedMesh = new Mesh { name = "Circle" };
        }

        Mesh mesh = mf.sharedMesh;
        mesh.Clear();

        mesh.vertices = v.ToArray();
        mesh.normals = n.ToArray();
        mesh.uv = u.ToArray();
        mesh.triangles = t.ToArray();
    }

    private static readonly int[] _quadInds = new int[] { 0, 1, 2, 1, 3, 2 };
}
