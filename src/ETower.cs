/*
 * Runs a placed tower: aiming its pivot at the schedule manager's next enemy, driving its
 * projectile component and shoot animation in step with a per-tower phase, and handling dragging,
 * tapping and merging with another tower of the same type. Initialise registers the tower with the
 * stage's ScheduleManager and Uninitialise removes it. LateUpdate reads the target and the time
 * until the hit from that manager each frame, then passes the time left to TProjectile.SetTime and
 * uses shootPhase to keep the animator cycle aligned. A merge deregisters both towers, creates the
 * next TowerType, possibly on the next stage, and then animates or destroys the originals.
 */
using System;
using UnityEngine;

public partial class ETower : Entity, IEntityDraggable
{
	public ETower()
	{
		EnableTapInteract();
	}

	public Stage Stage {get{return (Stage)Container;}}
	/// <summary>
	/// Pivot's rest rotation relative to the tower root, captured in Awake and reapplied after
	/// every aim so the model's authored offset is kept.
	/// </summary>
	public Quaternion Pivot_Rotation {get;private set;}
	public Vector3 Pivot_LScale {get;private set;}
	public bool IsDragging {get{return isDragging;}}
	public float TimeSinceDragging {get{return Time.time - dragTime;}}
	public bool IsAttacking {get{return isAttacking;}}
	public float TimeSinceAttacking {get{return Time.time - attackTime;}}
	public float ShootPhase {get{return shootPhase;}}
	public float ShootInterval {get{return Type.ShootInterval;}}
	public float Damage {get{return Type.Damage;}}
	public float DPS {get{return Type.DPS;}}

	[NonSerialized]
	public TowerType Type;
	public Transform Pivot;
	public Transform IncomePivot;
	public Transform Base;
	public Transform[] FragmentLocations;
	[NonSerialized]
	public string[] FragmentNames;
	public BakedFragmentData BakedFragmentData;
	public TProjectile _Projectiles;
	
	public Animator Animator;
	public ShadowProject[] Shadows;
	private MeshRenderer[] Renderers;
	
	public bool RequireShootCmd;
	public bool RequireLiftCmd;

	[NonSerialized]
	private float dragTime;
	[NonSerialized]
	private bool isDragging;
	[NonSerialized]
	private float attackTime;
	[NonSerialized]
	private bool isAttacking = true;
	[NonSerialized]
	private float shootPhase;
	
	public RotationConstraints Rotation = new RotationConstraints {Horizontal = true, Vertical = true};

	private Enemy lastTarget;
	private double lastTargetTime;

	/// <summary>
	/// A tower without a Type is switched off at once, so the code below and later callbacks can
	/// rely on Type being set.
	/// </summary>
	public void Awake()
	{
		if(Type == null)
		{
			gameObject.SetActive(false);
			return;
		}

		if(Pivot != null)
		{
			Pivot_Rotation = Quaternion.Inverse(transform.rotation) * Pivot.rotation;
			Pivot_LScale = (Pivot.localScale);
		}
		if(_Projectiles != null)
		{
			_Projectiles.Initialise();
		}

		Renderers = GetComponentsInChildren<MeshRenderer>();
	}

	public void SetVisible(bool enabled)
	{
		for(int i = 0; i < Renderers.Length; i ++)
		{
			Renderers[i].enabled = enabled;
		}
	}

	public override void Initialise(EntityContainer container)
	{
		base.Initialise(container);
		
		Stage stage = Stage;
		if(stage.ScheduleManager != null)
		{
			stage.ScheduleManager.RegisterTower(this, true);
		}

		// Towers created within a second of activation get a random phase so they do not all fire
		// together; a later tower is phased from the current time plus 0.4 s.
		if(container.TimeSinceActivation <= 1f)
		{
			shootPhase = UnityEngine.Random.value * ShootInterval;
		}
		else
		{
			// Mathf.Repeat keeps the phase in [0, ShootInterval), e.g. time 7.0 and interval 2
			// give 1.4.
			shootPhase = Mathf.Repeat(time + 0.4f, ShootInterval);
		}
	}
	public override void Uninitialise()
	{
		Stage stage = Stage;
		if(stage.ScheduleManager != null)
		{
			stage.ScheduleManager.RegisterTower(this, false);
		}
		if(_Projectiles != null)
		{
			_Projectiles.Uninitialise();
		}

		base.Uninitialise();
	}

