/*
 * Spawns crates onto random free stage slots on a timer driven by simulation time, sometimes two
 * at once, and recycles them through a pool. A timeSinceSpawn of -1 means paused. It stays there
 * while the interval is not positive or an offer is active, then restarts one second short of the
 * interval.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BoxSpawner : MonoBehaviour {
	[NonSerialized]
	public Stage Stage;
	public EBox BoxPrefab;
	public AudioSourceRandomizer Sound_Spawn;
	private float timeSinceSpawn = 0;
	public int SpawnCountRand = 0;
	private List<EBox> spawnPool = new List<EBox>();

	public Game Game { get { return Singleton<Game>.Instance; } }
	public float TimeSinceSpawn { get { return timeSinceSpawn; } }
	public float Interval { get {
		if (Game == null) return 1; else
			return Game.Technology.State.BoxInterval; } }

	public void Initialise(Stage stage) {
		Stage = stage;
	}

	public void SimUpdate(ref SimTime dt) {
		var secsPerSpawn = Interval;
		if (secsPerSpawn <= 0) {
			timeSinceSpawn = -1;
		} else if (timeSinceSpawn < 0 && Game.WorldUI.TAB_Offers.Manager.Active == null) {	// Don't spawn boxes if we have an active offer
			timeSinceSpawn = secsPerSpawn - 1;	// Once we start spawn boxes, spawn the first one instantaneously
		}
		float prevTimeSinceSpawn = timeSinceSpawn;
		if (timeSinceSpawn >= 0) {
			timeSinceSpawn += (float)dt;
		}
		// If no slot is free, the timer is not reset and keeps growing, so a crate appears as soon
		// as a slot opens.
		if (secsPerSpawn > 0 && timeSinceSpawn > secsPerSpawn && enabled) {
			var numBoxes = UnityEngine.Random.value < Game.Technology.State.DoubleCrateChance ? 2 : 1;
			var anySpawned = false;
			for (int i = 0; i < numBoxes; i++) {
				var box = CreateBox();
				if (box == null) {
					break;
				} else {
					if (dt.IsIdle) {
						// Crates created during idle simulation are marked as spawned in the past.
						box.SetSpawnInPast();
					}
					anySpawned = true;
				}
			}
			if (anySpawned) {
				if (!Game.IsLoading && isActiveAndEnabled) {
					Sound_Spawn.PlayOrNull();
				}
				timeSinceSpawn = 0;
				SpawnCountRand++;
			}
		}
	}

	public EBox CreateBox(ESlot slot = null) {
		if (BoxPrefab == null) {
			return null;
		}
		if (slot == null) {
			slot = Stage.TryGetSlotRandomAvailable();
		}
		if (slot == null) {
			return null;
		}
		EBox box = null;
		// Pooled crates that were destroyed compare equal to null and are dropped. The loop then
		// tries the next pooled crate or instantiates a new one.
		while (box == null) {
			if (spawnPool.Count > 0) {
				// Pop latest instance from end of list
				box = spawnPool[spawnPool.Count - 1];
				spawnPool.RemoveAt(spawnPool.Count - 1);
				if (box != null) {
					box.gameObject.SetActive(true);
				}
			} else {
				// Create new instance
				box = BoxPrefab.Instantiate(transform, true, true);
				box.InitialiseOwnership(this);
			}
		}

		Stage.RegisterEntity(box);
		slot.Bind(box);
		return box;
	}

	/// <summary>
	/// Crates come back here for reuse by CreateBox. This method does not deactivate them, and
	/// CreateBox reactivates them when taken.
	/// </summary>
	public void ReturnInstance(EBox box) {
		spawnPool.Add(box);
	}
}
