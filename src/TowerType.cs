/*
 * Defines one tower type's stats, prefab, display data and costs, and derives damage per second,
 * income per second, and the cost of the next build from the build count and technology factors.
 */
using System;
using UnityEngine;

public class TowerType : MonoBehaviour
{
	public float Damage = 1f;
	public float ShootInterval = 2f;
	public ETower Prefab;
	public float ShootShake = 0.01f;
	public float[] ShootOffsets;
	public ResourceSet IncomePerShot = new ResourceSet(Currency.Standard, 1f);
	public int TowerId = -1;
	public BakedFragmentDataShared BakedFragmentShared;
	public bool NotNotable;
	public float IncomeOffsetY;
	public DisplayData Display;
	public float ShowoffScale = 1f;
	public Vector3 ShowOffOffset = Vector3.zero;
	public Quaternion ShowOffRotation = Quaternion.identity;

	public CostData		StandardCost = new CostData(new ResourceSet(Currency.Standard, 100f));
	public CostData		PremiumCost = new CostData(new ResourceSet(Currency.Premium, 1f));

	public float DPS
	{
		get
		{
			return Damage / ShootInterval;
		}
	}

	public ResourceSet IncomePerSecond
	{
		get
		{
			// ShootOffsets.Length is the number of shots per cycle, e.g. 2 offsets and an interval
			// of 2 give one shot, and so one IncomePerShot, per second.
			return IncomePerShot * (ShootOffsets.Length / ShootInterval);
		}
	}

	public ResourceSet GetStandardCost(int buildCount)
	{
		ResourceSet set = ModifyCost(StandardCost.BaseCost, StandardCost.CostFactor, buildCount);
		set.Amount *= Singleton<Game>.Instance.Technology.State.TowerCostFactor;
		return set;
	}
	
	public ResourceSet GetPremiumCost(int buildCount)
	{
		ResourceSet set = ModifyCost(PremiumCost.BaseCost, PremiumCost.CostFactor, buildCount);
		// Premium costs are whole numbers and never below 1.
		set.Amount = Mathf.Max(1f, Mathf.Floor(set.Amount * Singleton<Game>.Instance.Technology.State.PremiumCostFactor));
		return set;
	}

	private ResourceSet ModifyCost(ResourceSet set, float factor, int count)
	{
		// A positive factor grows the cost geometrically, e.g. 100 * 1.15^3 = 152.09, floored to
		// 152.
		if(factor > 0f)
		{
			return (set * Mathf.Pow(factor, count)).Floor();
		}
		// A zero or negative factor adds a step per build, e.g. -2 with 3 builds adds 6; the extra
		// 0.1 stops float error from flooring a whole result down.
		set.Amount += Mathf.Floor(count * -factor + 0.1f);
		return set;
	}

	private Vector3 TransformPointToPivot(Vector3 pos)
	{
		Matrix4x4 mtx = Prefab.Pivot.localToWorldMatrix;
		return pos;
	}

	[Serializable]
	public struct CostData
	{
		public ResourceSet BaseCost;
		public float CostFactor;

		public CostData(ResourceSet baseCost, float factor = 1.15f)
		{
			BaseCost = baseCost;
			CostFactor = factor;
		}
	}

	[Serializable]
	public struct DisplayData
	{
		public string Name;
		public string Description;
		public Sprite Icon;
	}
}