	public Enemy GetEnemy()
	{
		return lastTarget;
	}

	public void LateUpdate()
	{
		double timeTillHit = 0;
		Stage stage = Stage;
		if(isAttacking)
		{
			// timeTillHit comes back as an absolute time; it is turned into time left further down
			// by subtracting dtime.
			Enemy enemy = stage.ScheduleManager == null ? null : stage.ScheduleManager.GetNextEnemy(this, out timeTillHit);
			if(enemy != lastTarget)
			{
				lastTarget = enemy;
				// Recording when the target changed restarts the easing below, so the pivot turns
				// smoothly onto each new target.
				lastTargetTime = dtime;
			}
			
			if(enemy != null && Pivot != null)
			{
				Quaternion cur = transform.rotation;
				Quaternion tgt = Quaternion.LookRotation(enemy.transform.position - transform.position, Vector3.up);
				// The aim is expressed relative to the tower root so the constraints below act on
				// the tower's own axes.
				tgt = Quaternion.Inverse(cur) * tgt;
				if(!Rotation.Horizontal)
				{
					Vector3 dir = tgt * Vector3.up;
					// With horizontal turning off, only the up vector is kept and forward is
					// rebuilt at right angles to the local X axis, leaving pitch only.
					tgt = Quaternion.LookRotation(Vector3.Cross(Vector3.right, dir), dir);
				}
				if(!Rotation.Vertical)
				{
					// With vertical turning off, forward is flattened onto the local XZ plane,
					// leaving yaw only.
					tgt = Quaternion.LookRotation(Vector3.Scale(new Vector3(1,0,1), tgt * Vector3.forward), Vector3.up);
				}
				
				float regainFactor = Easing.StatefulPowerInOut((float)(dtime - lastTargetTime), Time.deltaTime, 1f, 2f);

				// Converts the aim into Pivot's parent space, because it is assigned to
				// localRotation.
				tgt = Quaternion.Inverse(Pivot.parent.rotation) * cur * tgt;
				tgt *= Pivot_Rotation;
				Pivot.localRotation = Quaternion.Lerp(Pivot.localRotation, tgt, regainFactor);
			}
			
			double timeLeft = timeTillHit - dtime;
			// A hit time already passed is pushed 100 s ahead.
			if(timeLeft < 0)
			{
				timeLeft = 100;
			}

			Vector3 attackPosition = Pivot != null ? Pivot.position : transform.position;
			if(_Projectiles != null)
			{
				_Projectiles.SetTime(timeLeft, 0.5f, ShootInterval, enemy, attackPosition);
			}
		}
		else
		{
			if(Pivot != null)
			{
				Quaternion cur = transform.rotation;
				Quaternion tgt = Quaternion.identity;
				
				tgt = Quaternion.Inverse(Pivot.parent.rotation) * cur * tgt;
				tgt *= Pivot_Rotation;
				// When not attacking the pivot eases back to its rest pose, timed from the moment
				// attacking stopped.
				Pivot.localRotation = Quaternion.Lerp(Pivot.localRotation, tgt, Easing.StatefulPowerInOut((float)TimeSinceAttacking, Time.deltaTime, 0.5f, 2f));
			}
			
			if(_Projectiles != null)
			{
				_Projectiles.SetTime(0, 0.5f, ShootInterval, null, Vector3.zero);
			}
		}

		if(Animator != null && Animator.isActiveAndEnabled)
		{
			AnimatorStateInfo state = Animator.GetCurrentAnimatorStateInfo(0);
			if(state.IsName("Shoot"))
			{
				if(isAttacking)
				{
					double realCyclePoint = dtime - ShootPhase;
					// Floor-based modulo keeps the cycle point non-negative even when dtime is
					// earlier than the phase.
					realCyclePoint -= Math.Floor(realCyclePoint / ShootInterval) * ShootInterval;
					float realStateTime = (float)realCyclePoint;

					// Drift is the expected minus the actual fraction of the cycle, wrapped to
					// [-0.5, 0.5] and turned into seconds: interval 2, cycle point 1.3 gives 0.65;
					// normalizedTime 3.6 gives 0.6; with a 2 s clip the drift is 0.1 s, above
					// 0.05, so the animator jumps to 0.65.
					float drift = realStateTime / ShootInterval - state.normalizedTime % 1f;
					drift = (drift - Mathf.Round(drift)) * state.length;
					if(Mathf.Abs(drift) > 0.05f)
					{
						Animator.Play(state.shortNameHash, 0, realStateTime / ShootInterval);
					}
				}
				else
				{
					// While idle the shoot clip is rewound to its start and frozen by speed 0
					// below.
					if(state.normalizedTime > 0.05f)
					{
						Animator.Play(state.shortNameHash, 0, 0f);
					}
				}

				Animator.speed = isAttacking ? 1 : 0;
			}
		}

		// InverseLerp clamps to 0..1, so the spawn scale-up runs over the first 0.3 s and then
		// holds.
		transform.localScale = Vector3.one * Easing.PowerOut(0.3f, 1f, 3f, Mathf.InverseLerp(0f, 0.3f, TimeSinceSpawn));
	}

