/*
 * Tracks per-round and lifetime game statistics and writes them through a shared Serializer.
 * Initialise sizes the resource and tower arrays from the game. The Notify methods then update
 * counters as events happen, GetStat reads them back by type and scope, and NotifyPrestige clears
 * the per-round values while keeping bests and totals. Serialize reads and writes the same field
 * sequence and accepts a null stats object. It ends by recomputing derived values in
 * Serializer_PullIndirectStats. Leaderboards are pushed through GPGames after login, after
 * prestige and after a new fastest game.
 */
using System;
using UnityEngine;

public class GameStats
{
	public const float PrestigeFactorC = 1f;
	
	/// <summary>
	/// Integer counter with three views: Count for the current round, Best as the highest Count
	/// seen, and Total across all rounds.
	/// </summary>
	[Serializable]
	public struct PropertyCount
	{
		public int Count;
		public int Best;
		public int Total;
		
		/// <summary>
		/// Adds to both Count and Total and raises Best if Count passes it; a negative amount
		/// lowers Count and Total alike.
		/// </summary>
		public void Increase(int amount)
		{
			Count += amount;
			Best = Mathf.Max(Best, Count);
			Total += amount;
		}

		/// <summary>
		/// Sets Count to an absolute value and moves Total by the difference, e.g. Count 5, Total
		/// 20, then RequireCurrent(8) gives Count 8, Total 23.
		/// </summary>
		public void RequireCurrent(int amount)
		{
			Total += amount - Count;
			Count = amount;
			Best = Mathf.Max(Best, Count);
		}

		/// <summary>
		/// Clears only Count; Best and Total carry over across prestiges.
		/// </summary>
		public void ResetRound()
		{
			Count = 0;
		}
	}
	
	/// <summary>
	/// Selects which view of a counter GetStat returns; several stat types ignore it.
	/// </summary>
	public enum StatScopes
	{
		Current,
		BestAllTime,
		Total
	}
	public enum StatTypes
	{
		CrateOpens,
		IncomePerSecond,
		Stage,
		Prestieges,

		Resource1,
		Resource2,
		Merges,
		TotalBuys,
		ActiveGameTime,
		RankLevel,
		RankBonuses,
	}

	/// <summary>
	/// Excluded from serialization; set by Initialise and needed by GetStat and every tower lookup.
	/// </summary>
	[NonSerialized]
	public Game Game;

	public PropertyCount CrateOpenCount;
	public PropertyCount MergeCount;

	/// <summary>
	/// Float counterpart of PropertyCount, used for resources.
	/// </summary>
	[Serializable]
	public struct PropertyDouble
	{
		public float Current;
		public float BestAllTime;
		public float Total;
		
		/// <summary>
		/// Negative amounts lower Current but never Total, so Total sums only gains: Increase(10)
		/// then Increase(-4) leaves Current 6, Total 10, BestAllTime 10.
		/// </summary>
		public void Increase(float amount)
		{
			Current += amount;
			if (amount > 0f)
				Total += amount;
			BestAllTime = Mathf.Max(BestAllTime, Current);
		}

		public void ResetRound()
		{
			Current = 0f;
		}
	}

	/// <summary>
	/// Per-tower-type record indexed by the id from Game.Earth.GetTowerTypeId. Bit 1 of State marks
	/// the type unlocked; byte counts are per round, ushort totals span all rounds.
	/// </summary>
	[Serializable]
	public struct TowerData
	{
		public byte State;

		public byte BuyCount_Standard;
		public byte BuyCount_Premium;

		public ushort BuyCount_StandardTotal;
		public ushort BuyCount_PremiumTotal;

		public int BuyCount => BuyCount_Standard + BuyCount_Premium;
		public int BuyCountTotal => BuyCount_StandardTotal + BuyCount_PremiumTotal;

		public void ResetRound()
		{
			BuyCount_Standard = 0;
			BuyCount_Premium = 0;
		}
		
	}

	public PropertyDouble[] Resources;
	public TowerData[] Towers;

	/// <summary>
	/// Raised by NotifyTowerBuilt and LevelCastle, and reset to 0 on prestige.
	/// </summary>
	public int MaxTowerLevel; //< calculated when "interpreting" the game stats
	public ushort CastleLevel;

	public ushort PrestigeCount;

	public DateTime GameEpoch;
	public DateTime PrestigeEpoch;

