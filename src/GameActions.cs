using Common;
using UnityEngine;

/// <summary>
/// Routes touch input into one mode at a time: taps, drags, holds, camera pan and stage scrolling.
/// Input holds the live gesture and is replaced wholesale on every mode change.
/// </summary>
public class GameActions : MonoBehaviour, IInteractionBegin, IInteractionEnd, IInteractionUpdate, IInteractionCancel
{
	public Game Game
	{
		get
		{
			return this.GameUI.Game;
		}
	}

	public World World
	{
		get
		{
			return this.Game.World;
		}
	}

	/// <summary>
	/// Unscaled time, so hold and tap timing keeps working while the game's time scale is slowed or
	/// paused.
	/// </summary>
	public static float WorkingTime
	{
		get
		{
			return Time.unscaledTime;
		}
	}

	/// <summary>
	/// Passing null clears the chain, because IsValid needs a tower and a positive count.
	/// </summary>
	private void BeginAutoMerge(ETower tower)
	{
		GameActions.AutoMergeData autoMergeData = default(GameActions.AutoMergeData);
		autoMergeData.MergeCount = ((tower != null) ? this.Game.Technology.State.AutoMergeCount : 0);
		autoMergeData.Tower = tower;
		autoMergeData.MergeTime = Time.time;
		this.autoMerge = autoMergeData;
	}

	/// <summary>
	/// Switching modes first releases the dragged entity, then resets Input, so Velocity, Slot and
	/// CrateOpenCount start from zero in every new mode.
	/// </summary>
	private void BeginInteraction(Performance performance, GameActions.InputModes mode, Entity entity = null)
	{
		switch (this.Input.Mode)
		{
		case GameActions.InputModes.EntityDrag:
		{
			if (this.Input.Entity != null)
			{
				this.Input.Entity.NotifyDragging(false);
			}
			break;
		}
		}
		this.Input = new GameActions.InputData
		{
			Mode = mode,
			IsActive = false,
			BeginTime = GameActions.WorkingTime,
			Entity = entity
		};
		switch (this.Input.Mode)
		{
		case GameActions.InputModes.None:
		{
			if (this.cameraModification != null)
			{
				global::Singleton<Scene>.Instance.CameraManager.EndModification(ref this.cameraModification, 1f);
			}
			break;
		}
		case GameActions.InputModes.CameraPan:
		{
			if (this.cameraModification == null)
			{
				CameraManager cameraManager = global::Singleton<Scene>.Instance.CameraManager;
				Ray ray = cameraManager.MainCamera.ScreenPointToRay(performance.ClickPosition);
				// Pushes the camera slightly along the direction from the camera to the touched
				// ground point, a small offset held for as long as the pan lasts.
				this.cameraModification = global::Singleton<Scene>.Instance.CameraManager.BeginModification(-0.04f * ((Vector3)RayExt.ProjectTo(ray, Vector3.up, 0f) - cameraManager.MainCamera.transform.position).normalized, Quaternion.identity, 0.04f, float.MaxValue);
			}
			this.Input.IsActive = true;
			break;
		}
		case GameActions.InputModes.EntityDrag:
		{
			this.Input.Entity.NotifyDragging(true);
			break;
		}
		case GameActions.InputModes.TowerHold:
		{
			if (this.Input.Entity != null)
			{
				this.Game.DialogBoxes.DLG_TowerDetails.InitialiseAndShow(null, (ETower)this.Input.Entity);
				this.Input.IsActive = true;
			}
			break;
		}
		}
	}

	private bool IsDrag(Performance performance, float threshold = 16f)
	{
		return performance.TotalDrag >= threshold;
	}

