/*
 * Draws a camera-facing square at the head of each bullet in a BulletBatch. It reads the batch's
 * item list and its path and target helpers, so sprites follow the same flight as the ribbons.
 * BulletBatch calls UpdateMesh after its own mesh was rebuilt. Quad buffers grow with spare room,
 * and unused quads collapse onto vertex 0.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class BulletSprites : MonoBehaviour
{
    public float Size = 0.15f;
    public float TOffset = -0.01f;

    public bool UpdateMesh(BulletBatch batch)
    {
        Camera cam = Singleton<Scene>.Instance.CameraManager.MainCamera;
        if (!cam.enabled)
        {
            return false; // no matter how many times you try, mesh culling is horrible.
        }

        var items = batch.Items;

        // Grows with ten spare quads; resetting oldItemC forces every index entry to be rewritten.
        if (vertices == null || vertices.Length < items.Count * 4)
        {
            int capacity = Mathf.Max(10, items.Count + 10);

            vertices = new Vector3[capacity * 4];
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
                        uvs[ind + x + y * 2] = new Vector2(x, y);
                    }
                }
            }
        }

        bool needInd = oldItemC != items.Count;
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

        // Dropped quads become degenerate triangles on vertex 0.
        while (oldItemC > items.Count)
        {
            int ind = (oldItemC - 1) * _quadInds.Length;
            for (int j = 0; j < _quadInds.Length; j++)
            {
                indices[ind + j] = 0;
            }
            oldItemC--;
        }

        Transform cameraTransform = cam.transform;
        Vector3 camUp = cameraTransform.up;
        Vector3 camRight = cameraTransform.right;

        for (int i = 0; i < items.Count; i++)
        {
            BulletBatch.Instance item = items[i];
            int ind = i * 4;

            float timePassed = Time.time - item.TimeAdded;
            Vector3 target = batch.GetTargetPosition(item.Target);
            // TOffset shifts the sample in time; the default -0.01 places the sprite 10 ms earlier
            // along the path.
            Vector3 position = batch.GetItemPosition(item, timePassed + TOffset, target);

            for (int y = 0; y < 2; y++)
            {
                for (int x = 0; x < 2; x++)
                {
                    int vertInd = ind + x + y * 2;
                    // Corners are offset along the camera's up and right axes, so the square faces
                    // the view; its side length comes from the batch item's Size.
                    vertices[vertInd] = position + camUp * ((y - 0.5f) * item.Size) + camRight * ((x - 0.5f) * item.Size);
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
        // Full rebuild only after reallocation; otherwise positions are uploaded, plus triangles
        // when the count changed.
        if (mesh.vertexCount != vertices.Length)
        {
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.uv = uvs;
            mesh.triangles = indices;
            mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 100);
        }
        else
        {
            mesh.vertices = vertices;
            if (needInd)
                mesh.triangles = indices;
        }

        return true;
    }

    private Vector3[] vertices;
    private Vector2[] uvs;
    private static int[] _quadInds = new int[]
    {
        0, 2, 1,
        1, 2, 3,
    };
    private int[] indices;

    private int oldItemC;
}
