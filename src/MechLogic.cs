/*
 * Grows a mech with a level value and animates its artillery missiles. SetLevelF maps the level to
 * a growth fraction that pulls the mech back and shrinks it at low levels. Shoot spawns a missile
 * copy at a barrel and records its launch data. Update then moves each missile along a curve that
 * blends into a globe explosion point over MissileDuration seconds, spawns the explosion there,
 * detaches the trail particles to fade, and destroys the missile. Disabling destroys all missiles
 * still in flight.
 */
using System.Collections.Generic;
using UnityEngine;

public class MechLogic : MonoBehaviour
{
    public class ItemInstance
    {
        public Transform Transform;
        public Vector3 FirePosition;
        public Vector3 FireForward;
        public float CreateTime;
    }

    private const float MissileDuration = 0.9f;

    public float LevelFactor = 3;
    public float MoveFactor = 5;
    public float ScaleFactor = 5;

    private Vector3 startPosition, startScale;
    public const float StartLevel = 13;

    public SGlobe Globe;

    public Transform MissilePrefab;

    public Transform[] ExplosionPoints { get { return Globe.ExplosionPoints; } }

    public Transform[] Barrels;

    public Transform[] TargetPoints;

    public Animator Animator;

    public AudioSourceRandomizer Sound_Stomp, Sound_Reload, Sound_ArtilleryShoot;
    

    List<ItemInstance> missiles = new List<ItemInstance>();
    

    // Use this for initialization
	public void Awake () {
        startPosition = transform.localPosition;
        startScale = transform.localScale;
        // Hides the template missile itself in the scene.
        MissilePrefab.gameObject.SetActive(false);
    }

    public void OnDisable()
    {
        // The index steps back after each removal so no entry is skipped, leaving the list empty.
        for (int i = 0; i < missiles.Count; i++)
        {
            var item = missiles[i];
            Destroy(item.Transform.gameObject);

            missiles.RemoveAt(i--);
        }
    }

    public void SetLevelF(float level)
    {
        // growth = level/(level+LevelFactor); level 3 with factor 3 gives 0.5, which places the
        // mech 2.5 units back at 0.6 scale. Negative levels clamp to growth 0.
        float growth = level < 0 ? 0 : level / ( level + LevelFactor );
        // At growth 1 the mech sits at its start position, and lower levels pull it back along its
        // own forward by up to MoveFactor.
        transform.localPosition = startPosition + (transform.forward * MoveFactor * (growth- 1));
        // Scale runs from 1/ScaleFactor at growth 0 to the start scale at growth 1, e.g. 0.2 to 1
        // with factor 5.
        transform.localScale = startScale * Mathf.Lerp(1f/ScaleFactor, 1, growth);

    }


    // Update is called once per frame
    public void Update () {

        if (Globe == null)
        {
            return;
        }

        for (int i = 0; i < missiles.Count; i++)
        {
            var item = missiles[i];

            // The index comes from the launch time, so each missile keeps the same target on every
            // frame.
            int eid = item.CreateTime.GetHashCode() % ExplosionPoints.Length;
            Transform explosionPoint = ExplosionPoints[eid];

            float airtime = Time.time - item.CreateTime;
            float factor = airtime / MissileDuration;
            item.Transform.position = GetMissilePositionAt(item, explosionPoint, airtime);
            // Aims at the point 0.05 s further along the same path, so the missile faces its
            // direction of travel.
            item.Transform.LookAt(GetMissilePositionAt(item, explosionPoint, airtime + 0.05f));
            // Shrinks from the mech's current scale toward 30% of its start scale over the flight.
            item.Transform.localScale = Vector3.Lerp(transform.localScale, startScale * 0.3f, factor);

            if (factor >= 1) {
                Globe.CreateExplosion(explosionPoint.position, explosionPoint.rotation);

                // The trail is reparented to the mech with emission off and destroyed after 0.3 s,
                // so its existing particles outlive the missile.
                var ps = item.Transform.GetComponentInChildren<ParticleSystem>();
                var emission = ps.emission;
                emission.enabled = false;
                ps.transform.SetParent(transform);
                Destroy(ps.gameObject, 0.3f);

                Destroy(item.Transform.gameObject);
                missiles.RemoveAt(i--);

            }
        }
	}

    private Vector3 GetMissilePositionAt(ItemInstance missile, Transform explosionPoint, float airtime)
    {
        float factor = airtime / MissileDuration;

        // A free-flight point (barrel forward at 12 per second, world-forward drift, upward arc)
        // is blended toward the explosion point by flight progress; at 0.45 s it is halfway
        // between them, and at 0.9 s it sits on the target.
        return Vector3.LerpUnclamped(
            missile.FirePosition + missile.FireForward * airtime * 12 + Vector3.forward * airtime * airtime * 10 +  Vector3.up * factor * factor * 3,   
            explosionPoint.position,
            factor);
    }

    public void NotifyHit()
    {
        Animator.Play("Hit", 1);
    }

    public void Shoot(int barrelId)
    {
        var barrel = Barrels[barrelId];
        // The copy is parented beside the mech and given the mech's current scale, so shots match
        // its growth.
        var missile = UnityExt.Instantiate(MissilePrefab, transform.parent, true);
        missile.position = barrel.position;
        missile.rotation = barrel.rotation;
        missile.localScale = transform.localScale;

        missiles.Add(new ItemInstance() {
            Transform = missile,
            FirePosition = barrel.position,
            FireForward = barrel.transform.forward,
            CreateTime = Time.time
        });
        Sound_ArtilleryShoot.PlayOrNull();
    }

    public void PlayStomp()
    {
        Sound_Stomp.PlayOrNull();
    }

    public void PlayReload()
    {
        Sound_Reload.PlayOrNull();
    }
}
