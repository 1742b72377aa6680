/*
 * Spawns physics-driven bone debris, then sinks it and recycles it. CloneBone and NotifyDeath each
 * take a rigidbody from a pool keyed by object name, or create one. They place it and pass it to
 * RegisterSpawn, which applies an impulse and records when sinking should start. Update moves each
 * spawn through settling, easing down toward y = -0.3, and return to the pool. OnDisable returns
 * every spawn at once. Nothing spawns until Initialise supplies a scheduler that reports itself
 * visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoneRenderer : MonoBehaviour
{
    [NonSerialized]
    public SchedDamageBased Scheduler;

    private List<BoneSpawn> boneSpawns = new List<BoneSpawn>();

    public void Initialise(SchedDamageBased scheduler)
    {
        Scheduler = scheduler;
    }
    
    /// <summary>
    /// False until Initialise has run, so no debris is spawned before a scheduler is set.
    /// </summary>
    private bool GetIsVisible()
    {
        return Scheduler != null && Scheduler.IsVisible;
    }

    public void CloneBone(Transform prefab, Vector3 force)
    {
        if (!GetIsVisible())
            return;

        Rigidbody instance = RequireInstance(prefab);

        instance.transform.position = prefab.position;
        instance.transform.rotation = prefab.rotation;
        instance.transform.localScale = prefab.lossyScale * 0.8f;
        
        // The random kick is a unit-sphere point plus up, so its y part lies in 0..2 and never
        // pushes the piece downward; sinking begins 0.5 s after spawn.
        RegisterSpawn(instance, force + (UnityEngine.Random.insideUnitSphere + Vector3.up) * 1f, 0.5f);
    }
    
    public void NotifyDeath(Enemy enemy, Vector3 force)
    {
        if (GetIsVisible())
        {
            DeathBones deathBones = enemy.Bones;

            if (gameObject.activeInHierarchy && deathBones != null)
            {
                deathBones.Emit(enemy.transform.position);
                deathBones.Sound_Create.PlayOrNull();


                for (int i = 0; i < deathBones.Bones.Length; i++)
                {
                    Rigidbody bone = deathBones.Bones[i];
                    Transform boneTransform = deathBones.Transforms[i];
                    Transform source = bone.transform;

                    Rigidbody instance = RequireInstance(bone);

                    // Rebuilds each bone's world pose from its local pose under the matching entry
                    // of Transforms, so Bones and Transforms must have the same length and order.
                    instance.transform.position = boneTransform.TransformPoint(source.localPosition);
                    instance.transform.rotation = boneTransform.rotation * source.localRotation;

                    Vector3 s = Vector3.Scale(boneTransform.lossyScale, source.localScale);
                    // Mirrored parents can give negative scale components; taking absolute values
                    // keeps every axis of the copy's scale positive.
                    instance.transform.localScale = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
                    // Sinking is staggered by index: bone 0 starts at 0.5 s, bone 3 at 0.8 s.
                    RegisterSpawn(instance, force + (UnityEngine.Random.insideUnitSphere + Vector3.up) * 3f, 0.5f + 0.1f * i);
                }
            }

            // When visible the enemy lingers 0.1 s after its debris is spawned; otherwise it is
            // removed at once and no debris appears.
            Destroy(enemy.gameObject, 0.1f);
        }
        else
        {
            Destroy(enemy.gameObject);
        }
    }

    private void RegisterSpawn(Rigidbody instance, Vector3 force, float fallDelay = 0f)
    {
        BoneSpawn spawn = new BoneSpawn
        {
            Rigidbody = instance,
            FallTime = Time.time + fallDelay
        };

        spawn.Rigidbody.AddForceAtPosition(force, spawn.Rigidbody.transform.position, ForceMode.Impulse);

        boneSpawns.Add(spawn);
    }

    public void Update()
    {
        float fadeTime = 0.7f + 5 / (boneSpawns.Count + 5);

        for (int i = 0; i < boneSpawns.Count; i++)
        {
            BoneSpawn spawn = boneSpawns[i];
            float fallTime = spawn.FallTime;

            // Once FallTime passes, the body becomes kinematic and its height is eased toward -0.3
            // over fadeTime, so physics no longer moves it.
            if (Time.time > fallTime)
            {
                spawn.Rigidbody.isKinematic = true;

                Transform spawnTransform = spawn.Rigidbody.transform;
                Vector3 pos = spawnTransform.position;
                pos.y = Mathf.Lerp(pos.y, -0.3f, Easing.StatefulPowerIn(Time.time - fallTime, Time.deltaTime, fadeTime, 3f));
                spawnTransform.position = pos;
            }
            else if (spawn.Rigidbody.IsSleeping())
            {
                // Before falling, a body that has come to rest is frozen in place.
                spawn.Rigidbody.isKinematic = true;
            }

            if (Time.time > spawn.FallTime + fadeTime)
            {
                // Kinematic is cleared before pooling so a reused instance simulates again when
                // next spawned.
                spawn.Rigidbody.isKinematic = false;

                ReturnInstance(spawn.Rigidbody);
                // i-- keeps the loop from skipping the element that shifts into slot i.
                boneSpawns.RemoveAt(i--);
            }
        }
    }

    public void OnDisable()
    {
        for (int i = 0; i < boneSpawns.Count; i++)
        {
            BoneSpawn spawn = boneSpawns[i];
            spawn.Rigidbody.isKinematic = false;

            ReturnInstance(spawn.Rigidbody);

            // Decrementing after each removal makes every pass take slot 0 until the list is
            // empty.
            boneSpawns.RemoveAt(i--);
        }
    }

    /// <summary>
    /// Inactive instances grouped by object name; names must match the prefab's, which both
    /// RequireInstance overloads enforce.
    /// </summary>
    private Dictionary<string, List<Rigidbody>> instancePool = new Dictionary<string, List<Rigidbody>>();

    private Rigidbody TryGetPooled(string name)
    {
        if (instancePool.TryGetValue(name, out var list) && list.Count > 0)
        {
            // Takes the last pooled entry so removal needs no shifting, and reactivates it before
            // use.
            Rigidbody instance = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            instance.gameObject.SetActive(true);
            return instance;
        }

        return null;
    }

    private Rigidbody RequireInstance(Transform prefab)
    {
        Rigidbody instance = TryGetPooled(prefab.name);
        if (instance != null)
            return instance;

        // A transform prefab has no body of its own, so its clone gets its collider enabled and a
        // new Rigidbody; the prefab must carry a Collider or this line throws.
        Transform clone = prefab.Instantiate(this.transform, true, true);
        clone.name = prefab.name;
        Collider collider = clone.GetComponent<Collider>();
        collider.enabled = true;

        return clone.gameObject.AddComponent<Rigidbody>();
    }
    private Rigidbody RequireInstance(Rigidbody prefab)
    {
        Rigidbody instance = TryGetPooled(prefab.name);
        if (instance != null)
            return instance;

        instance = prefab.Instantiate(transform, true, true);
        instance.name = prefab.name;

        return instance;
    }


    /// <summary>
    /// Deactivates the instance and files it under its name, creating the list on first use.
    /// </summary>
    private void ReturnInstance(Rigidbody rigidbody)
    {
        if (!instancePool.TryGetValue(rigidbody.name, out var list))
        {
            instancePool.Add(rigidbody.name, list = new List<Rigidbody>());
        }

        list.Add(rigidbody);
        rigidbody.gameObject.SetActive(false);
    }

    public class BoneSpawn
    {
        public Rigidbody Rigidbody;
        public float FallTime;
    }
}