	public void BeginInteraction(Performance performance)
	{
		if (this.World == null)
		{
			return;
		}
		Camera camera = this.World.Camera;
		if (camera != null)
		{
			using (new GOEnable(camera, true))
			{
			}
		}
		this.BeginInteraction(performance, GameActions.InputModes.None, null);
		CameraManager cameraManager = global::Singleton<Scene>.Instance.CameraManager;
		Ray ray = cameraManager.MainCamera.ScreenPointToRay(performance.ClickPosition);
		Entity entity = this.Hittest(ray);
		// Touching the tower that is auto-merging stops its chain, so the player can grab it
		// without it merging away.
		if (this.autoMerge.Tower == entity)
		{
			this.BeginAutoMerge(null);
		}
		if (entity != null)
		{
			this.BeginInteraction(performance, GameActions.InputModes.EntityTap, entity);
		}
		else if (this.Game.World is WEarth)
		{
			this.BeginInteraction(performance, GameActions.InputModes.ScenePan, null);
		}
	}

	public void UpdateInteraction(Performance performance)
	{
		if (this.World == null)
		{
			return;
		}
		Camera camera = this.World.Camera;
		if (camera == null)
		{
			return;
		}
		Ray ray = camera.ScreenPointToRay(performance.OldPosition);
		Ray ray2 = camera.ScreenPointToRay(performance.CurrentPosition);
		// A gesture only escalates while inactive: a drag of 16 pixels or more turns a tap into a
		// drag, and holding for more than 0.5 s without dragging turns a tap on a tower into a
		// hold.
		if (!this.Input.IsActive)
		{
			if (this.IsDrag(performance, 16f))
			{
				bool flag = false;
				switch (this.Input.Mode)
				{
				case GameActions.InputModes.EntityTap:
				{
					Entity entity = this.Input.Entity;
					IEntityDraggable entityDraggable = entity as IEntityDraggable;
					if (entityDraggable != null)
					{
						this.BeginInteraction(performance, GameActions.InputModes.EntityDrag, entity);
						this.Input.IsActive = true;
					}
					break;
				}
				}
				// flag is never set here, so this pan branch does not run.
				if (flag)
				{
					this.BeginInteraction(performance, GameActions.InputModes.CameraPan, null);
					this.Input.IsActive = true;
				}
			}
			else if (this.Input.TimeSinceBegin > 0.5f)
			{
				ETower etower = this.Input.Entity as ETower;
				if (etower != null)
				{
					this.BeginInteraction(performance, GameActions.InputModes.TowerHold, etower);
				}
			}
		}
		// Delta is the world-space movement of the touch on the drag surface this frame. Velocity
		// gathers Delta per second, with frame time floored at 0.01 s to avoid huge spikes, and
		// LateUpdate makes it decay.
		this.Input.Delta = this.Collide(ray2) - this.Collide(ray);
		this.Input.Velocity += this.Input.Delta / Mathf.Max(Time.deltaTime, 0.01f);
		this.Input.MouseRay = ray2;
		switch (this.Input.Mode)
		{
		case GameActions.InputModes.CameraPan:
		{
			if (this.Input.IsActive)
			{
				Ray ray3 = camera.ViewportPointToRay(new Vector3(0.5f, 0.5f));
				Vector3 vector = (Vector3)RayExt.ProjectTo(ray3, Vector3.up, 0f);
				// Moves the camera by the ground-plane movement of the touch, so the point under
				// the finger stays under it.
				Vector3 vector2 = vector - ((Vector3)RayExt.ProjectTo(ray2, Vector3.up, 0f) - (Vector3)RayExt.ProjectTo(ray, Vector3.up, 0f));
				camera.transform.position += vector2 - vector;
			}
			break;
		}
		case GameActions.InputModes.EntityTap:
		{
			Stage stage = this.Input.Entity.Container as Stage;
			if (stage == null)
			{
				stage = this.Game.Earth.Stage;
			}
			if (stage == null)
			{
				break;
			}
			// Swiping over closed crates opens them, up to CrateOpenDragCount per gesture. The
			// index steps back after a tap, in case opening a crate removes it from Boxes.
			for (int i = 0; i < stage.Boxes.Count; i++)
			{
				if (this.Input.CrateOpenCount >= this.Game.Technology.State.CrateOpenDragCount)
				{
					break;
				}
				EBox ebox = stage.Boxes[i];
				if (!ebox.IsOpened)
				{
					if (ebox.Raycast(this.Input.MouseRay, 10000f) != null)
					{
						ebox.NotifyTapped(this.Input.MouseRay);
						i--;
						this.Input.CrateOpenCount++;
					}
				}
			}
			break;
		}
		case GameActions.InputModes.EntityDrag:
		{
			this.Game.NotifyHolding(true);
			if (this.Input.Entity != null)
			{
				Transform transform = this.Input.Entity.transform;
				transform.position += this.Input.Delta;
			}
			Stage stage2 = (this.Input.Entity == null) ? null : (this.Input.Entity.Container as Stage);
			this.Input.Slot = null;
			// Slot capture radius in squared, weighted distance. On unslotted stages it shrinks to
			// 1, and ties go to the later tower because of the <=.
			float num = 25f;
			SSlotted sslotted = stage2 as SSlotted;
			if (sslotted != null)
			{
				for (int j = 0; j < sslotted.Slots.Count; j++)
				{
					ESlot eslot = sslotted.Slots[j];
					if (eslot.Unlocked)
					{
						float distanceToInput = this.GetDistanceToInput(eslot);
						if (distanceToInput < num)
						{
							num = distanceToInput;
							this.Input.Slot = eslot;
						}
					}
				}
			}
			else if (stage2 != null)
			{
				num = Mathf.Min(num, 1f);
				for (int k = 0; k < stage2.Towers.Count; k++)
				{
					if (!(stage2.Towers[k] == this.Input.Entity))
					{
						float distanceToInput2 = this.GetDistanceToInput(stage2.Towers[k]);
						if (distanceToInput2 <= num)
						{
							num = distanceToInput2;
							this.Input.Slot = stage2.Towers[k];
						}
					}
				}
			}
			break;
		}
		case GameActions.InputModes.ScenePan:
		{
			WEarth wearth = this.Game.World as WEarth;
			if (wearth != null)
			{
				float num2 = wearth.StageIdF;
				float maxStage = (float)this.Game.GetMaxStage();
				num2 = this.STForm(num2);
				maxStage = this.STForm(maxStage);
				// Scrolling happens in log space, so each stage transition feels evenly paced. A
				// full screen-height swipe moves half a unit, and SoftClamp resists going past 0
				// or the max stage.
				num2 = Mathf2.SoftClamp(num2, -performance.Delta.y / (float)Screen.height / 2f, 0f, maxStage, 50f);
				num2 = this.STFormI(num2);
				wearth.StageIdF = num2;
			}
			break;
		}
		}
	}