	/// <summary>
	/// Wraps an index onto the baked fragment parents, e.g. count 4 and fragId 6 give 2; -1 means
	/// there are none.
	/// </summary>
	private int TransformFragId(int fragId)
	{
		int count = GetFragmentLocationsCount();
		if(count == 0)
		{
			return -1;
		}

		return fragId % count;
	}

	/// <summary>
	/// Pulls the text between "Fragment (" and the first ")", e.g. "Fragment (12)" gives "12"; a
	/// name without the prefix is only cut at its first ")".
	/// </summary>
	public static string GetFragmentName(string name)
	{
		if(name.StartsWith("Fragment ("))
		{
			name = name.Substring("Fragment (".Length);
		}
		int endBracket = name.IndexOf(")");
		if(endBracket >= 0)
		{
			name = name.Substring(0, endBracket);
		}

		return name;
	}

	public TowerFragmentData.FragmentLocation GetFragmentLocation(int fragId)
	{
		fragId = TransformFragId(fragId);
		
		return new TowerFragmentData.FragmentLocation(fragId, this);
	}
	
	public int GetFragmentLocationsCount()
	{
		return BakedFragmentData.Parents.Length;
	}
}

public partial class ETower
{
	/// <summary>
	/// Merging needs two distinct towers of the same type.
	/// </summary>
	public bool CanMerge(ETower other)
	{
		return other != null && other != this && Type == other.Type;
	}

	public MergeParameters GetMergeResult(ETower other)
	{
		Stage stage = Stage;
		// GetNext returns null after the stage's last type, and the merge then produces the first
		// type of the next stage.
		TowerType type = stage.TowerTypes.GetNext(Type);
		if(type == null)
		{
			//See if next stage has any towers
			WEarth earth = stage.World as WEarth;
			stage = earth.GetNextStage(stage);
			type = stage.TowerTypes != null ? stage.TowerTypes.GetFirst() : null;
		}

		return new MergeParameters
		{
			Stage = stage,
			Type = type,
			IsNextStage = Stage != stage
		};
	}
	
