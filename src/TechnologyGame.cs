/*
 * Adds game-wide effects to the technology tree: after the base result it stacks a banner-advert
 * income bonus, rank upgrades and an optional timed roulette upgrade. SimUpdate drives the
 * time-dependent parts. CheatCodeMask records redeemed codes as bits, and Serialize saves the
 * roulette, the tree data and that mask in a fixed order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TechnologyGame : TechGLab
{
    /// <summary>
    /// Looked up by exact, case-sensitive text in GetCheatIndex; each entry pairs a code with the
    /// resources it grants.
    /// </summary>
    public static CheatItem[] Cheats = new CheatItem[]
    {
        new CheatItem("FREESODA", new ResourceSet(Currency.Premium, 10)),
        new CheatItem("HOWORCWARD", new ResourceSet(Currency.Premium, 50)),
        new CheatItem("ISAIDBOOURNS", new ResourceSet(Currency.Premium, 10)),
        new CheatItem("2SPOOKY4ME", new ResourceSet(Currency.Prestige, 1000)),
        new CheatItem("XMASSPIRIT", new ResourceSet(Currency.Prestige, 3000)),
        new CheatItem("BIGDADDY", new ResourceSet(Currency.Premium, 10)),
        new CheatItem("PEPPERONI PIZZA", new ResourceSet(Currency.Premium, 10)),
        new CheatItem("COINAGE", new ResourceSet(Currency.Premium, 40)),
        new CheatItem("WOODSTOCK", new ResourceSet(Currency.Premium, 10)),
        new CheatItem("NO FOG", new ResourceSet(Currency.Premium, 15)),
        new CheatItem("E=MC2 TROOPER", new ResourceSet(Currency.Premium, 10)),
        new CheatItem("UUDDLRLRBASTART", new ResourceSet(Currency.Premium, 30)),
        new CheatItem("GOBLIN", new ResourceSet(Currency.Premium, 20))
    };
    public static  string[] RandomCodes = new string[]
    {
        "BIGDADDY","2SPOOKY4ME","COINAGE","NO FOG","GOBLIN"
    };

    public struct CheatItem
    {
        public string Code;
        public ResourceSet Income;

        public CheatItem(string code, ResourceSet income)
        {
            Code = code;
            Income = income;
        }
    }

    public struct RouletteActivation
    {
        public int ItemId;
        public float Duration;
    }

    /// <summary>
    /// An ItemId of -1 means no roulette upgrade is active.
    /// </summary>
    public RouletteActivation Roulette = new RouletteActivation {ItemId = -1};
    public RouletteItem[] RouletteItems;
    public uint CheatCodeMask;

    public bool HasRouletteBonus { get { return Roulette.ItemId >= 0; } }
    public bool HasAdvertBonus { get; private set; }

    /// <summary>
    /// The base upgrades come first. Next, when the banner is shown, StandardIncomeFactor is
    /// multiplied by BannerAdvertFactor (1.0 times the identity value 1.2 gives 1.2). Then the rank
    /// upgrades are applied, and last the roulette item's upgrade once.
    /// </summary>
    protected override Upgrade.StateData ApplyUpgrades(List<Upgrade> upgrades, Upgrade.StateData state)
    {
        state = base.ApplyUpgrades(upgrades, state);

        if (HasAdvertBonus)
        {
            state.StandardIncomeFactor *= state.BannerAdvertFactor;
        }

        state = Game.Rank.ApplyUpgrades(state);

        if (Roulette.ItemId >= 0)
        {
            var item = RouletteItems[Roulette.ItemId];
            state = item.Upgrade.Apply(state);
        }

        return state;
    }

    /// <summary>
    /// Recomputes only when banner visibility changes. The roulette timer counts down by the tick
    /// length, and RouletteSelect(-1) clears it once it reaches zero.
    /// </summary>
    public void SimUpdate(SimTime dt)
    {
        bool active = Singleton<Scene>.Instance.AdvertManager.BannerVisible;
        if (HasAdvertBonus != active)
        {
            HasAdvertBonus = active;
            NotifyUpgradesChanged();
        }

        // roulette
        if (Roulette.ItemId >= 0)
        {
            Roulette.Duration -= (float)dt.DT;
            if (Roulette.Duration <= 0f)
            {
                RouletteSelect(-1);
            }
        }
    }

    /// <summary>
    /// Duration is the base duration plus WheelDurationModifier, so 60 plus 30 gives 90. A negative
    /// base duration yields -1 whatever the modifier.
    /// </summary>
    public RouletteActivation GetRouletteActivation(int item)
    {
        if (item == -1)
        {
            return new RouletteActivation {ItemId = -1};
        }

        var rouletteItem = RouletteItems[item];
        return new RouletteActivation
        {
            ItemId = item,
            Duration = rouletteItem.BaseDuration < 0
                ? -1f
                : rouletteItem.BaseDuration + State.WheelDurationModifier,
        };
    }

    public RouletteItem GetRouletteItem(int item)
    {
        return RouletteItems[item];
    }

    /// <summary>
    /// Runs the item's impulse commands once. A negative duration clears the activation at once, so
    /// such an item grants only its impulse. The method then marks upgrades dirty and signals a
    /// save.
    /// </summary>
    public void RouletteSelect(int itemId, IUpgradeIntercept intercept = null)
    {
        if (itemId >= 0)
        {
            var item = GetRouletteItem(itemId);
            item.Upgrade.Activate(Game, this, 1f, intercept);
        }

        Roulette = GetRouletteActivation(itemId);
        if (Roulette.Duration < 0)
        {
            Roulette = GetRouletteActivation(-1);
        }

        MarkUpgradesDirty();

        Singleton<Scene>.Instance.NotifySaveAction();
    }

    /// <summary>
    /// Returns false if the id's bit is already set; otherwise it sets the bit, for example bit
    /// value 8 for id 3. The shift count is masked to five bits.
    /// </summary>
    public bool UseCheatCode(int id)
    {
        uint mask = 1u << id;
        if ((CheatCodeMask & mask) != 0)
        {
            return false;
        }

        CheatCodeMask |= mask;
        return true;
    }

	/// <summary>
	/// Uses a stride and an offset taken from the game epoch's whole seconds modulo 256. With a
	/// seed of 10, the interval is 1 + 10 % 3 = 2 and the offset is 10 / 3 = 3, so codeId 1 maps to
	/// (2 + 3) % 5 = 0.
	/// </summary>
	public int GetRandomCode(int codeId)
	{
        uint seed = (uint) (Singleton<Game>.Instance.Stats.GameEpoch.Ticks/TimeSpan.TicksPerSecond)%256;
		uint interval = 1 + seed%3;
		uint offset = seed/3;
		return (int)((codeId*interval + offset) % RandomCodes.Length);
	}

	public string GetCodeName(int index)
	{
		return RandomCodes[index];
	}

    // Return the index
    public static int GetCheatIndex(string code)
    {
        int i = Cheats.Length - 1;
        for (; i >= 0; i--)
        {
            if (Cheats[i].Code == code)
            {
                break;
            }
        }
        return i;
    }

    /// <summary>
    /// The cheat mask is read or written only for version 4 and later, so older data leaves it
    /// unchanged. The forced hold runs one recompute after everything is loaded.
    /// </summary>
    public static void Serialize(Serializer serializer, TechnologyGame tree)
    {
        using (new Technology.HoldChanges(tree, true))
        using (new SerializerDebug(serializer, "TechGame" + tree))
        {
            if (tree != null)
            {
                tree.Require();
            }

            RouletteActivation roulette = tree != null
                ? tree.Roulette
                : new RouletteActivation {ItemId = -1, Duration = -1};
            // The id is stored as an sbyte, which limits it to -128..127.
            roulette.ItemId = serializer.SerializeInline((sbyte) roulette.ItemId);
            serializer.Serialize(ref roulette.Duration);
            if (tree != null)
            {
                tree.Roulette = roulette;
            }

            Technology.Serialize(serializer, tree);
            TechGLab.Serialize(serializer, tree);

            if (serializer.Version >= 4)
            {
                uint cheatCodeMask = serializer.SerializeInline(tree != null ? tree.CheatCodeMask : 0);
                if (tree != null)
                {
                    tree.CheatCodeMask = cheatCodeMask;
                }
            }
        }
    }

    /// <summary>
    /// Checks only this node's own items, at their current level.
    /// </summary>
    public bool GetIsBonusAvailable(DateTime time)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            var item = Items[i];
            TechItem.LevelData.BonusSchedule.State bonus;
            bonus = item.GetLevelData().Bonus.GetBonusData(time);
            if (bonus.IsActive)
            {
                return true;
            }
        }
        return false;
    }
}
