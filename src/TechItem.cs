using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// A buyable technology item with up to MaxLevels levels; each bought level adds its level's
/// Upgrade to the Technology that lists the item (a parent object of it).
/// </summary>
public class TechItem : MonoBehaviour, ISerializedItemNotable
{
    /// <summary>
    /// The value put into a text template by SetValue.
    /// </summary>
    public struct ValueData
    {
        public float Value;
    }

    /// <summary>
    /// What a level must have met before it can be bought (see Game.RequirementsMet).
    /// </summary>
    [Serializable]
    public struct RequirementData
    {
        /// <summary>
        /// An item that must have been bought at least once; null for none.
        /// </summary>
        public TechItem Parent;
        /// <summary>
        /// The tutorial step that must have been reached.
        /// </summary>
        public int CoordinatorId;
        /// <summary>
        /// Coordinator dynamic states that must all be set.
        /// </summary>
        public string[] RequiredStates;
        /// <summary>
        /// The prestige count the item belongs to: fewer prestiges hide it, and at exactly this
        /// count TowerId must also have been reached.
        /// </summary>
        public int PrestiegeId;
        public int TowerId;
    }

    /// <summary>
    /// An in-app purchase product. ProductId comes from the scene; the rest from the store.
    /// </summary>
    [Serializable]
    public struct IAPData
    {
        public string ProductId;
        [NonSerialized]
        public string CostStr;
        [NonSerialized]
        public bool IsPurchasable;

        public bool IsValid { get { return !string.IsNullOrEmpty(ProductId); } }
    }

    [Serializable]
    public struct LevelData
    {
        /// <summary>
        /// A time-limited bonus: every IntervalDays days (counted in UTC from OffsetDays), for
        /// the first DurationHours hours of the day, the level's upgrade is bought with Factor as
        /// its multiplier. IntervalDays 0 means never.
        /// </summary>
        [Serializable]
        public struct BonusSchedule
        {
            public struct State
            {
                public float Factor;
                public int HoursLeft;
                public bool IsActive;
            }

            public float Factor;
            public int IntervalDays;
            public int OffsetDays;
            public float DurationHours;

            public State GetBonusData()
            {
                return GetBonusData(DateTime.UtcNow);
            }

            public State GetBonusData(DateTime time)
            {
                if (IntervalDays > 0)
                {
                    long day = time.Ticks / TimeSpan.TicksPerDay;
                    double hour = (time.Ticks % TimeSpan.TicksPerDay) / (double)TimeSpan.TicksPerHour;
                    long dayInInterval = ((day - OffsetDays) % IntervalDays + IntervalDays) % IntervalDays;
                    if (dayInInterval == 0 && hour < DurationHours)
                    {
                        return new State
                        {
                            Factor = Factor,
                            HoursLeft = Mathf.CeilToInt((float)(DurationHours - hour)),
                            IsActive = true,
                        };
                    }
                }
                return new State { Factor = 1f, HoursLeft = -1, IsActive = false };
            }
        }

        public string Name;
        public string Description;
        public Sprite Icon;
        public ResourceSet Cost;
        public Upgrade Upgrade;
        public RequirementData Requirements;
        public IAPData IAP;
        public BonusSchedule Bonus;

        /// <summary>
        /// The store's price for a purchase, otherwise the cost in resources.
        /// </summary>
        public string CostStr { get { return IAP.IsValid ? IAP.CostStr : Cost.ToString(); } }
    }

    /// <summary>
    /// Stable id of the item, unique within its Technology, sent with the purchase analytics
    /// event.
    /// </summary>
    public char FileId;
    /// <summary>
    /// Lists sort by OrderId, then by hierarchy position.
    /// </summary>
    public int OrderId;
    /// <summary>
    /// A tech tab lists the item when its AutoRefreshListMask shares a bit with this.
    /// </summary>
    public int MaskId = 1;
    public bool HideWhenMaxed;
    /// <summary>
    /// Levels shown as already had before any purchase.
    /// </summary>
    public int BaseLevel;
    public int MaxLevels = 1;
    /// <summary>
    /// Used for every level that has no entry in Levels.
    /// </summary>
    public LevelData Default;
    public LevelData[] Levels;

    private int purchaseCount;
    private float purchaseTime = -1000f;

    public int PurchaseCount { get { return purchaseCount; } }
    public int CurrentLevel { get { return BaseLevel + purchaseCount; } }
    public bool IsComplete { get { return purchaseCount >= MaxLevels; } }
    public bool IsNotable { get { return purchaseCount > 0; } }
    public float TimeSincePurchase { get { return Time.time - purchaseTime; } }

    /// <summary>
    /// The data of a level; without a level, of the next level to buy.
    /// </summary>
    public LevelData GetLevelData(int level = -1)
    {
        if (level < 0)
            level = purchaseCount;
        if (Levels != null && level < Levels.Length)
            return Levels[level];
        return Default;
    }

    /// <summary>
    /// The number of levels, counted from the first, whose requirements are met now.
    /// </summary>
    public int ComputeAvailableLevels()
    {
        var game = Singleton<Game>.Instance;
        int count = 0;
        while (count < MaxLevels && game.RequirementsMet(GetLevelData(count).Requirements))
            count++;
        return count;
    }

    /// <summary>
    /// Applies the upgrades of the first levels (at most MaxLevels) to a state.
    /// </summary>
    public Upgrade.StateData Apply(Upgrade.StateData state, int levels)
    {
        int count = Mathf.Min(levels, MaxLevels);
        for (int i = 0; i < count; i++)
        {
            var upgrade = GetLevelData(i).Upgrade;
            if (upgrade != null)
                state = upgrade.Apply(state);
        }
        return state;
    }

    public void NotifyPurchased()
    {
        purchaseCount++;
        purchaseTime = Time.time;
    }

    public void ResetPurchaseCount()
    {
        purchaseCount = 0;
    }

    /// <summary>
    /// Takes the store's price and availability for the levels that sell this product.
    /// </summary>
    public void PushProductData(Product product)
    {
        PushProductData(ref Default.IAP, product);
        if (Levels == null)
            return;
        for (int i = 0; i < Levels.Length; i++)
            PushProductData(ref Levels[i].IAP, product);
    }

    private static void PushProductData(ref IAPData iap, Product product)
    {
        if (iap.ProductId == product.definition.id)
        {
            iap.CostStr = product.metadata.localizedPriceString;
            iap.IsPurchasable = product.availableToPurchase;
        }
    }

    /// <summary>
    /// Puts the value into a template in place of "{Value}".
    /// </summary>
    public static string SetValue(string text, ValueData data)
    {
        return text.Replace("{Value}", UIGame.StringifyValue(data.Value, true));
    }

    /// <summary>
    /// Saves the purchase count; a null item keeps the stream layout with a zero.
    /// </summary>
    public static void Serialize(Serializer serializer, TechItem item)
    {
        ushort count = serializer.SerializeInline((ushort)(item != null ? item.purchaseCount : 0));
        if (item != null && serializer.IsReading)
            item.purchaseCount = count;
    }

    public override string ToString()
    {
        return name + " (" + purchaseCount + "/" + MaxLevels + ")";
    }
}
