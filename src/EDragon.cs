/*
 * Moves a dragon along a path from Pathing once TimeSinceHatch passes 2.5 s, and flips its Flap
 * animation flag at random.
 */
using System;
using UnityEngine;

public class EDragon : Entity
{
	public Pathing.Walker Walker;
	public Pathing Pathing;
	public Animator Animator;
	float hatchTime = -1;

	public float TimeSinceHatch => Time.time - hatchTime;

	public override void Initialise(EntityContainer container)
	{
		Walker = Pathing.BeginWalker();
		base.Initialise(container);
	}

	public void Update()
	{
		Walker.PushToTransform(transform, 2f);
		if(TimeSinceHatch > 2.5f) {
			Walker.MoveForward(Time.deltaTime * 1.5f);
		}
		// A chance of deltaTime per frame flips Flap about once per second on average.
		if (UnityEngine.Random.value < Time.deltaTime) {
			Animator.SetBool("Flap", !Animator.GetBool("Flap"));
		}
	}

	public void NotifyHatch()
	{
		// Only the first call records the hatch and plays its animation.
		if (hatchTime >= 0) {
			return;
		}
		hatchTime = Time.time;

		Animator.Play("Hatch");
	}
}