	public MergeParameters Merge(ETower other, MergeParameters result, ESlot slot = null)
	{
		// Both towers are deregistered before the new tower is created, so the schedule manager no
		// longer targets for them.
		Deregister();
		other.Deregister();
		
		Stage stage = result.Stage;
		bool anyNewTower = false;
		if(result.Type != null)
		{
			TowerType type = result.Type;
			Stage.TowerCreateParameters createParams = new Stage.TowerCreateParameters
			{
				Currency = Currency.Free,
				TowerType = type
			};
			createParams = stage.CreateTower(createParams);
			ETower tower = createParams.Out_Tower;

			// The merged tower is only placed between the two sources when it lands on the same
			// stage.
			if(stage == Container)
			{
				tower.transform.position = (transform.position + other.transform.position)/2f;
				tower.transform.rotation = Quaternion.Lerp(transform.rotation, other.transform.rotation, 0.5f);
			}
			
			result.Out_IsNew = createParams.Out_IsNew;
			result.Out_Tower = tower;
			anyNewTower = true;
		}

		// Reaching the fourth entry of Game.Earth.Stages counts as a result even when no tower was
		// created.
		if(result.Stage == Game.Earth.Stages[3])
		{
			// Level castle
			Game.LevelCastle();
			anyNewTower = true;
		}

		result.HasOccurred = anyNewTower;

		Game.NotifyTowerMerge(this, other, result);

		if(result.Animate)
		{
			// In the animated path the two source towers are handed to the merge animation rather
			// than destroyed here.
			result.Out_Anim = Game.BeginMergeAnimation(result.Out_Tower, other, this);
			if(result.Out_Tower != null && result.Out_IsNew)
			{
				if(Game.Stats.PrestigeCount == 0)
				{
					Game.BeginShowoffAnimation(result.Out_Tower);
				}
			}
		}
		else
		{
			other.Destroy();
			Destroy();
		}

		return result;
	}

	public override bool NotifyTapped(Ray ray)
	{
		shootPhase = time; // Delay shooting
		return base.NotifyTapped(ray);
	}

	public override void NotifyDragging(bool dragging)
	{
		ESlot slot = Stage.TryGetSlotForEntity(this);
		if(slot != null)
		{
			// While dragged the tower is reparented to the container, keeping its world pose, and
			// returns under the slot's pivot when dropped.
			transform.SetParent(dragging ? Container.transform : slot.Pivot, true);
		}
		dragTime = UnityEngine.Time.time;
		isDragging = dragging;
		
		if(Animator != null && RequireLiftCmd)
		{
			Animator.SetBool("Hold", dragging);
			Animator.Play("Lift");
		}
		
		base.NotifyDragging(dragging);
	}

	public void SetAttacking(bool attacking)
	{
		if(isAttacking == attacking)
		{
			return;
		}

		isAttacking = attacking;
		// attackTime changes only on a real transition, because TimeSinceAttacking times the
		// return to rest.
		attackTime = Time.time;
	}

	public struct MergeParameters
	{
		public Stage Stage;
		public TowerType Type;
		public bool Animate;
		public bool IsNextStage;

		// Out
		public bool Out_IsNew;
		public ETower Out_Tower;
		public Anim_Merge Out_Anim;
		public bool HasOccurred;
		
		public bool GetCanMerge()
		{
			// Merging into the next stage needs free tower space there; a same-stage merge always
			// allows it.
			if(IsNextStage)
			{
				return Stage.HasTowerSpace();
			}
			return true;
		}
	}

	[Serializable]
	public struct RotationConstraints
	{
		public bool Horizontal;
		public bool Vertical;
	}
}

public partial class ETower
{
	public Vector3 GetIncomePosition()
	{
		Transform pivot = IncomePivot != null ? IncomePivot : transform;
		
		// The income point sits Type.IncomeOffsetY along the pivot's local Y axis.
		return pivot.TransformPoint(0, Type.IncomeOffsetY, 0);
	}
}
