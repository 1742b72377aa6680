using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game technology with the laboratory (alchemy): each melt levels one of the lab items in turn,
/// moving its Factor, and every lab item scales the state through its Upgrade.
/// </summary>
public class TechGLab : Technology
{
    /// <summary>
    /// The change to an item's factor for each result band of a melt (0 the worst, 2 the best),
    /// before AlchemyPower and the benefit level scale it.
    /// </summary>
    public static readonly float[] UpgradePercentages = new float[] { -0.05f, 0.05f, 0.15f };

    /// <summary>
    /// One lab stat. Factor starts at 1 (no effect); the item's Upgrade is applied with
    /// Factor - 1 as its multiplier, so "Field*=2" multiplies the field by Factor and "Field+=1"
    /// adds Factor - 1.
    /// </summary>
    [Serializable]
    public class LaboratoryItem
    {
        public string Name;
        /// <summary>
        /// A TechItem.SetValue template; "{Value}" shows the bonus in percent.
        /// </summary>
        public string Description;
        public Upgrade Upgrade;
        public float Factor = 1f;
    }

    [Serializable]
    public class LaboratoryData
    {
        public LaboratoryItem[] Items = new LaboratoryItem[0];
        /// <summary>
        /// Melts done; the next melt levels Items[Level % Items.Length].
        /// </summary>
        public int Level;
        /// <summary>
        /// Each level makes the gains of later melts 10% larger.
        /// </summary>
        public int BenefitLevel;

        /// <summary>
        /// The sum of the items' bonuses (Factor - 1).
        /// </summary>
        public float Total
        {
            get
            {
                float total = 0f;
                for (int i = 0; i < Items.Length; i++)
                    total += Items[i].Factor - 1f;
                return total;
            }
        }
    }

    public LaboratoryData Laboratory = new LaboratoryData();

    protected override Upgrade.StateData ApplyUpgrades(List<Upgrade> upgrades, Upgrade.StateData state)
    {
        state = base.ApplyUpgrades(upgrades, state);
        for (int i = 0; i < Laboratory.Items.Length; i++)
        {
            var item = Laboratory.Items[i];
            if (item.Upgrade != null && item.Factor != 1f)
                state = item.Upgrade.Apply(state, item.Factor - 1f);
        }
        return state;
    }

    /// <summary>
    /// The lab item a melt at this level (the current one for -1) upgrades.
    /// </summary>
    public int Laboratory_GetUpgradeId(int level = -1)
    {
        if (level < 0)
            level = Laboratory.Level;
        return level % Laboratory.Items.Length;
    }

    /// <summary>
    /// The factor change a melt result band gives now.
    /// </summary>
    public float Laboratory_GetUpgradePercentage(int resultIndex)
    {
        float perc = UpgradePercentages[resultIndex] * State.AlchemyPower;
        if (perc > 0f)
            perc *= 1f + 0.1f * Laboratory.BenefitLevel;
        return perc;
    }

    /// <summary>
    /// Applies a melt result to the item of the given level (the current one for -1) and moves
    /// the lab to its next level.
    /// </summary>
    public void Laboratory_LevelUpgrade(int level, float perc)
    {
        var item = Laboratory.Items[Laboratory_GetUpgradeId(level)];
        item.Factor += perc;
        Laboratory.Level++;
        MarkUpgradesDirty();
        Singleton<Scene>.Instance.NotifySaveAction();
    }

    public void Laboratory_LevelBenefit()
    {
        Laboratory.BenefitLevel++;
        Singleton<Scene>.Instance.NotifySaveAction();
    }

    /// <summary>
    /// Saves the lab level, benefit level and item factors; a null tree keeps the layout with
    /// zero items.
    /// </summary>
    public static void Serialize(Serializer serializer, TechGLab tree)
    {
        using (new SerializerDebug(serializer, "Lab"))
        {
            var lab = tree != null ? tree.Laboratory : null;
            int level = serializer.SerializeInline(lab != null ? lab.Level : 0);
            int benefitLevel = serializer.SerializeInline(lab != null ? lab.BenefitLevel : 0);
            byte count = (byte)(lab != null ? lab.Items.Length : 0);
            serializer.Serialize(ref count);
            for (int i = 0; i < count; i++)
            {
                var item = lab != null && i < lab.Items.Length ? lab.Items[i] : null;
                float factor = serializer.SerializeInline(item != null ? item.Factor : 1f);
                if (item != null && serializer.IsReading)
                    item.Factor = factor;
            }
            if (lab != null && serializer.IsReading)
            {
                lab.Level = level;
                lab.BenefitLevel = benefitLevel;
                tree.MarkUpgradesDirty();
            }
        }
    }
}
