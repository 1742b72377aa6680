/*
 * Turns collisions of this object's particle system into hit effects: each contact point emits
 * five hit particles and, when Decals is set, leaves a decal there.
 */
using UnityEngine;

public class BulletHit : MonoBehaviour
{
    private ParticleCollisionEvent[] collisionEvents;
    private ParticleSystem particles;
    public ParticleSystem HitParticles;
    public BulletDecal Decals;

    public void Awake()
    {
        particles = GetComponent<ParticleSystem>();
    }

    public void OnParticleCollision(GameObject other)
    {
        int size = particles.GetSafeCollisionEventSize();
        // The event buffer is reused and only grows when more events are possible.
        if (collisionEvents == null || collisionEvents.Length < size)
            collisionEvents = new ParticleCollisionEvent[size];

        int events = particles.GetCollisionEvents(other, collisionEvents);

        for (int i = 0; i < events; i++)
        {
            Vector3 intersection = collisionEvents[i].intersection;

            if (HitParticles != null)
            {
                HitParticles.transform.position = intersection;
                HitParticles.Emit(5);
            }

            if (Decals != null)
                Decals.AddItem(intersection);
        }
    }
}