	/// <summary>
	/// Maps the fractional part through log base 3 of (2f+1). The 0→0 and 1→1 ends are kept, and
	/// 0.5 maps to about 0.63. STFormI is its exact inverse.
	/// </summary>
	private float STForm(float value)
	{
		return Mathf.Floor(value) + Mathf.Log(2f * Mathf.Repeat(value, 1f) + 1f) / Mathf.Log(3f);
	}

	private float STFormI(float value)
	{
		return Mathf.Floor(value) + (Mathf.Pow(3f, Mathf.Repeat(value, 1f)) - 1f) / 2f;
	}

	/// <summary>
	/// Returns a squared distance divided by a weight, where smaller is better. Slots holding a
	/// tower that cannot merge return MaxValue. Merge targets get weight 4, so they win from about
	/// twice as far away.
	/// </summary>
	private float GetDistanceToInput(Entity entity)
	{
		float num = 1f;
		bool flag = false;
		ESlot eslot = entity as ESlot;
		if (eslot != null && eslot.BoundItem != null && eslot.BoundItem != this.Input.Entity)
		{
			if (this.Input.Entity is ETower && eslot.BoundItem is ETower && ((ETower)eslot.BoundItem).CanMerge((ETower)this.Input.Entity))
			{
				flag = true;
			}
			if (!flag)
			{
				return float.MaxValue;
			}
			num = 4f;
		}
		if (entity is ETower && this.Input.Entity is ETower && ((ETower)entity).CanMerge((ETower)this.Input.Entity))
		{
			num = 4f;
		}
		Ray mouseRay = this.Input.MouseRay;
		// Leads the touch along its velocity, scaled by the square root of its magnitude, so fast
		// flicks aim ahead. The tolerance across the motion widens more than the tolerance along
		// the view direction.
		Vector3 vector = this.Input.Velocity * ((!flag) ? 0.04f : 0.01f);
		float magnitude = vector.magnitude;
		float num2 = 0f;
		if (magnitude <= 1.4E-45f)
		{
			num2 = RayExt.DistanceSqrTo(mouseRay, entity.transform.position);
		}
		else
		{
			float num3 = Mathf.Pow(magnitude, 0.5f);
			vector *= num3;
			magnitude *= num3;
			Vector3 vector2 = entity.transform.position - vector;
			Vector3 vector3 = (Vector3)RayExt.ProjectTo(mouseRay, vector2);
			Vector3 vector4 = vector3 - vector2;
			float num4 = Vector3.Dot(vector4, this.Input.Velocity);
			Vector3 normalized = Vector3.Cross(this.Input.Velocity, mouseRay.direction).normalized;
			Vector3 normalized2 = Vector3.Cross(normalized, mouseRay.direction).normalized;
			float num5 = Vector3.Dot(vector4, normalized2) / (1f + 0.3f * magnitude);
			float num6 = Vector3.Dot(vector4, normalized) / (1f + 0.03f * magnitude);
			num2 = new Vector2(num5, num6).sqrMagnitude;
		}
		return num2 / num;
	}