	public TimeSpan TimeSincePrestige => DateTime.UtcNow - PrestigeEpoch;
	public TimeSpan TimeSinceGameStart => DateTime.UtcNow - GameEpoch;
	public TimeSpan ActiveGameTime;
	/// <summary>
	/// TimeSpan.MaxValue, set in the constructor, means no record yet, so any real time beats it.
	/// </summary>
	public TimeSpan FastestPrestige;
	public TimeSpan FastestGameComplete;
	public float PrestigeFactor;

	public GameStats()
	{
		GameEpoch = DateTime.UtcNow;
		PrestigeEpoch = DateTime.UtcNow;
		ActiveGameTime = TimeSpan.Zero;
		FastestPrestige = TimeSpan.MaxValue;
		FastestGameComplete = TimeSpan.MaxValue;
	}
	
	public void Awake()
	{
		GPGames.Instance.WhenLogIn(UpdateGPGames);
	}
	
	#region Initialisation, Interpretation and Saving
	
	/// <summary>
	/// Must run before any Notify or GetStat call, since those index Resources and Towers. Each
	/// resource starts with the game's current amount as its Current, BestAllTime and Total.
	/// </summary>
	public void Initialise(Game game)
	{
		this.Game = game;
		
		Resources = new PropertyDouble[Game.Resources.Length];
		for (int i = 0; i < Game.Resources.Length; i++)
			Resources[i].Increase(Game.Resources[i].Amount);
		
		Towers = new TowerData[Game.GetTowerCount()];
		for (int i = 0; i < Towers.Length; i++)
		{
			Towers[i] = default;
		}

		PrestigeFactor = PrestigeFactorC;
	}

	/// <summary>
	/// Scope applies to crate opens, resources, merges and total buys; the other types return one
	/// value whatever the scope. Resource1 and Resource2 read indices 0 and 1, so at least two
	/// resources are needed.
	/// </summary>
	public double GetStat(StatTypes type, StatScopes scope)
	{
		switch (type)
		{
			case StatTypes.CrateOpens: return Get(CrateOpenCount, scope);
			case StatTypes.IncomePerSecond: return Game.EstimateIncomePerSecond();
			case StatTypes.Stage: return Game.GetMaxStage();
			case StatTypes.Prestieges: return PrestigeCount;
			case StatTypes.Resource1: return Get(Resources[0], scope);
			case StatTypes.Resource2: return Get(Resources[1], scope);
			case StatTypes.Merges: return Get(MergeCount, scope);
			// Sums lifetime buys when scope is Total and per-round buys otherwise, so BestAllTime
			// gives the per-round sum.
			case StatTypes.TotalBuys:
				int value = 0;

				for (int i = 0; i < Towers.Length; i++)
					value += scope == StatScopes.Total ? Towers[i].BuyCountTotal : Towers[i].BuyCount;
				
				return value;
			case StatTypes.ActiveGameTime: return ActiveGameTime.TotalMinutes;
			case StatTypes.RankLevel: return Game.Rank.LevelF;
			case StatTypes.RankBonuses: return Game.Rank.ComputeBonusC(-2, -1);
		}

		throw new ArgumentOutOfRangeException(nameof(type));
	}

	public int Get(PropertyCount prop, StatScopes scope)
	{
		switch (scope)
		{
			case StatScopes.Current: return prop.Count;
			case StatScopes.BestAllTime: return prop.Best;
			case StatScopes.Total: return prop.Total;
		}
		
		throw new ArgumentOutOfRangeException(nameof(scope));
	}

	public double Get(PropertyDouble prop, StatScopes scope)
	{
		switch (scope)
		{
			case StatScopes.Current: return prop.Current;
			case StatScopes.BestAllTime: return prop.BestAllTime;
			case StatScopes.Total: return prop.Total;
		}
		
		throw new ArgumentOutOfRangeException(nameof(scope));
	}

	public void NotifyTimePassed(TimeSpan time, bool idle)
	{
		if (!idle)
			ActiveGameTime += time;
	}

	/// <summary>
	/// ResourceId is one-based here: id 1 updates Resources[0].
	/// </summary>
	public void NotifyDeliverResource(ResourceSet set)
	{
		Resources[(int)set.ResourceId-1].Increase(set.Amount);
	}

	public void NotifyConsumeResource(ResourceSet set)
	{
	}

	public void NotifyTowerMerged(TowerType t1, TowerType t2)
	{
		MergeCount.Increase(1);
	}

	public void NotifyCrateOpened(EBox box)
	{
		CrateOpenCount.Increase(1);
	}

