/*
 * A flying entity that follows a Pathing walker and drops a reward bag when tapped. PhoenixManager
 * creates it and calls InitialiseManager. Update keeps it hidden until Delay has passed since
 * spawn, then moves it along the path and destroys it at the end. A tap hides the body and
 * switches Update to animating the bag toward the stage. The bag delivers premium or standard
 * currency, and the bird is then removed through Manager.
 */
using System;
using UnityEngine;

public class Phoenix : Entity
{
	public float Speed = 10f;
	public float Delay;

	public float BonusFactor = 1f;

	public Transform Body;
	public Transform Bag;

	public AnimationCurve A_BagScale;

	[NonSerialized]
	public PhoenixManager Manager;

	private Pathing.Walker walker;

	/// <summary>
	/// -1 marks untapped; any other value is the Time.time of the tap.
	/// </summary>
	private float tapTime = -1;
	public bool IsTapped => tapTime != -1;

	public AudioSourceRandomizer Sound_SpawnBird;
	public AudioSourceRandomizer Sound_TapBird;

	public float TimeSinceTap => Time.time - tapTime;

	public IncomeDisplay IncomeDisplay;
	
	public Phoenix()
	{
		EnableTapInteract();
	}
	
	/// <summary>
	/// Sets tapTime far in the past, which keeps IsTapped true, so UpdateBagDrop sees a long time
	/// since the tap.
	/// </summary>
	public void OnDisable()
	{
		if (IsTapped)
		{
			tapTime = -1_000;
			UpdateBagDrop();
		}
	}
	
	public void InitialiseManager(PhoenixManager manager, Pathing.Walker walker)
	{
		this.Manager = manager;
		this.walker = walker;
		
		Sound_SpawnBird.PlayOrNull();
		
		Body.gameObject.SetActive(Delay == 0f);
		Bag.gameObject.SetActive(Delay == 0f);
	}

	public void Update()
	{
		if (TimeSinceSpawn < Delay)
			return;
		
		if (!IsTapped && !Bag.gameObject.activeSelf)
		{
			Body.gameObject.SetActive(true);
			Bag.gameObject.SetActive(true);
		}

		if (IsTapped)
		{
			// Drop Bag
			UpdateBagDrop();
			return;
		}
		
		walker.MoveForward(Speed * Time.deltaTime);
		walker.PushToTransform(transform, 0.1f);

		if (walker.IsAtEnd)
			Kill();
	}

	private void UpdateBagDrop()
	{
		float timeSinceTap = TimeSinceTap;
		
		// The drop starts 0.4 seconds after the tap; the bag lands when dropT reaches 1.
		float dropT = Easing.StatefulPowerIn((timeSinceTap - 0.4f), Time.deltaTime, 1f, 6f);

		Stage s = Game.World.Stage;

		Vector3 dropPos = Bag.transform.position.XZ().Y(0f);

		if (s.SphereCollider != null)
			dropPos = s.SphereCollider.ClosestPoint(Bag.transform.position);
		
		if (timeSinceTap > 0f)
		{
			Bag.transform.localScale = Vector3.one * A_BagScale.Evaluate(timeSinceTap);
			Bag.transform.position = Vector3.Lerp(Bag.transform.position, dropPos, dropT);
		}

		if (dropT >= 1f && Bag.gameObject.activeSelf)
		{
			Bag.gameObject.SetActive(false);

			// One drop in four gives premium, ceil(0.5 × BonusFactor), which is 1 at the default
			// factor. Otherwise standard is 30 seconds of income, at least 1,000, times
			// BonusFactor, e.g. 200 per second gives 6,000.
			ResourceSet set = UnityEngine.Random.value < 0.25f
				? new ResourceSet(Currency.Premium, Mathf.Ceil(0.5f * BonusFactor))
				: new ResourceSet(Currency.Standard, 
						Mathf.Max(1_000f, Game.EstimateIncomePerSecond() * 30f) * BonusFactor);

			Game.Deliver(new Game.ResourceDelivery(set, 0.8f, set.ResourceId == Currency.Standard ? 1f : 0.5f)
				.SetSourceWorld(dropPos).MakeBounce(new Vector3(1f, 0f, 1f), Vector3.zero), true);

			if (IncomeDisplay != null)
			{
				IncomeDisplay.Create(Container.transform, dropPos, set);
			}

			Kill();
		}
	}

	public override bool NotifyTapped(Ray ray)
	{
		if (IsTapped)
			return base.NotifyTapped(ray);
		
		tapTime = Time.time;
		Body.gameObject.SetActive(false);

		Manager.PoofParticles.transform.position = transform.position;
		Manager.PoofParticles.Play();
		
		Sound_TapBird.PlayOrNull();
		
		return true;
	}

	private void Kill()
	{
		Manager.Remove(this);
		Destroy(gameObject);
	}
}