	public void Update()
	{
		this.UpdateAutoMerge();
		switch (this.Input.Mode)
		{
		case GameActions.InputModes.EntityDrag:
		{
			Entity entity = this.Input.Entity;
			if (entity != null)
			{
				float sqrMagnitude = this.Input.Velocity.sqrMagnitude;
				Transform transform = entity.transform;
				Vector3 vector = this.Collide(this.Input.MouseRay);
				// Eases the dragged entity toward the touch point. The easing window shortens as
				// the drag speeds up, so fast drags follow more closely.
				transform.position = Vector3.Lerp(transform.position, vector, Easing.StatefulPowerInOut(this.Input.TimeSinceBegin, Time.deltaTime, 0.3f / (1f + sqrMagnitude * 0.02f), 3f));
			}
			break;
		}
		}
	}

	private void UpdateAutoMerge()
	{
		if (!this.autoMerge.IsValid)
		{
			return;
		}
		// Auto-merges are spaced at least 0.3 s apart in scaled time.
		if (Time.time <= this.autoMerge.NextMergeTime)
		{
			return;
		}
		if (this.autoMerge.Tower == null)
		{
			return;
		}
		Stage stage = this.autoMerge.Tower.Stage;
		if (stage == null)
		{
			return;
		}
		ETower etower = null;
		for (int i = 0; i < stage.Towers.Count; i++)
		{
			ETower etower2 = stage.Towers[i];
			// Picks the nearest tower that can merge with the chain tower. Whether CanMerge
			// excludes the tower itself is not checked here.
			if (etower2.CanMerge(this.autoMerge.Tower) && (etower == null || Vector3.Distance(etower2.transform.position, this.autoMerge.Tower.transform.position) < Vector3.Distance(etower.transform.position, this.autoMerge.Tower.transform.position)))
			{
				etower = etower2;
			}
		}
		if (etower != null)
		{
			ETower.MergeParameters mergeParameters = this.PerformMerge(this.autoMerge.Tower, etower);
			this.autoMerge.Tower = mergeParameters.Out_Tower;
			this.autoMerge.MergeTime = Time.time;
			this.autoMerge.MergeCount--;
			// The chain stops once a merge moves the result to the next stage.
			if (mergeParameters.IsNextStage)
			{
				this.BeginAutoMerge(null);
			}
		}
	}

	public void LateUpdate()
	{
		Vector3 vector = this.Input.Velocity;
		// Velocity shrinks to 1e-16 of its value each second, so its effect is almost gone within
		// a few frames.
		this.Input.Velocity = vector * Mathf.Pow(1E-16f, Time.deltaTime);
	}

