/*
 * Holds the lists of entities that want simulation updates and tap hit-tests, and forwards
 * registration to each entity's Initialise and Uninitialise. SimUpdate passes one SimTime by
 * reference to every listed entity in order, and HitTest returns the nearest tappable entity along
 * a ray.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityContainer : MonoBehaviour
{
	private float activationTime;
	private List<Entity> updatables = new List<Entity>();
	private List<Entity> interactables = new List<Entity>();

	public Game Game => Singleton<Game>.Instance;
	public double dtime => this.Game.dtime;
	public float time => this.Game.time;
	public float TimeSinceActivation => Time.time - this.activationTime;

	public void OnEnable()
	{
		this.activationTime = Time.time;
	}

	public virtual void SimUpdate(ref SimTime dt)
	{
		for(int i = 0; i < updatables.Count; ++i) {
			updatables[i].SimUpdate(ref dt);
		}
	}

	public virtual void RegisterEntity(Entity entity)
	{
		entity.Initialise(this);
	}

	public virtual void DeregisterEntity(Entity entity)
	{
		entity.Uninitialise();
	}

	public void RegisterUpdatable(Entity entity, bool reqUpdate)
	{
		if (reqUpdate) {
			// Add and Remove do not check membership, so an entity added twice stays listed after
			// one remove.
			updatables.Add(entity);
		} else {
			updatables.Remove(entity);
		}
	}

	public void RegisterTapInteractable(Entity entity, bool reqInteract)
	{
		if (reqInteract) {
			interactables.Add(entity);
		} else {
			interactables.Remove(entity);
		}
	}

	public Entity HitTest(Ray mray)
	{
		float bestDst = float.MaxValue;
		Entity best = null;
		for(int i = 0; i < interactables.Count; ++i) {
			var e = interactables[i];
			// Passing the best distance so far means a later entity wins only if strictly closer;
			// ties keep the earlier one, and no hit returns null.
			var hit = e.Raycast(mray, bestDst);
			if (hit != null) {
				bestDst = hit.Value.distance;
				best = e;
			}
		}
		return best;
	}
}
