/*
 * Holds bone bodies, particles and a creation sound; Emit moves the particle system to a point and
 * plays it there.
 */
using UnityEngine;

public class DeathBones : MonoBehaviour
{
    public Transform[] Transforms;
    public Rigidbody[] Bones;
    public ParticleSystem Particles;
    public AudioSourceRandomizer Sound_Create;
    
    public void Emit(Vector3 position)
    {
        Particles.transform.position = position;
        Particles.Play();
    }
}
