/*
 * Draws in-flight bullets as camera-facing ribbon strips that curve from a launch point toward a
 * target, and fires impact effects when each one lands. AddItem records a shot with start
 * position, velocity, duration and target. LateUpdate fires impact effects once per shot in
 * arrival order, drops shots 0.2 s after impact, then rebuilds the mesh. GetItemPosition defines
 * the flight path and is also used by BulletSprites to place a sprite on each ribbon. All item
 * positions are in this object's local space.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class BulletBatch : MonoBehaviour
{
    private bool dirty;

    public SGlobe Globe;
    public BulletDecal Decal;
    public BulletSprites Sprites;
    public ParticleSystem[] PART_MuzzleFlash;
    public ParticleSystem[] Splats;

    public ParticleSystem BloodSplats;
    public BulletDecal BloodDecal;

    public Transform[] Targets;

    public float StretchFactor;

    public float PostStretchFactor;
    public float PreStretchFactor = 0.1f;
    public float SwingFactor = 1;
    public int Segments = 2;

    private List<Instance> items = new List<Instance>();

    public float End_ShakeIntensity = 0.1f;

    public List<Instance> Items => items;

    /// <summary>
    /// With no explicit targets the mech's target points are used; Globe is read here, so it must
    /// be set when Targets is empty.
    /// </summary>
    public Transform[] UseTargets => Targets.Length == 0 && Globe.Mech != null ? Globe.Mech.TargetPoints : Targets;
    public MechLogic TargetMech => Globe != null ? Globe.Mech : null;

    public void AddItem(Vector3 pos, Vector3 dir, float size, float time = -1, float dur = -1, Transform target = null, ETower overrideTower = null)
    {
        if (time < 0) time = Time.time;
        if (target == null)
        {
            // A target is picked from the x coordinate; with no targets at all it stays null and
            // the shot aims at the local origin.
            int id = GetTargetId(pos);
            target = id < UseTargets.Length ? UseTargets[id] : null;
        }

        if (dur == -1)
        {
            Vector3 targetPos = GetTargetPosition(target);
            // Duration is distance over speed, taken before SwingFactor scales the stored
            // direction: a target 10 units away with a dir of length 20 gives 0.5 s.
            dur = (pos - targetPos).magnitude / dir.magnitude;
        }

        items.Add(new Instance
        {
            Position = pos,
            Direction = dir * SwingFactor,
            TimeAdded = time,
            Duration = dur,
            Size = size,
            Target = target,
        });
        dirty = true;

        // pos is local, so it is converted to world space for the muzzle flash.
        PlayAt(PART_MuzzleFlash, transform.TransformPoint(pos));
    }

    public int GetTargetId(Vector3 pos)
    {
        Transform[] targets = UseTargets;
        if (targets == null || targets.Length == 0)
            return 0;

        // The float's hash makes the choice repeatable for the same x.
        return Mathf.Abs(pos.x.GetHashCode()) % targets.Length;
    }

    public Vector3 GetTargetPosition(Transform target)
    {
        if (target == null)
            return Vector3.zero;

        // Converted into this object's local space to match item positions.
        return transform.InverseTransformPoint(target.position);
    }

    public void LateUpdate()
    {
        bool playEffects = true;

        // Counts leading items whose flight has ended; the scan stops at the first one still
        // flying, so a later shot that lands sooner waits for the ones before it.
        int expireC = 0;
        for (; expireC < items.Count; expireC++)
        {
            Instance item = items[expireC];
            if (Time.time < item.TimeAdded + item.Duration)
                break;
        }

        // impactedC counts items whose impact effects already fired, so each impact triggers once.
        while (impactedC < expireC)
        {
            Instance item = items[impactedC];
            Vector3 target = GetTargetPosition(item.Target);
            // Elapsed equal to Duration puts the impact point exactly on the target.
            Vector3 collide = GetItemPosition(item, item.Duration, target);
            bool play = playEffects;

            // Blood effects replace the plain splats and decal whenever BloodSplats is set.
            if (BloodSplats != null)
            {
                if (play)
                    PlayAt(BloodSplats, transform.TransformPoint(collide));
                if (BloodDecal != null)
                    BloodDecal.AddItem(collide);
            }
            else
            {
                if (play)
                {
                    for (int i = 0; i < Splats.Length; i++)
                    {
                        ParticleSystem splats = Splats[i];
                        splats.transform.position = transform.TransformPoint(collide).XZ().Y(0.1f);
                        splats.Emit(5);
                    }
                }

                if (Decal != null)
                    Decal.AddItem(collide);
            }
            
            Singleton<Scene>.Instance.CameraManager.Shake(End_ShakeIntensity, 0.2f);

            if (TargetMech != null)
                TargetMech.NotifyHit();

            impactedC++;
        }

        if (impactedC > 0)
        {
            // Landed items stay 0.2 s longer so their ribbon remains drawn at the target; this
            // prefix is never longer than the impacted one, so impactedC stays non-negative.
            int removeC = 0;
            for (; removeC < items.Count; removeC++)
            {
                Instance item = items[removeC];
                if (Time.time < item.TimeAdded + item.Duration + 0.2f)
                    break;
            }

            if (removeC > 0)
                items.RemoveRange(0, removeC);

            // Keeps impactedC counting only impacted items that are still in the list.
            impactedC -= removeC;
        }

        dirty = true;
        // Sprites update only when the ribbon mesh was rebuilt; with the main camera disabled
        // neither mesh changes.
        if (dirty && UpdateMesh())
        {
            if (Sprites != null)
                Sprites.UpdateMesh(this);

            dirty = false;
        }
    }

    private void PlayAt(ParticleSystem[] particles, Vector3 pos)
    {
        for (int i = 0; i < particles.Length; i++)
        {
            PlayAt(particles[i], pos);
        }
    }

    private void PlayAt(ParticleSystem particles, Vector3 pos)
    {
        particles.transform.position = pos;
        particles.Play();
    }

    private int impactedC;

    /// <summary>
    /// Ribbon buffers: each item owns Segments * 2 vertices and Segments - 1 quads of six indices.
    /// </summary>
    private Vector3[] vertices;
    private Vector2[] uvs;
    private static int[] _quadInds = new int[]
    {
        0, 2, 1,
        1, 2, 3,
    };
    private int[] indices;

    private int oldItemC;

    /// <summary>
    /// Static scratch for path samples, shared by all batches and grown to the largest Segments
    /// seen.
    /// </summary>
    private static Vector3[] pathPoints;
    private static Vector3[] tmpArray2;
    public bool UpdateMesh()
    {
        Camera cam = Singleton<Scene>.Instance.CameraManager.MainCamera;
        if (!cam.enabled)
        {
            return false; // no matter how many times you try, mesh culling is horrible.
        }

        // Stretching quads:
        if (pathPoints == null || pathPoints.Length < Segments)
        {
            pathPoints = new Vector3[Segments];
        }
        if (tmpArray2 == null || tmpArray2.Length < Segments)
        {
            tmpArray2 = new Vector3[Segments];
        }
        // Reallocating with ten spare items avoids growing on every shot; resetting oldItemC
        // forces every index entry to be rewritten below.
        if (vertices == null || vertices.Length < items.Count * (Segments * 2))
        {
            int capacity = items.Count + 10;

            vertices = new Vector3[capacity * (Segments * 2)];
            uvs = new Vector2[capacity * (Segments * 2)];
            indices = new int[capacity * _quadInds.Length * (Segments - 1)];
            oldItemC = 0;
            for (int i = 0; i < capacity; i++)
            {
                int ind = i * (Segments * 2);
                for (int s = 0; s < Segments; s++)
                {
                    for (int y = 0; y < 2; y++)
                    {
                        // u runs from 0 to 1 along the ribbon and v is 0 or 1 across it.
                        uvs[ind + s * 2 + y] = new Vector2(s / (float)(Segments-1), y);
                    }
                }
            }
        }

        bool needInd = oldItemC != items.Count;
        // Wires index entries for items beyond those already set. With Segments = 3, item 1 starts
        // at vertex 6 and gets triangles 6,8,7 and 7,8,9, then 8,10,9 and 9,10,11.
        while (oldItemC < items.Count)
        {
            int ind = oldItemC * _quadInds.Length * (Segments - 1);
            int vertInd = oldItemC * (Segments * 2);
            for (int s = 1; s < Segments; s++)
            {
                for (int j = 0; j < _quadInds.Length; j++)
                {
                    indices[ind + j] = vertInd + _quadInds[j] + (s - 1) * 2;
                }

                ind += _quadInds.Length;
            }
            oldItemC++;
        }

        while (oldItemC > items.Count)
        {
            int ind = (oldItemC - 1) * _quadInds.Length * (Segments - 1);
            // Zeroing from the dropped item to the array's end turns its triangles and all later
            // ones into degenerate ones on vertex 0, so stale vertices are not drawn.
            for (int s = ind; s < indices.Length; s++)
            {
                indices[s] = 0;
            }

            oldItemC--;
        }


        Transform cameraTransform = cam.transform;
        Vector3 camPos = transform.InverseTransformPoint(cameraTransform.position);

        for (int i = 0; i < items.Count; i++)
        {
            int ind = i * (Segments * 2);
            Instance item = items[i];

            float timePassed = Time.time - item.TimeAdded;
            Vector3 target = GetTargetPosition(item.Target);

            // Samples the path from PreStretchFactor seconds before to PostStretchFactor seconds
            // after the current flight time, which sets the streak's length.
            float startDt = timePassed - PreStretchFactor;
            float endDt = timePassed + PostStretchFactor;

            for (int s = 0; s < Segments; s++)
            {
                pathPoints[s] = GetItemPosition(item, Mathf.Lerp(startDt, endDt, s / (float)(Segments - 1)), target);
            }
            for (int s = 0; s < Segments; s++)
            {
                Vector3 basis1 = pathPoints[Mathf.Max(s - 1, 0)];
                Vector3 basis2 = pathPoints[Mathf.Min(s + 1, Segments - 1)];

                // Width runs across both the local direction of travel and the line to the camera,
                // so each strip faces the view; end samples use themselves as their missing
                // neighbour.
                Vector3 axisZ = Vector3.Cross(basis2 - camPos, basis2 - basis1).normalized;

                for (int y = 0; y < 2; y++)
                {
                    int vertInd = ind + s * 2 + y;
                    vertices[vertInd] = pathPoints[s] + axisZ * ((0.5f - y) * item.Size);
                }
            }
        }

        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter.sharedMesh == null)
        {
            filter.sharedMesh = new Mesh { name = "Bullets" };
            filter.sharedMesh.MarkDynamic();
        }

        Mesh mesh = filter.sharedMesh;
        // The vertex count only differs after reallocation, which needs a full rebuild; otherwise
        // positions are uploaded, plus triangles when the item count changed.
        if (mesh.vertexCount != vertices.Length)
        {
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.uv = uvs;
            mesh.triangles = indices;
            // Bounds are fixed at a 100-unit cube around the origin rather than recomputed from
            // vertices.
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

    public Vector3 GetItemPosition(Instance item, float elapsed, Vector3 target)
    {
        // Blends straight travel along Direction, capped at Duration, with a straight line to the
        // target, weighting the target side by the square root of progress: at a quarter of the
        // duration the weight is 0.5, and at the end the point is exactly the target. Negative
        // elapsed gives the start position.
        float ratio = Mathf.Clamp01(elapsed / item.Duration);
        return Vector3.Lerp(item.Position + item.Direction * Mathf.Clamp(elapsed, 0, item.Duration), Vector3.Lerp(item.Position, target, ratio), Mathf.Sqrt(ratio));
    }

    /// <summary>
    /// One shot: local start, velocity per second, start time, flight seconds, ribbon width and
    /// target.
    /// </summary>
    public struct Instance
    {
        public Vector3 Position;
        public Vector3 Direction;
        public float TimeAdded;
        public float Duration;
        public float Size;
        public Transform Target;
    }
}
