/*
 * A stage whose towers and boxes sit in slots gathered by RegisterEntity. Tower space, random slot
 * choice, lowest-worth lookup and prestige clearing all work over that list. Each frame the stage
 * camera is pushed back along its forward axis on narrow aspect ratios. Extension methods let any
 * Stage ask for slots and return null when it is not slotted.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SSlotted : Stage
{
	public ParticleSystem TowerDropPuff;

	public AudioSourceRandomizer Sound_TowerDrop;

	[NonSerialized]
	public List<ESlot> Slots = new List<ESlot>();

	private float minCamDistance;

	private Camera minDstCam;

	public int UnopenedBoxCount
	{
		get
		{
			int count = 0;
			for (int i = 0; i < Boxes.Count; i++)
			{
				if (!Boxes[i].IsOpened)
				{
					count++;
				}
			}
			return count;
		}
	}

	public override void Initialise(global::World world)
	{
		base.Initialise(world);
	}

	public void ArrangeCamera()
	{
		// When the stage camera changes, the old camera is put back at its recorded distance, and
		// the new camera's starting distance along its forward axis becomes the minimum.
		if (base.Camera != minDstCam)
		{
			if (minDstCam != null)
			{
				Transform oldCamTransform = minDstCam.transform;
				oldCamTransform.position += oldCamTransform.forward * (minCamDistance - Vector3.Dot(oldCamTransform.position, oldCamTransform.forward));
			}
			minDstCam = base.Camera;
			if (minDstCam != null)
			{
				Transform camTransform = base.Camera.transform;
				minCamDistance = Vector3.Dot(camTransform.position, camTransform.forward);
			}
		}
		CameraManager cameraManager = Singleton<Scene>.Instance.CameraManager;
		Camera mainCamera = cameraManager.MainCamera;
		float aspect = mainCamera.aspect;
		Transform cameraTransform = base.Camera.transform;
		Vector3 forward = cameraTransform.forward;
		Vector3 position = cameraTransform.position;
		float currentDistance = Vector3.Dot(position, forward);
		// For example, aspect 0.5 gives a factor of 0.642857/0.5, about 1.29. Aspects at or above
		// 0.642857 keep the minimum distance.
		float targetDistance = minCamDistance * Mathf.Max(1f, 0.642857134f / aspect);
		if (targetDistance != currentDistance)
		{
			cameraTransform.position += forward * (targetDistance - currentDistance);
		}
	}

	public void Update()
	{
		ArrangeCamera();
	}

	public override TowerCreateParameters CreateTower(TowerCreateParameters parms)
	{
		parms = base.CreateTower(parms);
		return parms;
	}

	public override void RegisterEntity(Entity entity)
	{
		if (entity is ESlot)
		{
			Slots.Add((ESlot)entity);
		}
		base.RegisterEntity(entity);
	}

	public override bool HasTowerSpace()
	{
		return Towers.Count < Slots.Count;
	}

	public ESlot GetSlotRandomAvailable(int id = -1)
	{
		int availableCount = 0;
		ESlot result = null;
		for (int i = 0; i < Slots.Count; i++)
		{
			ESlot slot = Slots[i];
			if (slot.Available)
			{
				// A non-negative id returns the available slot at that position. The default -1
				// never reaches zero, so the k-th available slot replaces the result with
				// probability 1/k, giving a uniform pick or null when none is free.
				if (id == 0)
				{
					return slot;
				}
				id--;
				availableCount++;
				if (UnityEngine.Random.value < 1f / availableCount)
				{
					result = slot;
				}
			}
		}
		return result;
	}

	public ESlot GetSlotForEntity(Entity entity)
	{
		for (int i = 0; i < Slots.Count; i++)
		{
			if (Slots[i].BoundItem == entity)
			{
				return Slots[i];
			}
		}
		return null;
	}

	public override void Prestige()
	{
		for (int i = 0; i < Slots.Count; i++)
		{
			ESlot slot = Slots[i];
			if (slot.BoundItem != null)
			{
				Entity boundItem = slot.BoundItem;
				slot.Bind(null, false);
				boundItem.Destroy();
			}
		}
		base.Prestige();
	}

	public void NotifyTowerSlam(ESlot slot)
	{
		if (TowerDropPuff != null)
		{
			TowerDropPuff.transform.position = slot.Pivot.position;
			TowerDropPuff.Play();
		}
		Sound_TowerDrop.PlayOrNull();
	}

	public ESlot GetWorthlessSlot()
	{
		ESlot result = null;
		float lowestWorth = 1000f;
		for (int i = 0; i < Slots.Count; i++)
		{
			ESlot slot = Slots[i];
			// Boxes score 0, towers their TowerId, and empty or other slots 1000. Since 1000 is
			// not below the starting value, such slots are never picked.
			int worth = (slot.BoundItem is EBox) ? 0 : ((slot.BoundItem is ETower) ? ((ETower)slot.BoundItem).Type.TowerId : 1000);
			if (worth < lowestWorth)
			{
				lowestWorth = worth;
				result = slot;
			}
		}
		return result;
	}
}

public static class StageSlottedExt
{
	public static ESlot TryGetSlotRandomAvailable(this Stage stage)
	{
		return (stage is SSlotted) ? ((SSlotted)stage).GetSlotRandomAvailable(-1) : null;
	}

	public static ESlot TryGetSlotForEntity(this Stage stage, Entity entity)
	{
		return (stage is SSlotted) ? ((SSlotted)stage).GetSlotForEntity(entity) : null;
	}
}
