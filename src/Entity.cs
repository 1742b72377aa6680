/*
 * Base for world entities owned by an EntityContainer. Initialise links the container and
 * registers the entity for simulation updates and tap hit-testing according to two flags, and
 * Uninitialise undoes both. The enabled flag marks the initialised state, so flag changes made
 * before Initialise only take effect there. MaxSimUpdateDelay doubles as an on-off switch through
 * its sign.
 */
using System;
using UnityEngine;

public class Entity : MonoBehaviour
{
	[NonSerialized]
	public EntityContainer Container;
	public Collider[] TapColliders;

	[NonSerialized] private float spawnTime = -1000f;

	public Game Game => Singleton<Game>.Instance;
	public double dtime => Container.dtime;
	public float time => Container.time;
	public float TimeSinceSpawn => Time.time - spawnTime;

	public bool RequiresSimUpdate => this.MaxSimUpdateDelay > 0;

	public float MaxSimUpdateDelay
	{
		get;
		private set;
	}

	public bool IsTapInteractable
	{
		get;
		private set;
	}
	
	public virtual void Initialise(EntityContainer container)
	{
		this.Container = container;
		this.enabled = true;
		// While loading, spawn time is placed far in the past, so effects driven by TimeSinceSpawn
		// read as finished.
		spawnTime = Game.IsLoading ? -1000f : Time.time;
		if (RequiresSimUpdate) {
			Container.RegisterUpdatable(this, true);
		}
		if (IsTapInteractable) {
			Container.RegisterTapInteractable(this, true);
		}
	}

	public virtual void Uninitialise()
	{
		// enabled doubles as the initialised flag, so a second call changes nothing.
		if (!this.enabled) {
			return;
		}
		this.enabled = false;

		if (RequiresSimUpdate) {
			Container.RegisterUpdatable(this, false);
		}
		if (IsTapInteractable) {
			Container.RegisterTapInteractable(this, false);
		}
	}

	public virtual void SimUpdate(ref SimTime dt)
	{

	}

	public void SetSpawnInPast()
	{
		this.spawnTime = -1000f;
	}

	public void Deregister()
	{
		if (this.enabled) {
			Container.DeregisterEntity(this);
		}
	}

	public void Destroy()
	{
		if (this.enabled) {
			this.Deregister();
		}
		UnityEngine.Object.Destroy(gameObject);
	}

	public void DisableSimUpdate()
	{
		// Negating keeps the interval for later: 2 becomes -2 and EnableSimUpdate restores 2,
		// while an interval of 0 is raised to 0.5.
		SetSimUpdate(-Mathf.Abs(this.MaxSimUpdateDelay));
	}

	public void EnableSimUpdate()
	{
		SetSimUpdate(Mathf.Max(0.5f, Mathf.Abs(MaxSimUpdateDelay)));
	}

	public void SetSimUpdate(float interval)
	{
		bool old = this.RequiresSimUpdate;
		this.MaxSimUpdateDelay = interval;
		bool cur = this.RequiresSimUpdate;

		// Register only on a real change, since the container lists allow duplicates, and only while
		// initialised (Initialise registers what is on).
		if (Container != null && this.enabled && old != cur) {
			Container.RegisterUpdatable(this, cur);
		}
	}

	public void DisableTapInteract()
	{
		SetTapInteract(false);
	}

	public void EnableTapInteract()
	{
		SetTapInteract(true);
	}

	public void SetTapInteract(bool interactive)
	{
		if (IsTapInteractable == interactive) {
			return;
		}

		IsTapInteractable = interactive;
		if (Container != null && this.enabled) {
			Container.RegisterTapInteractable(this, interactive);
		}
	}

	public virtual RaycastHit? Raycast(Ray mray , float maxDst)
	{
		RaycastHit hit; 
		// Returns the first collider hit strictly within maxDst, which is not necessarily the
		// nearest of this entity's colliders.
		for (int i = 0; i < TapColliders.Length; ++i) {
			if (TapColliders[i].Raycast(mray, out hit, maxDst) && hit.distance < maxDst)
			{
				return hit;
			}
		}
		return null;
	}

	public virtual bool NotifyTapped(Ray ray)
	{
		return false;
	}

	public virtual void NotifyDragging(bool dragging = true)
	{

	}

	[ContextMenu("Pull Colliders")]
	public void PullColliders()
	{
		// Collects colliders from this object and its active children.
		TapColliders = GetComponentsInChildren<Collider>(); 
	}
}
