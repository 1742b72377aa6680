/*
 * Keeps a list of timed impact marks and draws them as one quad mesh, each quad lying across the
 * direction from the local origin to its point. AddItem appends a mark and flags a rebuild.
 * LateUpdate rebuilds only when flagged or after 25 s without a rebuild, and expired marks are
 * dropped only during those rebuilds. Marks share one Duration and are appended in time order, so
 * expired ones form the front of the list.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class BulletDecal : MonoBehaviour
{
    public AudioSourceRandomizer Sound_Create;
    public float Size = 0.15f;
    public float Duration = 5f;
    private List<Instance> items = new List<Instance>();

    private float lastUpdateTime;

    public void AddItem(Vector3 pos)
    {
        // Each mark gets a random size between Size and twice Size.
        items.Add(new Instance
        {
            Position = pos,
            TimeAdded = Time.time,
            Size = Size * (Random.value + 1f)
        });
        // -1 is the flag LateUpdate checks to rebuild on the next frame.
        lastUpdateTime = -1;

        if (Sound_Create != null)
            Sound_Create.Play();
    }

    public void LateUpdate()
    {
        bool dirty = true;
        if (lastUpdateTime == -1 || Time.time > lastUpdateTime + 25)
        {
            // The front prefix is the expired set because every mark ages by the same Duration.
            int expireC = 0;
            for (; expireC < items.Count; expireC++)
            {
                Instance item = items[expireC];
                if (Time.time < item.TimeAdded + Duration)
                    break;
            }

            if (expireC > 0)
                items.RemoveRange(0, expireC);

            if (dirty)
            {
                UpdateMesh();
                lastUpdateTime = Time.time;
            }
        }
    }

    private Vector3[] vertices;
    private Color[] colors;
    private Vector2[] uvs;
    private static int[] _quadInds = new int[]
    {
        0, 2, 1,
        1, 2, 3,
    };
    private int[] indices;

    private int oldItemC;

    public void UpdateMesh()
    {
        if (vertices == null || vertices.Length < items.Count * 4)
        {
            // Keeps at least ten spare quads; resetting oldItemC makes every index entry be
            // rewritten.
            int capacity = Mathf.Max(10, items.Count + 10);

            vertices = new Vector3[capacity * 4];
            colors = new Color[capacity * 4];
            uvs = new Vector2[capacity * 4];
            indices = new int[capacity * _quadInds.Length];
            oldItemC = 0;
            for (int i = 0; i < capacity; i++)
            {
                int ind = i * 4;
                for (int y = 0; y < 2; y++)
                {
                    for (int x = 0; x < 2; x++)
                    {
                        // Quad vertices are laid out as x + y * 2, so corners (0,0), (1,0), (0,1),
                        // (1,1) fill slots 0 to 3.
                        uvs[ind + x + y * 2] = new Vector2(x, y);
                    }
                }
            }
        }

        bool changeInds = oldItemC != items.Count;

        // Wires each new quad: mark 2 uses vertices 8 to 11 and triangles 8,10,9 and 9,10,11.
        while (oldItemC < items.Count)
        {
            int ind = oldItemC * _quadInds.Length;
            int vertInd = oldItemC * 4;
            for (int j = 0; j < _quadInds.Length; j++)
            {
                indices[ind + j] = vertInd + _quadInds[j];
            }
            oldItemC++;
        }

        // Quads no longer in use collapse onto vertex 0 and draw nothing.
        while (oldItemC > items.Count)
        {
            int ind = (oldItemC - 1) * _quadInds.Length;
            for (int j = 0; j < _quadInds.Length; j++)
            {
                indices[ind + j] = 0;
            }
            oldItemC--;
        }

        for (int i = 0; i < items.Count; i++)
        {
            Instance item = items[i];
            int ind = i * 4;

            Vector3 position = item.Position;
            // The quad's normal is the direction from the local origin, so marks lie tangent to a
            // sphere around it; its edge axes come from crossing with the x axis.
            Vector3 back = position.normalized;
            Vector3 axisY = Vector3.Cross(Vector3.right, back).normalized;
            Vector3 axisX = Vector3.Cross(back, axisY);

            // The red channel cycles with the add time every 20 s: a mark added at 45 s gets 0.25.
            float color = (item.TimeAdded / 20) % 1;

            for (int y = 0; y < 2; y++)
            {
                for (int x = 0; x < 2; x++)
                {
                    int vertInd = ind + x + y * 2;
                    vertices[vertInd] = position + axisX * ((x - 0.5f) * item.Size) + axisY * ((y - 0.5f) * item.Size);
                    colors[vertInd] = new Color(color, 1, 1, 1);
                }
            }
        }

        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter.sharedMesh == null)
        {
            filter.sharedMesh = new Mesh { name = "Decals" };
            filter.sharedMesh.MarkDynamic();
        }

        Mesh mesh = filter.sharedMesh;
        // A differing vertex count means the buffers were reallocated, so the mesh is rebuilt
        // fully.
        if (mesh.vertexCount != vertices.Length)
        {
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.colors = colors;
            mesh.uv = uvs;
            mesh.triangles = indices;
            mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 100);
        }
        else
        {
            mesh.vertices = vertices;
            mesh.colors = colors;
            if (changeInds)
                mesh.triangles = indices;
        }
    }

    public struct Instance
    {
        public Vector3 Position;
        public float TimeAdded;
        public float Size;
    }
}
