/*
 * Checks how Upgrade reads its newline-separated command text and applies it to a StateData. The
 * tests cover every operator, decimals read the same under any culture, scaling by a multiplier,
 * indexed ability bits, unknown fields and operators, impulse resource commands sent to an
 * intercept, and the GetMeta preview. Most tests build their Upgrade through NewUpgrade, which
 * calls GameRunner.Reset first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class UpgradeCommandTests
{
    /// <summary>
    /// Records each ResourceSet passed to Intercept, in call order, so a test can compare the whole
    /// sequence at once.
    /// </summary>
    class Catch : IUpgradeIntercept
    {
        public List<ResourceSet> Sets = new List<ResourceSet>();
        public void Intercept(ResourceSet set) { Sets.Add(set); }
    }

    static Upgrade NewUpgrade(string commands, string impulse = "")
    {
        GameRunner.Reset();
        Upgrade upgrade = new GameObject("Upgrade").AddComponent<Upgrade>();
        upgrade.Commands = commands;
        upgrade.ImpulseCommands = impulse;
        return upgrade;
    }

    [Fact]
    public void EachLineAssignsAddsSubtractsMultipliesDividesOrRaisesItsField()
    {
        // Both "\n" and "\r\n" separate lines. Identity must hold 0 for StartingScrap, BoxInterval
        // and PremiumPerDay, 1 for the factors, and 0.2 for PhoenixChance, so ">=0.1" leaves 0.2
        // in place.
        Upgrade upgrade = NewUpgrade("StartingScrap=500\nPremiumPerDay+=2\r\nTowerCostFactor*=0.5\nBoxInterval-=1\nAlchemyPower/=4\nBoxTowerLevel>=2\nPhoenixChance>=0.1");

        Upgrade.StateData state = upgrade.Apply(Upgrade.StateData.Identity);

        Assert.Equal(500f, state.StartingScrap);
        Assert.Equal(2, state.PremiumPerDay);
        Assert.Equal(0.5f, state.TowerCostFactor);
        Assert.Equal(-1f, state.BoxInterval);
        Assert.Equal(0.25f, state.AlchemyPower);
        Assert.Equal(2, state.BoxTowerLevel);
        Assert.Equal(0.2f, state.PhoenixChance); // the larger stays
    }

    [Fact]
    public void DecimalValuesReadWithAPointOnADeviceWithADecimalComma()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma as its decimal separator, so parsing "1.25" must not depend on the
        // current culture. The finally block restores the culture for other tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Upgrade upgrade = NewUpgrade("StandardIncomeFactor*=1.25");

            Assert.Equal(1.25f, upgrade.Apply(Upgrade.StateData.Identity).StandardIncomeFactor);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void MultiplierScalesWhatEachCommandAddsOrMultiplies()
    {
        Upgrade upgrade = NewUpgrade("StartingScrap+=100\nPremiumPerDay+=3\nTowerCostFactor*=3\nStandardIncomeFactor=7");

        // With 0.5, "+=100" adds 50 (1000 to 1050), "+=3" adds 1.5 and the integer ends at 2, and
        // "*=3" moves the factor only half way, from 1 to 2. Plain "=" is not scaled.
        Upgrade.StateData state = upgrade.Apply(Upgrade.StateData.Identity, 0.5f);

        Assert.Equal(1050f, state.StartingScrap);
        Assert.Equal(2, state.PremiumPerDay);
        Assert.Equal(2f, state.TowerCostFactor);
        Assert.Equal(7f, state.StandardIncomeFactor);
    }

    [Fact]
    public void IndexedAbilityCommandSetsAndClearsItsBit()
    {
        Upgrade upgrade = NewUpgrade("Ability[3]=true\nAbility[5]=true\nAbility[3]=false");

        // Bits 3 and 5 are set, then bit 3 is cleared, which leaves 32.
        Assert.Equal(1u << 5, upgrade.Apply(Upgrade.StateData.Identity).AbilityMask);
    }

    [Fact]
    public void UnknownCommandLogsAnErrorAndChangesNothing()
    {
        Upgrade upgrade = NewUpgrade("Bogus+=1");
        Upgrade.StateData state = default(Upgrade.StateData);

        // State is assigned inside the lambda so Capture can collect the log written during Apply.
        string log = GameRunner.Capture(() => state = upgrade.Apply(Upgrade.StateData.Identity));

        Assert.Contains("[error] Unknown command: Bogus+=1", log);
        Assert.Equal(Upgrade.StateData.Identity, state);
    }

    [Fact]
    public void UnknownOperatorThrows()
    {
        // Unlike an unknown field, the unrecognised operator text "=+" throws instead of being
        // logged.
        Upgrade upgrade = NewUpgrade("StartingScrap=+5");

        Assert.Throws<NotImplementedException>(() => upgrade.Apply(Upgrade.StateData.Identity));
    }

    [Fact]
    public void ImpulseResourceCommandsHandOutTheChangeTheyMake()
    {
        Game game = GameRunner.PlainGame();
        game.Resources = new[] { new GameObject("Scraps").AddComponent<ResourceItem>(), new GameObject("Gems").AddComponent<ResourceItem>() };
        game.Resources[0].Amount = 50f;
        game.Resources[1].Amount = 10f;
        Upgrade upgrade = new GameObject("Upgrade").AddComponent<Upgrade>();
        upgrade.ImpulseCommands = "Resource1+=100\nResource2*=3";
        Catch caught = new Catch();

        // With multiplier 2, "Resource1+=100" yields 200 Standard. "Resource2*=3" on 10 is a
        // change of 20, doubled to 40 Premium. The sets go to the intercept and Resources[0] stays
        // at 50.
        upgrade.Activate(game, game.Technology, 2f, caught);

        Assert.Equal(new[] { new ResourceSet(Currency.Standard, 200f), new ResourceSet(Currency.Premium, 40f) }, caught.Sets);
        Assert.Equal(50f, game.Resources[0].Amount);
    }

    [Fact]
    public void MetaPreviewsTheFieldsCurrentAndNewValue()
    {
        Upgrade upgrade = NewUpgrade("IdleCollectDuration+=30");
        Upgrade.StateData state = Upgrade.StateData.Identity;
        // A current value of 30 makes "+=30" preview as 60.
        state.IdleCollectDuration = 30f;

        Upgrade.UpgradeMeta meta = upgrade.GetMeta(state);

        Assert.Equal("IdleCollectDuration", meta.Field);
        Assert.Equal(30f, meta.CurrentValue);
        Assert.Equal(60f, meta.NewValue);
    }
}
