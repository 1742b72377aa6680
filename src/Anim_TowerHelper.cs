/*
 * Plays the particle system at the given index in Particles.
 */
using UnityEngine;

public class Anim_TowerHelper : MonoBehaviour {

	public ParticleSystem[] Particles;

	public void PlayParticles(int index) {
		this.Particles[index].Play();
	}
}
