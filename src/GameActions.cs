/*
 * Turns touch gestures over the game world into taps, drags, long presses, stage scrolling and
 * tower merges. The begin, update, end and cancel handlers all change modes through the private
 * BeginInteraction, which tears down the outgoing mode before setting up the new one in the shared
 * Input record. A press starts as a tap on the hit entity, or as a scene pan on Earth when nothing
 * is hit. Dragging 16 pixels turns a draggable entity's tap into a drag, and holding a tower for
 * half a second opens its details. On release a dragged tower merges, moves to a slot or returns.
 * A successful merge starts a chain that Update advances every 0.3 seconds.
 */
using Common;
using UnityEngine;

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
	/// Unscaled time keeps tap and hold timing independent of the game's time scale.
	/// </summary>
	public static float WorkingTime
	{
		get
		{
			return Time.unscaledTime;
		}
	}

	/// <summary>
	/// Passing null sets the count to zero, which makes IsValid false and stops any chain in
	/// progress. Passing a tower seeds the allowed number of merges from the technology state and
	/// restarts the 0.3-second delay.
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
	/// A drag in progress is told it has stopped before Input is replaced. The whole record is then
	/// rebuilt, which resets velocity, slot and crate count before the new mode's setup runs.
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
				// The offset points 0.04 units from the ground point under the touch back toward
				// the camera. It is only created when no modification is already running.
				this.cameraModification = global::Singleton<Scene>.Instance.CameraManager.BeginModification(-0.04f * (RayExt.ProjectTo(ray, Vector3.up, 0f) - cameraManager.MainCamera.transform.position).normalized, Quaternion.identity, 0.04f, float.MaxValue);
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
		// Touching the tower that is currently auto-merging cancels its chain.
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
		Ray oldRay = camera.ScreenPointToRay(performance.OldPosition);
		Ray newRay = camera.ScreenPointToRay(performance.CurrentPosition);
		// A mode is only changed while no mode has become active yet. Past 16 pixels, a draggable
		// entity's tap becomes a drag, while a non-draggable one stays a tap. Held past 0.5
		// seconds without dragging, a tower becomes a hold; that hold sets IsActive, so the dialog
		// opens only once.
		if (!this.Input.IsActive)
		{
			if (this.IsDrag(performance, 16f))
			{
				bool beginPan = false;
				switch (this.Input.Mode)
				{
				case GameActions.InputModes.EntityTap:
				{
					Entity entity = this.Input.Entity;
					if (entity is IEntityDraggable)
					{
						this.BeginInteraction(performance, GameActions.InputModes.EntityDrag, entity);
						this.Input.IsActive = true;
					}
					break;
				}
				}
				// beginPan is never set here, so this pan branch does not run.
				if (beginPan)
				{
					this.BeginInteraction(performance, GameActions.InputModes.CameraPan, null);
					this.Input.IsActive = true;
				}
			}
			else if (this.Input.TimeSinceBegin > 0.5f)
			{
				ETower tower = this.Input.Entity as ETower;
				if (tower != null)
				{
					this.BeginInteraction(performance, GameActions.InputModes.TowerHold, tower);
				}
			}
		}
		// Delta is the world-space movement between the previous and current touch points on the
		// collision surface. Velocity accumulates it per second, with the frame time floored at
		// 0.01 so a tiny frame cannot spike it, and LateUpdate decays it.
		this.Input.Delta = this.Collide(newRay) - this.Collide(oldRay);
		this.Input.Velocity += this.Input.Delta / Mathf.Max(Time.deltaTime, 0.01f);
		this.Input.MouseRay = newRay;
		switch (this.Input.Mode)
		{
		case GameActions.InputModes.CameraPan:
		{
			if (this.Input.IsActive)
			{
				Ray centreRay = camera.ViewportPointToRay(new Vector3(0.5f, 0.5f));
				Vector3 centre = RayExt.ProjectTo(centreRay, Vector3.up, 0f);
				Vector3 newCentre = centre - (RayExt.ProjectTo(newRay, Vector3.up, 0f) - RayExt.ProjectTo(oldRay, Vector3.up, 0f));
				camera.transform.position += newCentre - centre;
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
			for (int i = 0; i < stage.Boxes.Count; i++)
			{
				// While the gesture is still a tap, sweeping across unopened boxes opens them,
				// capped at CrateOpenDragCount per gesture. After each tap the index is stepped
				// back so the same position is examined again.
				if (this.Input.CrateOpenCount >= this.Game.Technology.State.CrateOpenDragCount)
				{
					break;
				}
				EBox box = stage.Boxes[i];
				if (!box.IsOpened)
				{
					if (box.Raycast(this.Input.MouseRay, 10000f) != null)
					{
						box.NotifyTapped(this.Input.MouseRay);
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
				this.Input.Entity.transform.position += this.Input.Delta;
			}
			// Picks the drop target. On a slotted stage it is the best-scoring unlocked slot under
			// 25. Otherwise it is another tower scoring at most 1, and with <= a later tower wins
			// ties.
			Stage stage = (this.Input.Entity == null) ? null : (this.Input.Entity.Container as Stage);
			this.Input.Slot = null;
			float bestDistance = 25f;
			SSlotted sslotted = stage as SSlotted;
			if (sslotted != null)
			{
				for (int j = 0; j < sslotted.Slots.Count; j++)
				{
					ESlot eslot = sslotted.Slots[j];
					if (eslot.Unlocked)
					{
						float distanceToInput = this.GetDistanceToInput(eslot);
						if (distanceToInput < bestDistance)
						{
							bestDistance = distanceToInput;
							this.Input.Slot = eslot;
						}
					}
				}
			}
			else if (stage != null)
			{
				bestDistance = Mathf.Min(bestDistance, 1f);
				for (int k = 0; k < stage.Towers.Count; k++)
				{
					if (stage.Towers[k] != this.Input.Entity)
					{
						float distanceToInput = this.GetDistanceToInput(stage.Towers[k]);
						if (distanceToInput <= bestDistance)
						{
							bestDistance = distanceToInput;
							this.Input.Slot = stage.Towers[k];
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
				float stageF = wearth.StageIdF;
				float maxStage = this.Game.GetMaxStage();
				stageF = this.STForm(stageF);
				maxStage = this.STForm(maxStage);
				// STForm warps stage positions before the soft clamp and STFormI undoes it
				// afterwards. A drag across the full screen height moves half a unit in the warped
				// space, and dragging up moves toward lower stages.
				stageF = Mathf2.SoftClamp(stageF, -performance.Delta.y / Screen.height / 2f, 0f, maxStage, 50f);
				stageF = this.STFormI(stageF);
				wearth.StageIdF = stageF;
			}
			break;
		}
		}
	}

	private float STForm(float value)
	{
		// The fractional part f maps to log3(2f+1), so 0 stays 0 and 1 stays 1, while 0.5 becomes
		// log3(2) ≈ 0.63. STFormI inverts this with (3^f − 1)/2, taking 0.63 back to 0.5.
		return Mathf.Floor(value) + Mathf.Log(2f * Mathf.Repeat(value, 1f) + 1f) / Mathf.Log(3f);
	}

	private float STFormI(float value)
	{
		return Mathf.Floor(value) + (Mathf.Pow(3f, Mathf.Repeat(value, 1f)) - 1f) / 2f;
	}

	/// <summary>
	/// The score is the squared distance from the touch ray divided by a weight. Mergeable targets
	/// get weight 4, so they win from twice the distance. An occupied slot whose item cannot merge
	/// returns MaxValue, which excludes it. A slot holding the dragged entity itself counts as
	/// empty.
	/// </summary>
	private float GetDistanceToInput(Entity entity)
	{
		float weight = 1f;
		bool canMerge = false;
		ESlot eslot = entity as ESlot;
		if (eslot != null && eslot.BoundItem != null && eslot.BoundItem != this.Input.Entity)
		{
			if (this.Input.Entity is ETower && eslot.BoundItem is ETower && ((ETower)eslot.BoundItem).CanMerge((ETower)this.Input.Entity))
			{
				canMerge = true;
			}
			if (!canMerge)
			{
				return float.MaxValue;
			}
			weight = 4f;
		}
		if (entity is ETower && this.Input.Entity is ETower && ((ETower)entity).CanMerge((ETower)this.Input.Entity))
		{
			weight = 4f;
		}
		Ray mouseRay = this.Input.MouseRay;
		// Leads the touch along its velocity, scaled by the square root of its magnitude, so fast
		// flicks aim ahead. The tolerance along the motion widens more than the tolerance across
		// it.
		Vector3 lead = this.Input.Velocity * ((!canMerge) ? 0.04f : 0.01f);
		float magnitude = lead.magnitude;
		float distanceSqr = 0f;
		if (magnitude <= float.Epsilon)
		{
			distanceSqr = RayExt.DistanceSqrTo(mouseRay, entity.transform.position);
		}
		else
		{
			// Example: a lead of length 4 is scaled by 2, becoming 8. The along-motion offset is
			// then divided by 3.4 and the sideways offset by 1.24.
			float leadScale = Mathf.Pow(magnitude, 0.5f);
			lead *= leadScale;
			magnitude *= leadScale;
			Vector3 aimPoint = entity.transform.position - lead;
			Vector3 offset = RayExt.ProjectTo(mouseRay, aimPoint) - aimPoint;
			// side is perpendicular to both the velocity and the view ray. motion is the velocity
			// direction with its component along the ray removed.
			Vector3 side = Vector3.Cross(this.Input.Velocity, mouseRay.direction).normalized;
			Vector3 motion = Vector3.Cross(side, mouseRay.direction).normalized;
			float alongMotion = Vector3.Dot(offset, motion) / (1f + 0.3f * magnitude);
			float sideways = Vector3.Dot(offset, side) / (1f + 0.03f * magnitude);
			distanceSqr = new Vector2(alongMotion, sideways).sqrMagnitude;
		}
		return distanceSqr / weight;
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
				Vector3 target = this.Collide(this.Input.MouseRay);
				// The easing duration argument shrinks with speed: at a speed of 10 it is
				// 0.3/(1+2) = 0.1.
				transform.position = Vector3.Lerp(transform.position, target, Easing.StatefulPowerInOut(this.Input.TimeSinceBegin, Time.deltaTime, 0.3f / (1f + sqrMagnitude * 0.02f), DragPower));
			}
			break;
		}
		}
	}

	/// <summary>
	/// Performs at most one merge per 0.3 seconds, pairing the chain's tower with the nearest
	/// mergeable tower on its stage. The chain continues with the result and one fewer merge
	/// remaining. A merge that reaches the next stage ends the chain. When no partner exists,
	/// MergeTime is unchanged, so the search repeats every frame.
	/// </summary>
	private void UpdateAutoMerge()
	{
		if (!this.autoMerge.IsValid)
		{
			return;
		}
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
		ETower nearest = null;
		for (int i = 0; i < stage.Towers.Count; i++)
		{
			ETower candidate = stage.Towers[i];
			if (candidate.CanMerge(this.autoMerge.Tower) && (nearest == null || Vector3.Distance(candidate.transform.position, this.autoMerge.Tower.transform.position) < Vector3.Distance(nearest.transform.position, this.autoMerge.Tower.transform.position)))
			{
				nearest = candidate;
			}
		}
		if (nearest != null)
		{
			ETower.MergeParameters mergeParameters = this.PerformMerge(this.autoMerge.Tower, nearest);
			this.autoMerge.Tower = mergeParameters.Out_Tower;
			this.autoMerge.MergeTime = Time.time;
			this.autoMerge.MergeCount--;
			if (mergeParameters.IsNextStage)
			{
				this.BeginAutoMerge(null);
			}
		}
	}

	public void LateUpdate()
	{
		// After one second the velocity keeps 1e-16 of its value. At 60 fps that is a factor of
		// about 0.54 per frame.
		this.Input.Velocity *= Mathf.Pow(1E-16f, Time.deltaTime);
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
			// The 64-pixel limit is looser than the 16 used for promotion, because a non-draggable
			// entity stays a tap beyond 16 pixels.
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
			// The target tower is either the aimed slot's item or a tower aimed at directly; a
			// slot holding a non-tower is dropped. A merge is tried first. Failing that, an empty
			// slot takes the tower and its old slot is cleared. Otherwise the old slot rebinds the
			// tower and the aimed slot rebinds its own item, putting both back.
			Stage stage = (Stage)this.Input.Entity.Container;
			ESlot oldSlot = stage.TryGetSlotForEntity(this.Input.Entity);
			ESlot eslot = this.Input.Slot as ESlot;
			if (eslot != null && eslot.BoundItem != null && !(eslot.BoundItem is ETower))
			{
				eslot = null;
			}
			ETower tower = (ETower)this.Input.Entity;
			ETower target = ((eslot != null) ? ((ETower)eslot.BoundItem) : (this.Input.Slot as ETower));
			bool handled = false;
			if (tower != null && target != null && tower.CanMerge(target))
			{
				ETower.MergeParameters mergeParameters = this.PerformMerge(tower, target);
				if (mergeParameters.HasOccurred)
				{
					handled = true;
					this.BeginAutoMerge(mergeParameters.Out_Tower);
				}
			}
			if (!handled && tower != null && target == null && eslot != null)
			{
				if (oldSlot != null)
				{
					oldSlot.Bind(null, false);
				}
				if (eslot != null)
				{
					eslot.Bind(tower, false);
				}
				handled = true;
			}
			if (!handled)
			{
				if (oldSlot != null)
				{
					oldSlot.Bind(tower, false);
				}
				if (eslot != null)
				{
					eslot.Bind(target, false);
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
				int stageId = Mathf.RoundToInt(wearth.StageIdF);
				float flickDistance = Mathf.Min(Screen.height, Screen.width) * 0.04f;
				// A quick flick that would round back to the current stage still moves one stage
				// in the scrolled direction. It must last under 0.3 seconds and travel more than
				// 4% of the shorter screen side, about 43 pixels on a 1080-pixel side.
				if (stageId == wearth.StageId && performance.TimeDown < 0.3f && performance.TotalDrag > flickDistance)
				{
					stageId = wearth.StageId + ((wearth.StageIdF > wearth.StageId) ? 1 : -1);
				}
				stageId = Mathf.Clamp(stageId, 0, this.Game.GetMaxStage());
				wearth.SetActiveStageId(stageId, true);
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

	/// <summary>
	/// If the merge is not possible, the result is returned untouched. Otherwise both towers are
	/// unbound from their slots before merging. The merged tower takes tower1's slot when it is in
	/// the same container, and otherwise a random free slot on its own stage.
	/// </summary>
	private ETower.MergeParameters PerformMerge(ETower tower0, ETower tower1)
	{
		ETower.MergeParameters mergeResult = tower0.GetMergeResult(tower1);
		if (!mergeResult.GetCanMerge())
		{
			return mergeResult;
		}
		ESlot slot0 = tower0.Stage.TryGetSlotForEntity(tower0);
		ESlot slot1 = tower1.Stage.TryGetSlotForEntity(tower1);
		if (slot0 != null)
		{
			slot0.Bind(null, false);
		}
		if (slot1 != null)
		{
			slot1.Bind(null, false);
		}
		mergeResult.Animate = true;
		mergeResult = tower0.Merge(tower1, mergeResult, null);
		ETower mergedTower = mergeResult.Out_Tower;
		if (mergedTower != null)
		{
			ESlot resultSlot = slot1;
			if (resultSlot == null || mergedTower.Container != resultSlot.Container)
			{
				resultSlot = ((Stage)mergedTower.Container).TryGetSlotRandomAvailable();
			}
			if (resultSlot != null)
			{
				resultSlot.Bind(mergedTower, false);
			}
		}
		return mergeResult;
	}

	private Vector3 Collide(Ray ray)
	{
		// The baseline is the ray's hit on the horizontal plane at height 1.
		Vector3 point = RayExt.ProjectTo(ray, Vector3.up, 1f);
		World world = this.World;
		Stage stage = (world != null) ? world.Stage : null;
		if (stage == null)
		{
			return point;
		}
		SphereCollider sphereCollider = stage.SphereCollider;
		if (sphereCollider != null)
		{
			RaycastHit raycastHit;
			float radius = sphereCollider.radius;
			// The sphere collider is enlarged by 1 only for this raycast and its radius is
			// restored straight after.
			sphereCollider.radius += 1f;
			bool hit = sphereCollider.Raycast(ray, out raycastHit, float.MaxValue);
			sphereCollider.radius = radius;
			if (hit)
			{
				return raycastHit.point;
			}
		}
		Transform planeCollider = stage.PlaneCollider;
		if (planeCollider != null)
		{
			Vector3 planePoint = RayExt.ProjectTo(ray, planeCollider.forward, planeCollider.position);
			// The stage plane is used only where it lies above the baseline.
			if (planePoint.y > point.y)
			{
				return planePoint;
			}
		}
		return point;
	}

	private Entity Hittest(Ray mray)
	{
		Stage stage = this.World.Stage;
		return (stage != null) ? stage.HitTest(mray) : null;
	}

	/// <summary>
	/// Returns the unlocked slot nearest the ray by squared distance, or null when the stage has no
	/// slots.
	/// </summary>
	private ESlot HittestSlot(Ray mray)
	{
		SSlotted sslotted = this.World.Stage as SSlotted;
		if (sslotted == null)
		{
			return null;
		}
		ESlot best = null;
		float bestDistance = float.MaxValue;
		for (int i = 0; i < sslotted.Slots.Count; i++)
		{
			ESlot slot = sslotted.Slots[i];
			if (slot.Unlocked)
			{
				float distance = RayExt.DistanceSqrTo(mray, slot.transform.position);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = slot;
				}
			}
		}
		return best;
	}

	public UIWorld GameUI;

	public GameActions.InputData Input;

	private CameraManager.Modification cameraModification;

	private GameActions.AutoMergeData autoMerge;

	private const float DragPower = 3f;

	/// <summary>
	/// Per-gesture state. It is replaced wholesale on every mode change, so nothing carries over
	/// between modes.
	/// </summary>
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

		/// <summary>
		/// The drop target found during a drag, which is either an ESlot or an ETower.
		/// </summary>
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
				// A chain runs only while merges remain and its tower is still on a stage.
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
