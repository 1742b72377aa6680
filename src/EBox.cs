/*
 * A tappable crate that, when tapped, creates a free tower of a random level in its slot. It then
 * plays an open animation, lifts the tower briefly and returns itself to its BoxSpawner pool.
 * openTime is the shared state: float.MaxValue means unopened. NotifyTapped sets it, Update drives
 * every open-time effect from it and destroys the box 0.7 s later, and Destroy resets it so a
 * pooled box starts unopened. InitialiseOwnership must run before any Destroy, since Destroy hands
 * the instance back to spawnOwner.
 */
using System;
using UnityEngine;

public class EBox : Entity
{
	public SpriteRenderer Shadow;
	public MeshRenderer StaticMesh;
	public Animator DynamicMesh;
	public AudioSourceRandomizer Sound_Open;
	public Material DoorMaterial;

	/// <summary>
	/// float.MaxValue marks unopened; TimeSinceOpen is then hugely negative, so every open-time
	/// threshold reads as not yet reached.
	/// </summary>
	private float openTime = float.MaxValue;
	private ETower tower;
	private BoxSpawner spawnOwner;

	[NonSerialized] private int dynState = DS_None;
	/// <summary>
	/// DS_None makes Update apply mesh visibility on its first call, whichever mode it chooses.
	/// </summary>
	const int DS_None = -1, DS_Static = 0, DS_Dynamic = 1;

	public EBox()
	{
		EnableTapInteract();
	}

	public float TimeSinceOpen => Time.time - openTime;

	public bool IsOpened => openTime < float.MaxValue;

	public override void Initialise(EntityContainer container)
	{
		base.Initialise(container);
		// Runs one Update at once so shadow, mesh mode and tint are set before the first frame
		// renders.
		this.Update();
	}

	public void InitialiseOwnership(BoxSpawner spawner) {
		spawnOwner = spawner;
	}

	void OnDisable()
	{
		if(tower != null) {
			// Puts a tower left mid-lift back at its slot pivot origin, where Bind snapped it;
			// Destroy deactivates before clearing tower, so this still runs then.
			tower.transform.localPosition = Vector3.zero;
		}
	}

	public void Update()
	{
		if (TimeSinceOpen >= 0.7f) {
			Destroy();
			return;
		}

		// Alpha is 0.3 times a fade-in over 0.2–0.6 s after spawn, times a fade-out over 0.2–0.6 s
		// after opening; 0.4 s after spawn and unopened gives 0.3 × 0.5 × 1 = 0.15.
		Shadow.color = Shadow.color.SetA(0.3f * Mathf.InverseLerp(0.2f, 0.6f, TimeSinceSpawn) * Mathf.InverseLerp(0.6f, 0.2f, TimeSinceOpen));

		// The animated mesh is shown for the first 2/3 s after spawn and from opening on;
		// otherwise the static mesh is used.
		bool showDynamic = TimeSinceOpen >= 0.0f || TimeSinceSpawn < 2f/3f;
		if (dynState == DS_None || (dynState == DS_Dynamic) != showDynamic) {

			StaticMesh.gameObject.SetActive(!showDynamic);
			DynamicMesh.gameObject.SetActive(showDynamic);
			dynState = showDynamic ? DS_Dynamic : DS_Static;

			if (showDynamic) {
				var slotted = (SSlotted)Container;
				var slot = slotted.GetSlotForEntity(this);
				if (slot != null) {
					DoorMaterial.color = slot.TintColor;
				}
			}
		}

		// Once the player drags the tower, the box stops driving its position.
		if (tower != null && tower.IsDragging) {
			tower = null;
		}

		if (tower != null) {
			// Lifts the tower from 0 to 1 unit over 0.4 s, easing out, then drops it back to 0 by
			// 0.7 s, when Update destroys the box.
			tower.transform.localPosition = Vector3.up * (
				TimeSinceOpen < 0.4f 
					? Easing.PowerOut(0f, 1f, 2f, Mathf.InverseLerp(0f, 0.4f, TimeSinceOpen))
					: Easing.PowerIn(1f, 0f, 3f, Mathf.InverseLerp(0.4f, 0.7f, TimeSinceOpen))
			);
		}
	}

	/// <summary>
	/// Unlike the base Destroy, this keeps the GameObject for reuse: it deregisters, deactivates,
	/// clears the tower and open time, then hands itself to spawnOwner.
	/// </summary>
	public void Destroy()
	{
		if (this.enabled) {
			this.Deregister();
		}
		this.gameObject.SetActive(false);
		this.tower = null;
		this.openTime = float.MaxValue;

		spawnOwner.ReturnInstance(this);
	}

	public override RaycastHit? Raycast(Ray mray, float maxDst)
	{
		if (this.IsOpened || !this.enabled) {
			return null;
		}
		return base.Raycast(mray, maxDst);
	}

	public override bool NotifyTapped(Ray ray)
	{
		if (this.IsOpened) {
			return false;
		}

		Singleton<Scene>.Instance.TimeQuality.Require(Scene.TQ_BoxOpen, 0f);
		if (this.isActiveAndEnabled) {
			AudioSourceRandomizerExt.PlayOrNull(this.Sound_Open);
		}

		var stage = Container as Stage;
		ESlot slot = stage != null ? stage.TryGetSlotForEntity(this) : null;
		// Random.Range with int bounds excludes the upper one, so levels 0 through BoxTowerLevel
		// can come up; with BoxTowerLevel 2 it picks 0, 1 or 2.
		TowerType type = stage != null ? stage.Game.GetTowerType(UnityEngine.Random.Range(0, Game.Technology.State.BoxTowerLevel + 1)) : null;

		// A box outside a Stage, or one without a slot or tower type, is removed without yielding
		// a tower.
		if (slot == null || type == null) {
			Destroy();
			return false;
		}

		tower = stage.CreateTower(type, Currency.Free, null);

		if (tower == null) {
			this.Destroy();
			return false;
		}

		tower.transform.position = transform.position;
		tower.transform.rotation = transform.rotation;

		slot.Bind(tower, true);
		this.Game.NotifyCrateOpened(this);
		this.openTime = Time.time;

		if (DynamicMesh != null) {
			// If the animated mesh was already visible it cross-fades into Open over 0.1 s;
			// otherwise it is activated, evaluated once and played from the start.
			bool cross = DynamicMesh.gameObject.activeSelf;
			DynamicMesh.gameObject.SetActive(true);
			DynamicMesh.Update(float.Epsilon);
			if (cross) {
				DynamicMesh.CrossFade("Open", 0.1f);
			} else {
				DynamicMesh.Play("Open");
			}
		}

		return base.NotifyTapped(ray);
	}
}
