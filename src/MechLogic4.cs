/*
 * Walks a mech along a path and flies its missiles freely for two seconds before destroying them.
 * A walker is created whenever the current one is invalid, including on the first Update, placed a
 * random distance up to 100 along the path, then advanced by Speed per second and applied to the
 * transform. Shoot spawns a barrel-aligned missile whose position follows a curve bent by an
 * offset taken from its instance id.
 */
using UnityEngine;
using System.Collections.Generic;

public class MechLogic4 : MonoBehaviour
{
    public Transform MissilePrefab;

    public Transform[] Barrels;

    public Animator Animator;

    public float Speed = 2;
    public Pathing Pathing;

    private Pathing.Walker walker;

    private class ItemInstance {
        public Transform Transform;
        public Vector3 FirePosition;
        public Vector3 FireDirection;
        public float CreateTime;
    }

    List<ItemInstance> missiles = new List<ItemInstance>();


    // Update is called once per frame
    public void Update()
    {
        if (!walker.IsValid) {
            walker = this.Pathing.BeginWalker();
            walker.MoveForward(Random.Range(0f, 100f));
        }

        walker.MoveForward(Time.deltaTime*Speed);
        walker.PushToTransform(transform, 0.5f);
        
        for (int i = 0; i < missiles.Count; i++)
        {
            var item = missiles[i];
            
            float airtime = Time.time - item.CreateTime;
            // Missiles live two seconds: factor reaches 1 at airtime 2.
            float factor = airtime / 2;
            item.Transform.position = GetPosition(item, airtime);
            item.Transform.LookAt(GetPosition(item, airtime + 0.1f));

            if (factor >= 1)
            {
                Destroy(item.Transform.gameObject);
                missiles.RemoveAt(i--);
            }
        }
    }

    Vector3 GetPosition(ItemInstance missile, float airtime) {
        int id = missile.Transform.GetInstanceID();
        // A per-missile bend from the instance id; id 7 gives a right offset of 0.8 and forward
        // 1/3, plus a fixed 0.3 up.
        Vector3 rnd = Vector3.up * 0.3f + Vector3.right * (id % 5) / 2.5f + Vector3.forward * (id % 6) / 3f;
        // Travels along the fire direction at 6 per second, while the bend adds a term that grows
        // with airtime squared.
        return missile.FirePosition + (missile.FireDirection +  rnd * airtime / 2) * airtime * 6;
    }

    public void NotifyHit()
    {
        Animator.Play("Hit", 1);
    }

    public void Shoot(int barrelId)
    {
        var barrel = Barrels[barrelId];
        var missile = UnityExt.Instantiate(MissilePrefab, transform.parent, true);
        missile.position = barrel.position;
        missile.rotation = barrel.rotation;
        missile.localScale = transform.localScale;

        missiles.Add(new ItemInstance() {
            Transform = missile,
            FirePosition = barrel.position,
            FireDirection = barrel.forward,
            CreateTime = Time.time
        });
    }

    public void PlayStomp()
    {

    }

    public void PlayReload()
    {
    }

}