	/// <summary>
	/// Returns true only when the built type's id exceeds MaxTowerLevel, which then becomes that
	/// id. Currencies other than Standard and Premium are not counted.
	/// </summary>
	public bool NotifyTowerBuilt(TowerType type, Currency currency)
	{
		int id = Game.Earth.GetTowerTypeId(type);

		bool levelIncrease = false;
		
		if (id > MaxTowerLevel)
		{
			MaxTowerLevel = id;
			levelIncrease = true;
		}
			
		switch (currency)
		{
			case Currency.Standard:
				Towers[id].BuyCount_Standard++;
				Towers[id].BuyCount_StandardTotal++;
				break;
			
			case Currency.Premium:
				Towers[id].BuyCount_Premium++;
				Towers[id].BuyCount_PremiumTotal++;
				break;
		}

		return levelIncrease;
	}

	public TowerData GetTowerData(TowerType type)
	{
		int id = Game.Earth.GetTowerTypeId(type);
		return Towers[id];
	}
	
	public void NotifyTowerUnlocked(TowerType type)
	{
		int id = Game.Earth.GetTowerTypeId(type);
		// Sets bit 1 of State and leaves the other bits alone; Serialize stores the per-round buy
		// counts only when this bit is set.
		Towers[id].State |= 1;
	}
	
	public bool GetTowerUnlocked(TowerType type)
	{
		int id = Game.Earth.GetTowerTypeId(type);
		ref TowerData data = ref Towers[id];
		
		return (data.State & 1) != 0;
	}
	
	/// <summary>
	/// Each level lifts the cap to 17 plus CastleLevel, e.g. level 1 gives 18. Returns false and
	/// leaves MaxTowerLevel unchanged if it was already that high, though CastleLevel still rises.
	/// </summary>
	public bool LevelCastle()
	{
		CastleLevel++;
		int level = 17 + CastleLevel;

		if (level <= MaxTowerLevel)
			return false;
		
		MaxTowerLevel = level;
		
		return true;
	}
	
	public void NotifyPrestige()
	{
		// Saturates at ushort.MaxValue instead of wrapping to 0.
		PrestigeCount = (ushort)Mathf.Min(PrestigeCount + 1, ushort.MaxValue);
		// This check must come before PrestigeEpoch is reset below, because TimeSincePrestige
		// measures from it.
		if (TimeSincePrestige < FastestPrestige)
			FastestPrestige = TimeSincePrestige;
		
		CrateOpenCount.ResetRound();
		MergeCount.ResetRound();

		for (int i = 0; i < Resources.Length; i++)
			Resources[i].ResetRound();
		
		MaxTowerLevel = 0;
		CastleLevel = 0;

		for (int i = 0; i < Towers.Length; i++)
			Towers[i].ResetRound();
		
		PrestigeFactor = PrestigeFactorC;
		PrestigeEpoch = DateTime.UtcNow;
		
		UpdateGPGames();
	}

	/// <summary>
	/// Returns true only for a new record time since GameEpoch, which is then pushed to the
	/// leaderboard.
	/// </summary>
	public bool NotifyTavernComplete()
	{
		if (TimeSinceGameStart >= FastestGameComplete)
			return false;

		FastestGameComplete = TimeSinceGameStart;
		
		UpdateGPGames();
		return true;
	}

	private void UpdateGPGames()
	{
		UpdateGPGames(GPGames._IsLoggedIn);
	}

	private void UpdateGPGames(bool loggedIn)
	{
		if (!loggedIn)
			return;
		
		GPGames.Instance.SetLeaderboard("LEADERBOARD_PRESTIGES_ID", PrestigeCount);

		// FastestGameComplete starts at TimeSpan.MaxValue; the 10,000-day bound keeps that
		// placeholder off the leaderboard.
		if (FastestGameComplete < TimeSpan.FromDays(10_000d))
			GPGames.Instance.SetLeaderboard("LEADERBOARD_FASTEST_GAME_ID", (long)FastestGameComplete.TotalMilliseconds);
	}
	
