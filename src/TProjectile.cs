/*
 * Animates a tower's projectiles from the time left until the next hit. Initialise detaches each
 * projectile under this object and hides it. SetTime shows it only during the last shootDur
 * seconds of each cycle, flies it toward the enemy's predicted position, and on reaching the hit
 * hides it and plays hit particles and sound.
 */
using UnityEngine;

public class TProjectile : TAttack
{
	public ProjectileData[] Projectiles;
	public ParticleSystem[] PART_HitParticles;
	public BulletBatch BulletTrails;
	public AudioSourceRandomizer Sound_Fire;
	public AudioSourceRandomizer Sound_Hit;
	public bool SoundOnlyFirstFire;

	public Vector3 ShootSwing = 4f * Vector3.up;
	public float ShootSpeed = 3f;

	public override void Initialise()
	{
		for(int i = 0; i < Projectiles.Length; i ++)
		{
			ProjectileData data = Projectiles[i];
			// The authored parent and local pose are recorded before reparenting, so each launch
			// starts from where that spot sits at that moment.
			data.Parent = data.Projectile.parent;
			data.LocalPosition = data.Projectile.localPosition;
			data.LocalRotation = data.Projectile.localRotation;
			data.Projectile.SetParent(transform, false);
			data.Projectile.gameObject.SetActive(false);
			// ProjectileData is a struct, so the changed copy must be written back to the array.
			Projectiles[i] = data;
		}
	}

	public override void Uninitialise()
	{
		for(int i = 0; i < Projectiles.Length; i ++)
		{
			ProjectileData data = Projectiles[i];
			data.Projectile.gameObject.SetActive(false);
		}
	}

	public override void SetTime(double timeTillHit, float shootDur, float shootInterval, Enemy enemy, Vector3 pivotPos)
	{
		for(int i = 0; i < Projectiles.Length; i ++)
		{
			ProjectileData data = Projectiles[i];
			Transform proj = data.Projectile;

			float modTime = Mathf.Repeat((float)(timeTillHit - data.TimeOffset), shootInterval);
			// boltL goes from 0 at shootDur seconds before the hit to 1 at the hit, e.g. shootDur
			// 0.5 and 0.25 s left give 0.5; outside that span the projectile is hidden.
			float boltL = Mathf.InverseLerp(shootDur, 0f, modTime);
			if(boltL <= 0f || boltL >= 1f)
			{
				// A projectile that is still visible has just finished its flight, so this is
				// where the hit effects fire.
				if(proj.gameObject.activeSelf)
				{
					NotifyGroundHit(proj.position);
					proj.gameObject.SetActive(false);
					proj.localScale = Vector3.one;
					proj.localPosition = Vector3.zero;
					proj.localRotation = Quaternion.identity;
					Sound_Hit.PlayOrNull();
				}
			}
			
			else
			{
				if(!proj.gameObject.activeSelf)
				{
					proj.gameObject.SetActive(true);
					data.FirePoint = data.Parent.TransformPoint(data.LocalPosition);
					data.FireDirection = data.Parent.rotation * data.LocalRotation * Vector3.forward;
					data.FireVariance = data.VarianceCentre + Vector3.Scale(UnityEngine.Random.insideUnitSphere, data.VarianceRandom);

					Projectiles[i] = data;
					
					if(i == 0 || !SoundOnlyFirstFire)
					{
						Sound_Fire.PlayOrNull();
					}
				}

				if(enemy != null)
				{
					// modTime is the time left until this projectile's hit, so the enemy is
					// sampled where it will be then.
					Vector3 epos = enemy.GetPositionAt(Game.Instance.time + modTime) + data.FireVariance;

					proj.position = GetProjectilePositionAt(i, epos, boltL);

					proj.rotation = Quaternion.Lerp(
						Quaternion.LookRotation(data.FireDirection),
						Quaternion.LookRotation(epos - pivotPos) * Quaternion.AngleAxis(35f * boltL * boltL, Vector3.right),
						boltL);
				}
				else
				{
					// Without a target the projectile keeps moving forward at 30 units per second.
					proj.position += proj.forward * Time.deltaTime * 30f;
				}
				proj.localScale = Vector3.one * Easing.PowerOut(1f, 0.5f, 2f, boltL);
			}
		}
	}

	public Vector3 GetProjectilePositionAt(int projId, Vector3 epos, float boltL)
	{
		ProjectileData data = Projectiles[projId];
		
		// Blends a straight push along the fire direction, capped at ShootSpeed, with the target
		// point raised by ShootSwing; at boltL 0.5 the result is the midpoint of FirePoint +
		// dir*min(dot,3)*0.5 and epos + 2*up, and at 1 it is epos.
		float dot = Vector3.Dot(data.FireDirection, epos - data.FirePoint);
		return Vector3.Lerp(
			data.FirePoint + data.FireDirection * (Mathf.Min(dot, ShootSpeed) * boltL), // move towards the target
			epos + ShootSwing * (1f - boltL), // then swing
			boltL);
	}
	
	private void NotifyGroundHit(Vector3 position)
	{
		// The hit point is moved along (0, -1, 1) by ProjectTo before the particle systems are
		// placed there.
		position = (new Ray(position, new Vector3(0, -1, 1))).ProjectTo(Vector3.up);
		for(int i = 0; i < PART_HitParticles.Length; i ++)
		{
			ParticleSystem part = PART_HitParticles[i];
			part.transform.position = position;
			part.Play();
		}
	}

	[System.Serializable]
	public struct ProjectileData
	{
		public Transform Projectile;
		public float TimeOffset;

		[System.NonSerialized]
		public Transform Parent;
		[System.NonSerialized]
		public Vector3 LocalPosition;
		[System.NonSerialized]
		public Quaternion LocalRotation;
		
		[System.NonSerialized]
		public Vector3 FirePoint;
		[System.NonSerialized]
		public Vector3 FireDirection;
		[System.NonSerialized]
		public Vector3 FireVariance;
		public Vector3 VarianceCentre;
		public Vector3 VarianceRandom;

		[System.NonSerialized]
		public BulletBatch.Instance Trail;
	}
}
