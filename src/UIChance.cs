/*
 * Laboratory research panel where each of the UpgradeButtons buys one research mode for premium
 * currency, priced from the lab level and that mode's table entries. Upgrade pays, then records
 * the mode and start time. Update fills the progress slider for ResearchTime seconds, then rolls
 * once against the mode's chance; on success it upgrades the lab's current item, and in either
 * case it clears the mode and re-enables the buttons. LevelUp separately sells a lab benefit level
 * once the player confirms.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIChance : MonoBehaviour
{
    public UIWorld GameUI;
    public Game Game { get { return GameUI.Game; } }

    public DynamicTextSet DynamicText;
    public Button[] UpgradeButtons;

    /// <summary>
    /// Parallel tables indexed by mode: the lab level at which the mode opens, its base cost, its
    /// cost increase per level above that, and its success chance.
    /// </summary>
    static int[] OpenLevels = { 0, 1, 2 };
    static int[] BaseCosts = { -6, 1, 1 };
    static int[] IncCosts = { 8, 1, 0 };
    static float[] Chances = { 1f, 0.8f, 0.6f };
    Color TXT_StatsCol, TXT_OutcomeCol;
    float levelUpTime = -100, benefitUpTime = -100;
    int researchMode = -1; // the mode paid for and waiting for its roll
    const float ResearchTime = 4f; // the wait for the roll, silenced by Upgrade
    
    public float TimeSinceLevelUp { get { return Time.time - levelUpTime; } }
    public float TimeSinceBenefit { get { return Time.time - benefitUpTime; } }
    public Slider SLD_Progress;
    
    public void Awake()
    {
        DynamicText.Initialise();
    }
    public void OnEnable()
    {
        levelUpTime = -100;
        benefitUpTime = -100;
    }
    
    public void Update()
    {
        // With no research pending, the buttons are refreshed every frame, which also restores
        // them after Upgrade has disabled them without starting research.
        if (researchMode < 0)
        {
            UpdateButtons(true); // the buttons follow the lab's level while no research waits
            return;
        }
        SLD_Progress.value = TimeSinceLevelUp / ResearchTime;
        if (TimeSinceLevelUp < ResearchTime)
            return;
        // A success gives the lab's current item the best melt result.
        if (UnityEngine.Random.value < Chances[researchMode])
            Game.Technology.Laboratory_LevelUpgrade(-1, Game.Technology.Laboratory_GetUpgradePercentage(2));
        researchMode = -1;
        UpdateButtons(true);
    }

    public int GetLevel() { return Game.Technology.Laboratory.Level; }
    public int GetUpgradeItemId() { return Game.Technology.Laboratory_GetUpgradeId(-1); }

    void UpdateButtons(bool enable)
    {
        for (int i = 0; i < UpgradeButtons.Length; i++)
        {
            int cost = GetUpgradeCost(i, -1);
            UpgradeButtons[i].interactable = cost > 0 && enable;
        }
    }
    /// <summary>
    /// Returns 0 for a mode not yet open, which disables its button. Otherwise the cost grows
    /// linearly with a minimum of 1: mode 0 at lab level 2 costs max(1, -6 + 8*2) = 10, and at
    /// level 0 it costs max(1, -6) = 1.
    /// </summary>
    int GetUpgradeCost(int mode, int level = -1)
    {
        if (level == -1)
            level = GetLevel();
        level = level - OpenLevels[mode];
        if (level < 0)
            return 0;
        return Mathf.Max(1, BaseCosts[mode] + IncCosts[mode] * level);
    }
    public void Upgrade(int mode)
    {
        var cost = new ResourceSet(Currency.Premium, GetUpgradeCost(mode, -1));
        if(!Game.CanAfford(cost))
        {
            Game.ShowMessage_InsufficientCost(cost, "You need more gems for this option!");
            return;
        }
        // The buttons are disabled before paying, so no second mode can be bought while the roll
        // is pending.
        UpdateButtons(false);
        if(!Game.Consume(cost))
            return;

        Scene.Instance.AudioManager.BeginSilence(ResearchTime, 0.2f);
        levelUpTime = Time.time;
        researchMode = mode;
    }

    ResourceSet GetBenefitLevelCost()
    {
        var tech = Game.Technology;
        // The price rises by 10 per benefit level: 10 at level 0, 30 at level 2.
        return new ResourceSet(Currency.Premium, 10 + 10 * tech.Laboratory.BenefitLevel);
    }

    public void LevelUp()
    {
        ResourceSet cost = GetBenefitLevelCost();
        if (!Game.CanAfford(cost))
            return;

        Game.ShowConfirm("Increase Bonus",
            "Got a spare " + cost + "? I'll use it to upgrade the Lab and all future researches will be 10% more effective.",
            (bool result) =>
            {
                if (result)
                {
                    benefitUpTime = Time.time;
                    // The cost is recomputed and consumed only inside the callback, so nothing is
                    // spent if the dialog is declined; the earlier affordability check does not
                    // hold the amount.
                    if (Game.Consume(GetBenefitLevelCost()))
                    {
                        Game.Technology.Laboratory_LevelBenefit();
                    }
                }
            });
    }

    public void ShowLeaderboard()
    {
    }
}
