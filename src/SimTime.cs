/*
 * Carries a window of simulated time from OldTime to NewTime and routes the income earned in it.
 * Slice cuts the window from the front into shorter windows, and PullResources folds a slice's
 * deferred income back into its parent. Deliver then drops income, holds it in the three deferred
 * sets, or hands it to the game, depending on IncomeType.
 */
using UnityEngine;
using System;

public struct SimTime
{
	public enum IncomeTypes
	{
		None,
		Deferred,
		Delivered
	}
	public World				World;
	public double				OldTime, NewTime;
	public ResourceSet			DeferredIncomeStd, DeferredIncomePrem, DeferredIncomePrest;
	public IncomeTypes			IncomeType;

	public SimTime(World world, IncomeTypes incomeType)
	{
		World = world;
		IncomeType = incomeType;
		OldTime = 0;
		NewTime = 0;
		DeferredIncomeStd = new ResourceSet(Currency.Standard, 0f);
		DeferredIncomePrem = new ResourceSet(Currency.Premium, 0f);
		DeferredIncomePrest = new ResourceSet(Currency.Prestige, 0f);
	}

	public double DT
	{
		get
		{
			return NewTime - OldTime;
		}
	}

	public bool IsIdle
	{
		get
		{
			// Both None and Deferred count as idle; only Delivered income is paid straight to the
			// game.
			return IncomeType != IncomeTypes.Delivered;
		}
	}

	public SimTime Slice(float maxDuration)
	{
		return Slice(maxDuration, IncomeType);
	}
	/// <summary>
	/// Consumes up to maxDuration from the front and advances this window's OldTime, e.g. window
	/// 0..10 with Slice(3) returns 0..3 and leaves 3..10; as a struct it must be called on a
	/// variable, not a copy.
	/// </summary>
	public SimTime Slice(float maxDuration, IncomeTypes incomeType)
	{
		double dt = Math.Min(DT, maxDuration);
		double nOldTime = OldTime;
		OldTime += dt;

		return new SimTime(World, incomeType)
		{
			OldTime = nOldTime,
			NewTime = OldTime
		};
	}

	public void PullResources(SimTime other)
	{
		DeferredIncomeStd.Amount += other.DeferredIncomeStd.Amount;
		DeferredIncomePrem.Amount += other.DeferredIncomePrem.Amount;
		DeferredIncomePrest.Amount += other.DeferredIncomePrest.Amount;
	}

	/// <summary>
	/// Income in any other currency is logged as an error and dropped.
	/// </summary>
	public void DeferResource(ResourceSet set)
	{
		if(set.ResourceId == DeferredIncomeStd.ResourceId)
		{
			DeferredIncomeStd += set;
		}
		else if(set.ResourceId == DeferredIncomePrem.ResourceId)
		{
			DeferredIncomePrem += set;
		}
		else if(set.ResourceId == DeferredIncomePrest.ResourceId)
		{
			DeferredIncomePrest += set;
		}
		else
		{
			Debug.LogError("Unable to deliver " + set);
		}
	}

	/// <summary>
	/// Lets a SimTime be used directly as its duration in seconds.
	/// </summary>
	public static implicit operator double(SimTime t)
	{
		return t.DT;
	}

	public void Deliver(ResourceSet income, Game game)
	{
		switch(IncomeType)
		{
		case IncomeTypes.None:
			break;
		case IncomeTypes.Deferred:
			DeferResource(income);
			break;
		case IncomeTypes.Delivered:
			game.Deliver(income, true);
			break;
		}
	}
}