	/// <summary>
	/// Works in both directions: every field is passed by ref so the serializer can either read it
	/// or overwrite it, and the order below is the data layout. With null stats, zeros or the
	/// shared Null placeholders keep the stream aligned and read values are dropped; meta.PlayTime
	/// is filled either way.
	/// </summary>
	public static void Serialize(Serializer serializer, GameStats stats, ref GameMeta meta)
	{
		if (stats != null)
			Serialize( serializer, ref stats.CrateOpenCount);
		else
			Serialize( serializer, ref NullCount);
		
		if (stats != null)
			Serialize( serializer, ref stats.MergeCount);
		else
			Serialize( serializer, ref NullCount);

		for (int i = 0; i < 2; i++)
		{
			if (stats != null)
				Serialize( serializer, ref stats.Resources[i]);
			else
				Serialize( serializer, ref NullProp);
		}

		// Towers
		
		byte len = (byte)(stats != null ? stats.Towers.Length : 0);
		// The tower count is one byte. When reading, entries past the local array length are read
		// and discarded, and a shorter stream leaves the remaining towers as they were.
		serializer.Serialize(ref len);

		for (int i = 0; i < len; i++)
		{
			// Writing starts from the stored entry and reading from a zeroed one, so per-round
			// counts stay 0 when the unlocked bit is clear.
			TowerData td = stats != null && serializer.IsWriting ? stats.Towers[i] : default;

			{
				serializer.Serialize(ref td.State);

				if ((td.State & 1) != 0)
				{
					serializer.Serialize(ref td.BuyCount_Standard);
					serializer.Serialize(ref td.BuyCount_Premium);
				}
				
				serializer.Serialize(ref td.BuyCount_StandardTotal);
				serializer.Serialize(ref td.BuyCount_PremiumTotal);
			}

			if (stats != null && i < stats.Towers.Length)
				stats.Towers[i] = td;
		}
		
		if (stats != null)
			serializer.Serialize(ref stats.PrestigeCount);
		else
			serializer.SerializeInline((ushort)0);
		
		if (stats != null)
			serializer.Serialize(ref stats.CastleLevel);
		else
			serializer.SerializeInline((ushort)0);
		
		// Goes through a local so the value read can reach both stats and meta.
		TimeSpan activePlayTime = stats != null ? stats.ActiveGameTime : TimeSpan.Zero;
		
		serializer.SerializeLQ(ref activePlayTime);
		
		if (stats != null)
			stats.ActiveGameTime = activePlayTime;
		
		meta.PlayTime = activePlayTime;

		if (stats != null)
			serializer.SerializeLQ(ref stats.FastestPrestige);
		else
			serializer.SerializeLQ(ref NullTime);
		
		if (stats != null)
			serializer.SerializeLQ(ref stats.FastestGameComplete);
		else
			serializer.SerializeLQ(ref NullTime);

		if (stats != null)
			serializer.SerializeLQ(ref stats.PrestigeEpoch);
		else
			serializer.SerializeLQ(ref NullDate);

		// Data whose serializer Version is below 3 has no GameEpoch, so it is taken from
		// PrestigeEpoch.
		if (serializer.Version >= 3)
		{
			if (stats != null)
				serializer.SerializeLQ(ref stats.GameEpoch);
			else
				serializer.SerializeLQ(ref NullDate);
		}
		else if (stats != null)
		{
			stats.GameEpoch = stats.PrestigeEpoch;
		}
		
		if (stats != null)
			stats.Serializer_PullIndirectStats();
	}

	/// <summary>
	/// Recomputes values not stored in the stream. PrestigeFactor is PrestigeFactorC raised to
	/// PrestigeCount. MaxTowerLevel follows LevelCastle's formula only when CastleLevel is
	/// positive, e.g. 2 gives 19.
	/// </summary>
	private void Serializer_PullIndirectStats()
	{
		PrestigeFactor = Mathf.Pow(PrestigeFactorC, PrestigeCount);
		
		if (CastleLevel > 0)
		{
			MaxTowerLevel = 17 + CastleLevel;
		}
	}

	private static void SerializeLQ(Serializer serializer, ref PropertyCount count)
	{
		count.Count = serializer.SerializeInline((byte)Mathf.Clamp(count.Count, byte.MinValue, byte.MaxValue));
		count.Best  = serializer.SerializeInline((byte)Mathf.Clamp(count.Best , byte.MinValue, byte.MaxValue));
		count.Total = serializer.SerializeInline((ushort)count.Total);
	}
	
	private static void Serialize(Serializer serializer, ref PropertyCount count)
	{
		serializer.Serialize(ref count.Count);
		serializer.Serialize(ref count.Best);
		serializer.Serialize(ref count.Total);
	}

	private static void Serialize(Serializer serializer, ref PropertyDouble prop)
	{
		serializer.Serialize(ref prop.Current);
		serializer.Serialize(ref prop.BestAllTime);
		serializer.Serialize(ref prop.Total);
	}

	/// <summary>
	/// Ref targets for Serialize when stats is null; reading in that case writes into these shared
	/// statics.
	/// </summary>
	private static PropertyCount NullCount = new PropertyCount();
	private static PropertyDouble NullProp = new PropertyDouble();
	private static TimeSpan NullTime = new TimeSpan();
	private static DateTime NullDate = new DateTime();
	
	#endregion
}