	public void CancelInteraction(Performance performance)
	{
		switch (this.Input.Mode)
		{
		case GameActions.InputModes.EntityDrag:
		{
			this.Game.NotifyHolding(false);
			break;
		}
		}
		this.BeginInteraction(performance, GameActions.InputModes.None, null);
	}

	public void EndInteraction(Performance performance)
	{
		switch (this.Input.Mode)
		{
		case GameActions.InputModes.EntityTap:
		{
			// A tap counts only if it never escalated and moved less than 64 pixels. That is
			// looser than the 16-pixel drag threshold, so the touch may have left tap mode.
			if (!this.Input.IsActive && !this.IsDrag(performance, 64f) && this.Input.Entity != null)
			{
				CameraManager cameraManager = global::Singleton<Scene>.Instance.CameraManager;
				Ray ray = cameraManager.MainCamera.ScreenPointToRay(performance.ClickPosition);
				this.Input.Entity.NotifyTapped(ray);
			}
			break;
		}
		case GameActions.InputModes.EntityDrag:
		{
			Stage stage = (Stage)this.Input.Entity.Container;
			ESlot toggle = stage.TryGetSlotForEntity(this.Input.Entity);
			ESlot eslot = this.Input.Slot as ESlot;
			// A slot that holds something other than a tower is not treated as a drop target.
			if (eslot != null && eslot.BoundItem != null && !(eslot.BoundItem is ETower))
			{
				eslot = null;
			}
			ETower etower = (ETower)this.Input.Entity;
			ETower etower2 = ((eslot != null) ? ((ETower)eslot.BoundItem) : (this.Input.Slot as ETower));
			bool flag = false;
			if (etower != null && etower2 != null && etower.CanMerge(etower2))
			{
				ETower.MergeParameters mergeParameters = this.PerformMerge(etower, etower2);
				if (mergeParameters.HasOccurred)
				{
					flag = true;
					this.BeginAutoMerge(mergeParameters.Out_Tower);
				}
			}
			// Dropped on an empty slot with no merge: the tower moves into it and its old slot is
			// cleared.
			if (!flag && etower != null && etower2 == null && eslot != null)
			{
				if (toggle != null)
				{
					toggle.Bind(null, false);
				}
				if (eslot != null)
				{
					eslot.Bind(etower, false);
				}
				flag = true;
			}
			// No merge and no move: the tower is rebound to its original slot, which returns it
			// there.
			if (!flag)
			{
				if (toggle != null)
				{
					toggle.Bind(etower, false);
				}
				if (eslot != null)
				{
					eslot.Bind(etower2, false);
				}
			}
			this.Game.NotifyHolding(false);
			break;
		}
		case GameActions.InputModes.ScenePan:
		{
			WEarth wearth = this.Game.World as WEarth;
			if (wearth != null)
			{
				int num = Mathf.RoundToInt(wearth.StageIdF);
				float num2 = Mathf.Min(Screen.height, Screen.width) * 0.04f;
				// A quick flick past 4% of the shorter screen side that didn't reach the next
				// stage still advances one stage, in the direction of the scroll.
				if (num == wearth.StageId && performance.TimeDown < 0.3f && performance.TotalDrag > num2)
				{
					num = wearth.StageId + ((wearth.StageIdF > (float)wearth.StageId) ? 1 : -1);
				}
				num = Mathf.Clamp(num, 0, this.Game.GetMaxStage());
				wearth.SetActiveStageId(num, true);
				if (performance.TimeDown < 0.3f)
				{
					wearth.ForceStageChangeQuick();
				}
			}
			break;
		}
		}
		this.BeginInteraction(performance, GameActions.InputModes.None, null);
	}

