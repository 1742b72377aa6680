/*
 * Base stage that registers its entities and keeps Tower and Box lists in step. Initialise
 * registers the pre-placed Entities and sets up the spawner and schedule manager, which SimUpdate
 * advances after the container. CreateTower instantiates a type's prefab, registers it, optionally
 * binds it to a slot and reports it to the game. Serialize writes or rebuilds the layout of
 * towers, boxes and slots in a single pass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Stage : EntityContainer, ISerializedItemNotable
{
	[Serializable]
	public struct InteractablesData
	{
		public CageSwing[] Swingables;
	}

	public struct TowerCreateParameters
	{
		public TowerType TowerType;

		public Currency Currency;

		public ESlot Slot;

		/// <summary>
		/// Out_ fields are filled in by CreateTower for the caller.
		/// </summary>
		public ETower Out_Tower;

		public bool Out_IsNew;
	}

	[NonSerialized]
	public World World;

	public TowerTypes TowerTypes;

	public Camera Camera;

	public List<Entity> Entities;

	public ScheduleManager ScheduleManager;

	public BoxSpawner BoxSpawner;

	public Transform PlaneCollider;

	public SphereCollider SphereCollider;

	public Collider ValidPlacementArea;

	public InteractablesData Interactables;

	public AudioClip Sound_Ambient;

	[NonSerialized]
	public List<ETower> Towers = new List<ETower>();

	[NonSerialized]
	public List<EBox> Boxes = new List<EBox>();

	/// <summary>
	/// Stages that are not notable are written by Serialize as the single 255 marker.
	/// </summary>
	public bool IsNotable => Towers.Count > 0 || Boxes.Count > 0;

	public bool IsVisible
	{
		get
		{
			return gameObject.activeSelf && Singleton<Scene>.Instance.CameraManager.MainCamera.enabled && World.gameObject.activeSelf;
		}
	}

	public virtual void Initialise(World world)
	{
		World = world;
		for (int i = 0; i < Entities.Count; i++)
		{
			RegisterEntity(Entities[i]);
		}
		if (BoxSpawner != null)
		{
			BoxSpawner.Initialise(this);
		}
		if (ScheduleManager != null)
		{
			ScheduleManager.Initialise(this);
		}
	}

	public ETower CreateTower(TowerType towerType, Currency currency = Currency.Free, ESlot slot = null)
	{
		TowerCreateParameters parms = default(TowerCreateParameters);
		parms.TowerType = towerType;
		parms.Currency = currency;
		parms.Slot = slot;
		return CreateTower(parms).Out_Tower;
	}

	public virtual TowerCreateParameters CreateTower(TowerCreateParameters parms)
	{
		ETower eTower = UnityExt.Instantiate<ETower>(parms.TowerType.Prefab, Game.transform, false, true);
		eTower.Type = parms.TowerType;
		eTower.gameObject.SetActive(true);
		eTower.transform.SetParent(base.transform, false);
		RegisterEntity(eTower);
		if (parms.Slot != null)
		{
			parms.Slot.Bind(eTower, true);
		}
		parms.Out_IsNew = Game.NotifyTowerBuilt(eTower, parms.Currency);
		parms.Out_Tower = eTower;
		return parms;
	}

	public virtual bool TryLoad()
	{
		return true;
	}

	public virtual void NotifyActivation(bool active)
	{
	}

	public override void RegisterEntity(Entity entity)
	{
		if (entity is ETower)
		{
			Towers.Add((ETower)entity);
		}
		if (entity is EBox)
		{
			Boxes.Add((EBox)entity);
		}
		base.RegisterEntity(entity);
	}

	public override void DeregisterEntity(Entity entity)
	{
		base.DeregisterEntity(entity);
		if (entity is EBox)
		{
			Boxes.Remove((EBox)entity);
		}
		if (entity is ETower)
		{
			Towers.Remove((ETower)entity);
		}
	}

	public override void SimUpdate(ref SimTime dt)
	{
		base.SimUpdate(ref dt);
		if (BoxSpawner != null)
		{
			BoxSpawner.SimUpdate(ref dt);
		}
		if (ScheduleManager != null)
		{
			ScheduleManager.SimUpdate(ref dt);
		}
	}

	public void SetClearColour(Color color)
	{
		Camera.backgroundColor = color;
	}

	public float EstimateIncomePerSecond()
	{
		return ScheduleManager != null ? ScheduleManager.EstimateIncomePerSecond() : 0f;
	}

	public float EstimateIncomePerSecond(TowerType type)
	{
		return ScheduleManager != null ? ScheduleManager.EstimateIncomePerSecond(type) : 0f;
	}

	public virtual void Prestige()
	{
		// Iterates a copy, so any change Destroy makes to Towers cannot disturb the loop.
		ETower[] towers = Towers.ToArray();
		for (int i = 0; i < towers.Length; i++)
		{
			towers[i].Destroy();
		}
		if (ScheduleManager != null)
		{
			ScheduleManager.Clear();
		}
	}

	public int GetTowerCountByTId(int towerId)
	{
		int count = 0;
		for (int i = 0; i < Towers.Count; i++)
		{
			if (Towers[i].Type.TowerId == towerId)
			{
				count++;
			}
		}
		return count;
	}

	public void GetTowersByTId(int tid, List<ETower> towers)
	{
		for (int i = 0; i < Game.World.Stage.Towers.Count; i++)
		{
			ETower eTower = Game.World.Stage.Towers[i];
			// A tid of -1 collects every tower.
			if (tid == -1 || eTower.Type.TowerId == tid)
			{
				towers.Add(eTower);
			}
		}
	}

	public virtual bool HasTowerSpace()
	{
		// Non-slotted stages allow up to 16 towers.
		return Towers.Count < 16;
	}

	[ContextMenu("Pull Entities")]
	public void PullEntities()
	{
		Entities.Clear();
		foreach (Entity entity in GetComponentsInChildren<Entity>())
		{
			// Entities under a DisableOnAwake parent are left out.
			if (entity.GetComponentInParent<DisableOnAwake>() == null)
			{
				Entities.Add(entity);
			}
		}
	}

	public static void Serialize(Serializer serializer, Stage stage)
	{
		bool isNotable = stage != null && stage.IsNotable;
		SSlotted slotted = stage as SSlotted;
		// The leading byte is 255 for a null or empty stage, the slot count for a slotted stage,
		// and 0 for a free-placement stage whose towers and positions follow.
		byte slotCount = (byte)((!isNotable) ? 255 : ((slotted != null) ? slotted.Slots.Count : 0));
		serializer.Serialize(ref slotCount);
		if (slotCount == 0)
		{
			int towerCount = (byte)((stage != null) ? stage.Towers.Count : 0);
			// When Serialize returns true, the existing towers are cleared and then rebuilt from
			// the stream.
			if (serializer.Serialize(ref towerCount) && stage != null)
			{
				stage.ClearTowers();
			}
			for (int i = 0; i < towerCount; i++)
			{
				ETower eTower = (stage == null || i >= stage.Towers.Count) ? null : stage.Towers[i];
				// 255 marks a missing tower.
				byte typeId = (byte)((eTower == null) ? 255 : stage.TowerTypes.GetId_Local(eTower.Type));
				if (serializer.Serialize(ref typeId) && stage != null && typeId >= 0)
				{
					TowerType type = stage.TowerTypes.Towers[typeId];
					eTower = stage.CreateTower(type, Currency.Deserialize);
				}
				Vector3 position = (eTower == null) ? Vector3.zero : eTower.transform.localPosition;
				// Positions are shifted by 32 on each axis before the low-precision write and
				// shifted back after reading; for example, local x -5 is stored as 27.
				Vector3 offset = new Vector3(32f, 32f, 32f);
				Vector3 packed = position + offset;
				if (serializer.SerializeLQ(ref packed) && eTower != null)
				{
					packed -= offset;
					eTower.transform.localPosition = packed;
				}
			}
		}
		if (slotCount == 255)
		{
			if (serializer.IsReading && stage != null)
			{
				stage.ClearTowers();
			}
			return;
		}
		for (int j = 0; j < slotCount; j++)
		{
			ESlot slot = (slotted != null) ? slotted.Slots[j] : null;
			Entity entity = (slot == null) ? null : slot.BoundItem;
			// Slot codes are 0 for empty, 1 for a box, and 2 plus the local type id for a tower;
			// for example, type 3 is stored as 5.
			byte slotCode = 0;
			if (entity != null)
			{
				if (entity is EBox)
				{
					slotCode = 1;
				}
				if (entity is ETower)
				{
					slotCode = (byte)(stage.TowerTypes.GetId_Local(((ETower)entity).Type) + 2);
				}
			}
			byte previousCode = slotCode;
			// The slot is rebuilt only when the read code differs from its contents. The old item
			// is unbound and destroyed before the new box or tower is bound.
			if (serializer.Serialize(ref slotCode) && previousCode != slotCode && stage != null)
			{
				if (entity != null)
				{
					slot.Bind(null, false);
					entity.Destroy();
				}
				if (slotCode == 1)
				{
					stage.BoxSpawner.CreateBox(slot);
				}
				if (slotCode >= 2)
				{
					stage.CreateTower(stage.TowerTypes.Towers[slotCode - 2], Currency.Deserialize, slot);
				}
			}
		}
	}

	private void ClearTowers()
	{
		// Walks from the end, which keeps indices valid if Destroy removes towers from the list.
		for (int i = Towers.Count - 1; i >= 0; i--)
		{
			ETower eTower = Towers[i];
			if (eTower != null)
			{
				eTower.Destroy();
			}
		}
	}
}
