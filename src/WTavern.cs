/*
 * Runs a tavern world that has a single stage, loaded lazily from SR_Tavern in Update. Each stool
 * pays souls (Prestige currency) once per 60 seconds on its own phase. SimUpdate counts those
 * ticks between the old and new simulation times. Bar levels, stools, tables and bribes are bought
 * with Premium currency through Game.Consume, and each purchase sends an analytics event. The
 * camera follows the table count unless an override has been pushed onto CameraOverrides.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WTavern : World {

	[SerializeField]
	protected Camera[] cameras;
	public STavern Tavern;
	public TechnologyTavern Technology;
	[NonSerialized]
	public List<Camera> CameraOverrides = new List<Camera>();
	public int BribeCount = 0;
	public ResourceSet[] BribeCostOverrides;

	[NonSerialized]
	public float BarCostUp = 10;
	[NonSerialized]
	public float StoolCostUp = 10;
	[NonSerialized]
	public float TableCostUp = 20;
	[NonSerialized]
	public ResourceSet BarCostBase = new ResourceSet(Currency.Premium, 10);
	[NonSerialized]
	public ResourceSet StoolCostBase = new ResourceSet(Currency.Premium, 20);
	[NonSerialized]
	public ResourceSet TableCostBase = new ResourceSet(Currency.Premium, 15);
	float activeCamChangeTime = -100f;
	public float BribeCostPower = 1.5f;
	public float BribeIncomePower = 1.1f;
	public ResourceSet BribeCostBase = new ResourceSet(Currency.Premium, 10f);
	public ResourceSet BribeIncomeBase = new ResourceSet(Currency.Prestige, 5);
	public AudioSourceRandomizer Sound_Bribe;

	[NonSerialized]
	public string[] Reviews = new string[] {
		"The drinks were bad, but the service was worse.",
		"I enjoyed the wait.",
		"My favourite part was leaving.",
		"What is this, a tavern for ants?",
		"My drink tasted like ash.",
		"This bar is stupid. One star.",
		"Menu has many speling and gramer error.",
		"A lot of broken glass.",
		"I have to manually fill my drink, which I shouldn't HAVE to do.",
		"Bartender keeps dismissing my ideas.",
		"Poor choice of location.",
		"This is a huuuuuuuge result of poor, lazy bartending.",
		"I can't tell how long this bar's been here, but fix your ****.",
		"Can we have some free drink codes?",
		"I used code 'FREESODA' but only got gems!",
		"This drink tastes like scrap! What do they make it out of?",
		"If I had all the dragon balls, I'd wish for a better bar.",
		"Did this tavern just fart? Because it blew me away!",
		"The only thing cheaper than this bar is my date.",
		"Why is this tavern so hidden away?",
		"Guess I'm leaving for another pub, I dont appreciate being ignored",
		"The bartender just stopped working halfway through!?",
		"I only drink here because I lost all of my scrap on crypto.",
		"I love this bar!",
		"If only there was more!?",
		"I've tried all the drinks, please add more!",
		"You could say they set the 'bar' really low.",
		"Imagine how good this place would have been if they put in effort.",
		"So many bugs.",
		"Their steamed hams are the greatest.",
		"Steakniiiiiight!",
		"There are no fish in my pond. So I came here.",
		"How are people even finding this place?",
		"A golfer poured my last drink here. But he got a soul in one.",
		"A big shout out to Quill7 for your help!"
	};
	
	/// <summary>
	/// The most recently added override wins; otherwise the table count picks one of three cameras.
	/// </summary>
	public override Camera Camera { get { return CameraOverrides.Count > 0 ? CameraOverrides[CameraOverrides.Count - 1] : cameras[GetCameraId()]; } }
	public override Stage Stage { get { return Tavern; } }
	public float TimeSinceActiveCameraChange { get { return Time.time - this.activeCamChangeTime; } }

	public void Initialise()
	{
	}

	public void Require()
	{
		// Asks SR_Tavern for the resource; Update then polls for the instance while Tavern stays
		// null.
		if (this.Tavern == null)
			SR_Tavern.Require();
	}

	int GetCameraId()
	{
		// Table counts up to 1 give camera 0, 2 to 4 give camera 1, and 5 or more give camera 2.
		return this.Technology.Tables <= 1 ? 0 :
			this.Technology.Tables <= 4 ? 1 :
			2;
	}

	public void OnEnable()
	{
		if (this.Tavern != null)
			this.Tavern.gameObject.SetActive(true);
	}

	public void OnDisable()
	{
		if (this.Tavern != null)
			this.Tavern.gameObject.SetActive(false);
	}


	public void Update()
	{
		if (this.Tavern == null)
		{
			var tavResource = SR_Tavern.GetInstance();
			if (tavResource != null)
				this.Tavern = tavResource.GetComponent<STavern>();
			if (this.Tavern != null)
			{
				// The stage is initialised while inactive and only then shown.
				this.Tavern.gameObject.SetActive(false);
				this.Tavern.Initialise(this);
				this.Tavern.gameObject.SetActive(true);
			}
		}
	}

	public override void SimUpdate(ref SimTime dt)
	{
		double lastTime = dt.OldTime;
		double newTime = dt.NewTime;

		for (int i = 0; i < this.Technology.Stools; i++)
		{
			// Counts ticks crossed between old and new time. With bar level 3, two ticks deliver 2
			// * 1.3 = 2.6 Prestige.
			int startIter = Stool_GetIncomeId(i, lastTime);
			int endIter = Stool_GetIncomeId(i, newTime);
			
			int stoolIncomeCount = endIter - startIter;
			if (stoolIncomeCount > 0)
			{
				float soulGain = GetSoulWorthFactor() * stoolIncomeCount;
				ResourceSet deliveryResource = new ResourceSet(Currency.Prestige, soulGain);
				dt.Deliver(deliveryResource, this.Game);
			}
		}
		
		if (this.Tavern != null)
			this.Tavern.SimUpdate(ref dt);

		// Base simulation runs last here, after the stools and the tavern stage.
		base.SimUpdate(ref dt);
	}



	public int GetStoolCapacity()
	{
		// One table gives 4 stools, and each extra table adds 2, so the 7-table cap allows 16.
		return (this.Technology.Tables - 1) * 2 + 4;
	}

	public int GetTableCapacity()
	{
		return 7;
	}

	public bool StoolAvailable()
	{
		return this.Technology.Stools < GetStoolCapacity();
	}

	public bool TableAvailable()
	{
		return this.Technology.Tables < GetTableCapacity();
	}

	public int GetTotalBarPurchases()
	{
		// Counts stools beyond two and tables beyond one, plus bar levels. Stools 5, tables 2 and
		// bar 3 give 3 + 1 + 3 = 7.
		return this.Technology.Stools - 2 + this.Technology.Tables - 1 + this.Technology.Bar;
	}

	internal int GetTotalUpgradePurchases()
	{
		int count = 0;
		var items = this.Technology.Items;
		for (int i = 0; i < items.Length; i++)
			count += items[i].PurchaseCount;
		return count;
	}

	public ResourceSet GetBarUpCost()
	{
		return (BarCostBase + BarCostUp * this.Technology.Bar) * this.Game.Technology.State.PremiumCostFactor;
	}

	public ResourceSet GetStoolCost()
	{
		// The first stools, while fewer than three are owned, cost a flat 1.
		if (this.Technology.Stools < 3)
			return new ResourceSet(StoolCostBase.ResourceId, 1);
		// The cost factor scales only the per-stool increment, not the base; table cost follows
		// the same pattern.
		return StoolCostBase + StoolCostUp * this.Technology.Stools * this.Game.Technology.State.PremiumCostFactor;
	}

	public ResourceSet GetTableCost()
	{
		return TableCostBase + TableCostUp * this.Technology.Tables * this.Game.Technology.State.PremiumCostFactor;
	}

	public ResourceSet GetBribeCost()
	{
		// The first bribes use fixed prices from the override table.
		if (this.BribeCount < this.BribeCostOverrides.Length)
			return BribeCostOverrides[this.BribeCount];
		// Grows by 1.5 per bribe and is floored. With a factor of 1 and two bribes, 10 * 2.25 =
		// 22.5 becomes 22.
		var res = (BribeCostBase * Mathf.Pow(this.BribeCostPower, this.BribeCount)) * this.Game.Technology.State.PremiumCostFactor;
		res.Amount = Mathf.Floor(res.Amount);
		return res;
	}

	public ResourceSet GetBribeIncome()
	{
		// With three bribes, 5 * 1.331 = 6.655 is floored to 6.
		var res = BribeIncomeBase * Mathf.Pow(this.BribeIncomePower, this.BribeCount);
		res.Amount = Mathf.Floor(res.Amount);
		return res;
	}

	public float GetSoulWorthFactor()
	{
		return 1 + 0.1f * this.Technology.Bar;
	}


	public void UpgradeBar()
	{
		if (this.Game.Consume(GetBarUpCost()))
		{
			this.Technology.Bar++;
			SendTavEvent("tav_bar");
		}
	}

	public void BuyStool()
	{
		// A full tavern makes the call a no-op before any currency is spent.
		if (this.Technology.Stools >= GetStoolCapacity())
			return;
		// Shouldn't be triggered under normal circumstance, as the tavern
		// is auto re-configured to have more capacity.

		if (this.Game.Consume(GetStoolCost()))
		{
			this.Technology.Stools++;
			SendTavEvent("tav_stool");
		}
	}

	public void BuyTable()
	{
		if (this.Technology.Tables >= GetTableCapacity())
			return;
		// Shouldn't be triggered under normal circumstance, as the tavern
		// is auto re-configured to have more capacity.

		int prevCamId = this.GetCameraId();
		if (this.Game.Consume(GetTableCost()))
		{
			this.Technology.Tables++;
			SendTavEvent("tav_table");
		}
		if (prevCamId != GetCameraId())
			activeCamChangeTime = Time.time;
	}

	public void PerformBribe(RectTransform source)
	{
		var bribeCost = GetBribeCost();
		// Cost is taken at the current count, but income is computed after the increment. The
		// first bribe therefore pays 5 * 1.1 = 5.5, floored to 5.
		bool couldAfford = this.Game.Consume(bribeCost);
		if (couldAfford)
		{
			Sound_Bribe.PlayOrNull();
			BribeCount++;
			SendTavEvent("tav_bribe");
			this.Game.Deliver(new Game.ResourceDelivery(this.GetBribeIncome(), 0.5f, 1f).SetSource(source), true);
		}
	}

	void SendTavEvent(string name)
	{
		var eventData = new Dictionary<string, object>() {
			{ "bar", this.Technology.Bar },
			{ "table", this.Technology.Tables },
			{ "stool", this.Technology.Stools },
		};
		// Current Prestige is attached under "r2" alongside the three tavern counts.
		eventData["r2"] = Singleton<Game>.Instance.GetResource(Currency.Prestige).Amount;
		Game.AnalyticEvent(name, eventData);
	}

	public float EstimateIncomePerSecond_Souls()
	{
		// Each stool pays its soul worth once per 60 seconds.
		return this.Technology.Stools * Singleton<Game>.Instance.Tavern.GetSoulWorthFactor() / 60f;

	}
	
	/// <summary>
	/// Spreads stool payouts over the minute. Stool 0 gets 0, and stool 1 gets 83.3 * 4 = 333.2 mod
	/// 60 = 33.2.
	/// </summary>
	protected float Stool_GetTickOffset(int stoolId) { return (stoolId * 83.30f * ((stoolId / 2 + 3) % 5 + 1)) % 60.0f; }

	/// <summary>
	/// Gets the highest income id that has been rendered by the player
	/// actively (and not via simulation). This is greater than -1 if the
	/// last time was greater than the offset of this stool id.
	/// </summary>
	public int Stool_GetIncomeId(int stoolId, double time)
	{
		float offset = Stool_GetTickOffset(stoolId);
		double t = time - offset;

		// Starts one below the estimate, then steps forward while the next tick is still before
		// time. For stool 1 at time 100: 0, then 93.2 < 100 gives 1, and 153.2 stops it. At time
		// 10 the result is -1.
		int incomeId = Mathf.FloorToInt((float)(t / 60.0));
		incomeId--;
		while (Stool_GetIncomeTime(stoolId, incomeId + 1) < time)
			incomeId++;
		return incomeId;
	}

	public double Stool_GetIncomeTime(int stoolId, int incomeId)
	{
		float offset = Stool_GetTickOffset(stoolId);
		return incomeId * 60f + offset;
	}
	
	public static void Serialize(Serializer serializer, WTavern tavern)
	{
		// With no tavern, 0 is written and any read value is dropped.
		int bribeCount = serializer.SerializeInline(tavern == null ? 0 : tavern.BribeCount);
		if (tavern != null)
			tavern.BribeCount = bribeCount;
	}
}
