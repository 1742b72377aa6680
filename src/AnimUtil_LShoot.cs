/*
 * Fires one bullet from a chosen pivot when an animation event calls Shoot, aims it at the
 * enclosing tower's current enemy if there is one, and plays every muzzle flash and the fire
 * sound.
 */
using UnityEngine;

public class AnimUtil_LShoot : MonoBehaviour
{
    public Transform[] Pivots;
    public BulletBatch Bullets;
    public ParticleSystem[] PART_MuzzleFlash;
    public AudioSourceRandomizer Sound_Fire;
    public float BulletSize = 0.1f;
    public float BulletSpeed = 10.0f;

    public void Shoot(int id)
    {

        Transform p = Pivots[id];
        Transform tr = Bullets.transform;
        ETower tower = GetComponentInParent<ETower>();
        Enemy enemy = tower != null ? tower.GetEnemy() : null;

        // Position and velocity are converted into the bullet batch's local space, so BulletSpeed
        // scales the pivot's forward direction as that transform sees it.
        Bullets.AddItem(
            tr.InverseTransformPoint(p.position),
            BulletSpeed * tr.InverseTransformDirection(p.forward),
            BulletSize,
            -1.0f,
            -1.0f,
            enemy != null ? enemy.transform : null,
            null
        );

        for (int i = 0; i < PART_MuzzleFlash.Length; i++)
        {
            ParticleSystem flash = PART_MuzzleFlash[i];
            flash.transform.position = p.position;
            flash.Play();
        }

        Sound_Fire.PlayOrNull();
    }
}