	private ETower.MergeParameters PerformMerge(ETower tower0, ETower tower1)
	{
		ETower.MergeParameters mergeResult = tower0.GetMergeResult(tower1);
		if (!mergeResult.GetCanMerge())
		{
			return mergeResult;
		}
		// Both slots are cleared before merging. The result goes into tower1's slot if it is on
		// the same container, otherwise into a random free slot.
		ESlot eslot = tower0.Stage.TryGetSlotForEntity(tower0);
		ESlot eslot2 = tower1.Stage.TryGetSlotForEntity(tower1);
		if (eslot != null)
		{
			eslot.Bind(null, false);
		}
		if (eslot2 != null)
		{
			eslot2.Bind(null, false);
		}
		mergeResult.Animate = true;
		mergeResult = tower0.Merge(tower1, mergeResult, null);
		ETower out_Tower = mergeResult.Out_Tower;
		if (out_Tower != null)
		{
			ESlot eslot3 = eslot2;
			if (eslot3 == null || out_Tower.Container != eslot3.Container)
			{
				eslot3 = ((Stage)out_Tower.Container).TryGetSlotRandomAvailable();
			}
			if (eslot3 != null)
			{
				eslot3.Bind(out_Tower, false);
			}
		}
		return mergeResult;
	}

	private Vector3 Collide(Ray ray)
	{
		// Falls back to the horizontal plane at height 1. A hit on the stage sphere, widened by 1
		// for this ray test only, takes priority, then the stage plane if it is higher.
		Vector3 vector = (Vector3)RayExt.ProjectTo(ray, Vector3.up, 1f);
		World world = this.World;
		Stage stage = (world != null) ? world.Stage : null;
		if (stage == null)
		{
			return vector;
		}
		SphereCollider sphereCollider = stage.SphereCollider;
		if (sphereCollider != null)
		{
			RaycastHit raycastHit;
			float radius = sphereCollider.radius;
			sphereCollider.radius += 1f;
			bool flag = sphereCollider.Raycast(ray, out raycastHit, float.MaxValue);
			sphereCollider.radius = radius;
			if (flag)
			{
				return raycastHit.point;
			}
		}
		Transform planeCollider = stage.PlaneCollider;
		if (planeCollider != null)
		{
			Vector3 vector2 = (Vector3)RayExt.ProjectTo(ray, planeCollider.forward, planeCollider.position);
			if (vector2.y > vector.y)
			{
				return vector2;
			}
		}
		return vector;
	}

	private Entity Hittest(Ray mray)
	{
		Stage stage = this.World.Stage;
		return (stage != null) ? stage.HitTest(mray) : null;
	}

	private ESlot HittestSlot(Ray mray)
	{
		SSlotted sslotted = this.World.Stage as SSlotted;
		if (sslotted == null)
		{
			return null;
		}
		ESlot eslot = null;
		float num = float.MaxValue;
		for (int i = 0; i < sslotted.Slots.Count; i++)
		{
			ESlot eslot2 = sslotted.Slots[i];
			if (eslot2.Unlocked)
			{
				float num2 = RayExt.DistanceSqrTo(mray, eslot2.transform.position);
				if (num2 < num)
				{
					num = num2;
					eslot = eslot2;
				}
			}
		}
		return eslot;
	}

	public UIWorld GameUI;

	public GameActions.InputData Input;

	private CameraManager.Modification cameraModification;

	private GameActions.AutoMergeData autoMerge;

	private const float DragPower = 3f;

	public struct InputData
	{
		public float TimeSinceBegin
		{
			get
			{
				return GameActions.WorkingTime - this.BeginTime;
			}
		}

		public int CrateOpenCount;

		public GameActions.InputModes Mode;

		public bool IsActive;

		public float BeginTime;

		public Entity Entity;

		public Entity Slot;

		public Ray MouseRay;

		public Vector3 Delta;

		public Vector3 Velocity;
	}

	private struct AutoMergeData
	{
		public float NextMergeTime
		{
			get
			{
				return this.MergeTime + 0.3f;
			}
		}

		public bool IsValid
		{
			get
			{
				return this.MergeCount > 0 && this.Tower != null && this.Tower.Stage != null;
			}
		}

		public int MergeCount;

		public ETower Tower;

		public float MergeTime;
	}

	public enum InputModes
	{
		None,
		CameraPan,
		ScenePan,
		EntityDrag,
		EntityTap,
		TowerHold
	}
}
