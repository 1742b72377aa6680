/*
 * Spawns birds at random intervals on the first active Pathing and keeps a list of the live ones.
 * Each spawn is registered with the stage and added to the list. Phoenix.Kill calls Remove before
 * destroying itself. Clear removes the rest from the stage and the list without destroying them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PhoenixManager : MonoBehaviour
{
	public Phoenix BlueBirdPrefab;
	public Phoenix PhoenixPrefab;
	public Phoenix ShipPrefab;

	public ParticleSystem PoofParticles;

	public Pathing[] Pathing;
	
	public float SpawnIntervalMin = 10f;
	public float SpawnIntervalMax = 20f;
	private float nextSpawnTime;

	private List<Phoenix> phoenixes = new List<Phoenix>();

	public void OnEnable()
	{
		QueueSpawn();
	}

	public void Update()
	{
		float timeExceed = Time.time - nextSpawnTime;

		if (timeExceed > 0f)
		{
			Game game = Singleton<Game>.Instance;

			World world = game.World;

			// determine which pathing to put phoenix on
			Pathing path = null;

			for (int i = 0; i < this.Pathing.Length; i++)
			{
				if (!Pathing[i].isActiveAndEnabled)
					continue;
				
				path = this.Pathing[i];
				break;
			}
			
			// Outside a WEarth world or without an active path nothing spawns, but the next time
			// is still queued.
			if (world is WEarth && path != null)
			{
				Stage stage = world.Stage;
			
				// Two separate random draws: a ship with 1% chance once the player has prestiged,
				// else a phoenix with the technology's chance, else a blue bird.
				Phoenix prefab = UnityEngine.Random.value < 0.01f && game.Stats.PrestigeCount > 0
					? ShipPrefab
					: UnityEngine.Random.value < game.Technology.State.PhoenixChance
						? PhoenixPrefab
						: BlueBirdPrefab;
			
				Phoenix phoenix = UnityExt.Instantiate(prefab, stage.transform, true, true);
				phoenix.InitialiseManager(this, path.BeginWalker());
				stage.RegisterEntity(phoenix);
				
				phoenixes.Add(phoenix);
			}
			
			QueueSpawn();
		}
	}

	private void QueueSpawn()
	{
		nextSpawnTime = Time.time + UnityEngine.Random.Range(SpawnIntervalMin, SpawnIntervalMax);
	}

	public void Clear()
	{
		while (phoenixes.Count > 0)
			Remove(phoenixes[phoenixes.Count - 1]);
	}

	public void Remove(Phoenix phoenix)
	{
		phoenix.Container.DeregisterEntity(phoenix);
		phoenixes.Remove(phoenix);
	}
}
