/*
 * Holds one upgrade as two line-based command scripts. Activate runs the impulse lines once to
 * deliver resources or send messages. Apply folds the persistent lines into a StateData copy every
 * time a technology node recomputes. SplitCommand breaks each line into a target, an optional
 * [item], an optional .property, an operator and a value, and the numeric operators share
 * ApplyModifier, whose multiplier scales their effect. GetMeta and GuessAmount parse the same text
 * to preview an upgrade without applying it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Upgrade : MonoBehaviour
{
    /// <summary>
    /// The combined effect of all upgrades. It is passed and returned by value, so each Apply works
    /// on its own copy.
    /// </summary>
    [Serializable]
    public struct StateData
    {
        public float StandardIncomeFactor;
        public float PremiumIncomeFactor;
        public float PremiumCostFactor;
        // stuff
        public float TowerCostFactor;
        public int PremiumPerDay;
        public float StartingScrap;
        public int AutoMergeCount;
        // crates
        public int CrateOpenDragCount;
        public float BoxInterval;
        public int BoxTowerLevel;
        // idler
        public float IdleIncomeFactor;
        public float IdleCollectDuration;
        public float IdleCollectFactor;
        // other stuff
        public float DailyBonusModifier;
        public float WheelDurationModifier;
        public float BannerAdvertFactor;
        public float PrestigeDiamondFactor;
        public float CrateDiamondChance;
        public float PhoenixChance;
        public float AlchemyPower;
        public float DoubleCrateChance;
        // abilities
        public uint AbilityMask;
        // cheats
        public int UnlockedCodes;

        /// <summary>
        /// The neutral start: the factors are 1, so multiplying commands begin from no change.
        /// Fields left out, such as AutoMergeCount, CrateOpenDragCount and UnlockedCodes, start at
        /// 0.
        /// </summary>
        public static readonly StateData Identity = new StateData
        {
            StandardIncomeFactor = 1f,
            PremiumIncomeFactor = 1f,
            PremiumCostFactor = 1f,

            TowerCostFactor = 1f,
            PremiumPerDay = 0,
            StartingScrap = 1000,

            BoxInterval = 0,
            BoxTowerLevel = 0,
            IdleIncomeFactor = 1f,
            IdleCollectDuration = 0,
            IdleCollectFactor = 0.5f,
            DailyBonusModifier = 0.05f,
            WheelDurationModifier = 0,
            BannerAdvertFactor = 1.2f,
            PrestigeDiamondFactor = 1,
            CrateDiamondChance = 0.01f,
            PhoenixChance = 0.20f,
            AlchemyPower = 1,
            DoubleCrateChance = 0,
            AbilityMask = 0,
        };

    }


    /// <summary>
    /// A line may end with CRLF or LF; callers also pass RemoveEmptyEntries, so blank lines are
    /// skipped.
    /// </summary>
    public static readonly string[] NewLines = new string[]
    {
        "\r\n",
        "\n",
    };

    public string Name;
    public string Description;
    public Sprite Icon;
    /// <summary>
    /// One-off commands run by Activate; a non-empty value is what makes GetIsImpulse return true.
    /// </summary>
    [Multiline]
    public string ImpulseCommands;
    /// <summary>
    /// Persistent commands that Apply folds into StateData.
    /// </summary>
    [Multiline]
    public string Commands;

    private static Dictionary<string, int> kd;
    private static Dictionary<string, int> ke;

    public bool GetIsImpulse()
    {
        return (!string.IsNullOrEmpty(ImpulseCommands));
    }

    /// <summary>
    /// Scans to the first operator character, takes the whole run of operator characters as op, and
    /// keeps the rest as value. 'Ability[3]=true' gives cmd 'Ability', cmdItem '3', op '=' and
    /// value 'true'. Nothing is trimmed, so a space before the operator stays in cmd and the line
    /// matches no target. Because '-' is an operator character, '+=-5' yields op '+=-', which
    /// ApplyModifier does not accept.
    /// </summary>
    private static void SplitCommand(string command,
        out string cmd, out string cmdItem, out string cmdProp, out string op, out string value)
    {
        int i = 0;
        while (i < command.Length && !IsOp(command[i]))
        {
            i++;
        }
        int j = i;
        while (j < command.Length && IsOp(command[j]))
        {
            j++;
        }

        cmd = command.Substring(0, i);
        op = command.Substring(i, j - i);
        value = command.Substring(j);

        // The '.' split runs first, so the '[' split sees only the text before the first dot.
        Split('.', ref cmd, out cmdProp);
        Split('[', ref cmd, out cmdItem);
        if (cmdItem.EndsWith("]"))
        {
            cmdItem = cmdItem.Substring(0, cmdItem.Length - 1);
        }
    }

    /// <summary>
    /// Cuts left at the first d and puts the text after it into right. With no d, left is unchanged
    /// and right is empty.
    /// </summary>
    private static void Split(char d, ref string left, out string right)
    {
        int i = left.IndexOf(d);
        right = string.Empty;
        if (i >= 0)
        {
            right = left.Substring(i + 1);
            left = left.Substring(0, i);
        }
    }

    private void NotifyError(string command)
    {
        Debug.LogError("Not implemented " + command);
    }

    /// <summary>
    /// '=' and '&gt;=' ignore the multiplier; '&gt;=' raises the variable to at least the value.
    /// '+=' and '-=' scale the value. '*=' and '/=' scale only the part beyond 1, through MulM, so
    /// '*=1.5' with multiplier 2 multiplies by 2. Parsing uses the invariant culture, so the
    /// decimal separator is always '.'. Any other operator throws NotImplementedException.
    /// </summary>
    private static void ApplyModifier(ref float variable, string op, string value, float multiplier = 1)
    {
        switch (op)
        {
            case "=":
                variable = float.Parse(value, CultureInfo.InvariantCulture);
                break;
            case "+=":
                variable += (float.Parse(value, CultureInfo.InvariantCulture)*multiplier);
                break;
            case "-=":
                variable -= (float.Parse(value, CultureInfo.InvariantCulture)*multiplier);
                break;
            case "*=":
                variable *= MulM(float.Parse(value, CultureInfo.InvariantCulture), multiplier);
                break;
            case "/=":
                variable /= MulM(float.Parse(value, CultureInfo.InvariantCulture), multiplier);
                break;
            case ">=":
                variable = Mathf.Max(variable, float.Parse(value, CultureInfo.InvariantCulture));
                break;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The value must parse as an int, so '1.5' throws FormatException. '+=' and '-=' round the
    /// value times the multiplier, so 3 with 1.4 gives 4.
    /// </summary>
    private static void ApplyModifier(ref int variable, string op, string value, float multiplier = 1)
    {
        int ivalue = int.Parse(value);

        switch (op)
        {
            case "=":
                variable = ivalue;
                break;
            case "+=":
                variable += Mul(ivalue, multiplier);
                break;
            case "-=":
                variable -= Mul(ivalue, multiplier);
                break;
            case "*=":
                variable *= MulM(ivalue, multiplier);
                break;
            case "/=":
                variable /= MulM(ivalue, multiplier);
                break;
            case ">=":
                variable = Mathf.Max(variable, ivalue);
                break;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Scales how far a factor is from 1: 1.5 with multiplier 0.5 gives 1.25. A multiplier of 1
    /// returns the value as it is.
    /// </summary>
    private static float MulM(float fvalue, float multiplier)
    {
        if (multiplier == 1) return fvalue;
        return 1 + (fvalue - 1) * multiplier;
    }

    private static int Mul(int ivalue, float multiplier)
    {
        return Mathf.RoundToInt(ivalue * multiplier);
    }

    /// <summary>
    /// Rounded integer form: 3 with multiplier 2 gives 1 + 4 = 5.
    /// </summary>
    private static int MulM(int ivalue, float multiplier)
    {
        return 1 + Mathf.RoundToInt((ivalue - 1) * multiplier);
    }

    /// <summary>
    /// Any run of these characters is taken by SplitCommand as one operator.
    /// </summary>
    private static bool IsOp(char c)
    {
        return c == '+' || c == '=' || c == '-' || c == '*' || c == '/' || c == '>';
    }

    /// <summary>
    /// Resource1 and Resource2 work out a change to the Standard or Premium balance. World and Game
    /// lines call Unity SendMessage, with cmdItem as the method name and value as the string
    /// argument. RequestNotif asks for notification permission, and any other target is logged. A
    /// resource change goes to intercept when one is given; otherwise the game receives it as an
    /// animated delivery.
    /// </summary>
    public void Activate(Game game, Technology technology, float multiplier, IUpgradeIntercept intercept)
    {
        foreach (var command in ImpulseCommands.Split(NewLines, StringSplitOptions.RemoveEmptyEntries))
        {
            string cmd, cmdItem, cmdProp, op, value;
            SplitCommand(command, out cmd, out cmdItem, out cmdProp, out op, out value);
            // Currency.None marks lines that produce no delivery.
            ResourceSet delivery = new ResourceSet(Currency.None, 0);
            switch (cmd)
            {
                case "Resource1":
                    delivery = ApplyModifierR(game, Currency.Standard, op, value, multiplier);
                    break;
                case "Resource2":
                    delivery = ApplyModifierR(game, Currency.Premium, op, value, multiplier);
                    break;
                case "World":
                    var world = game.World;
                    Debug.Log("SEnding message " + cmdItem + " to " + world + " with " + value);
                    world.SendMessage(cmdItem, value);
                    break;
                case "Game":
                    Debug.Log("Sending message " + cmdItem + " to " + game + " with " + value);
                    game.SendMessage(cmdItem, value);
                    break;
                case "RequestNotif":
                    Notifications.RequestPermission();
                    break;
                default:
                    Debug.LogError("Unable to find command " + cmd);
                    break;
            }

            if (delivery.ResourceId != Currency.None)
            {
                if (intercept != null)
                {
                    intercept.Intercept(delivery);
                }
                else
                {
                    var deliveryOut = new Game.ResourceDelivery(delivery, -1).MakeAnimated();
                    game.Deliver(deliveryOut);
                }
            }
        }
    }

    /// <summary>
    /// Returns the target and the raw value text of the first line whose target is one of the names
    /// in currencies, checking impulse lines before persistent ones. Both outputs stay null when no
    /// line matches.
    /// </summary>
    public void GuessAmount(out string ocurrency, out string ovalue)
    {
        ocurrency = null;
        ovalue = null;
        string[] alllines = (ImpulseCommands + "\n" + Commands).Split(NewLines, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < alllines.Length; i++)
        {
            string cmd, cmdItem, cmdProp, op, value;
            SplitCommand(alllines[i], out cmd, out cmdItem, out cmdProp, out op, out value);
            if (currencies.IndexOf(cmd) >= 0)
            {
                ocurrency = cmd;
                ovalue = value;
                return;
            }
        }
    }

    private static string[] currencies = new string[]
    {
        "Coins", "Food", "Energy", "PrestigeA"
    };

    public struct UpgradeMeta
    {
        public string Field;
        public float CurrentValue;
        public float NewValue;
    }

    /// <summary>
    /// Previews the first line that names a field handled below, returning the field name, its
    /// value in state, and its value after the line is applied with multiplier 1. Lines for other
    /// targets, such as Ability or UnlockedCodes, are skipped. When nothing matches, the result is
    /// the default, with a null Field.
    /// </summary>
    public UpgradeMeta GetMeta(StateData state)
    {
        string[] lines = (ImpulseCommands + "\n" + Commands).Split(NewLines, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            string cmd, cmdItem, cmdProp, op, value;
            SplitCommand(lines[i], out cmd, out cmdItem, out cmdProp, out op, out value);
            switch (cmd)
            {
                case "StandardIncomeFactor": return GetMeta(ref state.StandardIncomeFactor, cmd, op, value);
                case "PremiumIncomeFactor": return GetMeta(ref state.PremiumIncomeFactor, cmd, op, value);
                case "PremiumCostFactor": return GetMeta(ref state.PremiumCostFactor, cmd, op, value);
                case "TowerCostFactor": return GetMeta(ref state.TowerCostFactor, cmd, op, value);
                case "PremiumPerDay": return GetMeta(ref state.PremiumPerDay, cmd, op, value);
                case "StartingScrap": return GetMeta(ref state.StartingScrap, cmd, op, value);
                case "AutoMergeCount": return GetMeta(ref state.AutoMergeCount, cmd, op, value);

                case "CrateOpenDragCount": return GetMeta(ref state.CrateOpenDragCount, cmd, op, value);
                case "BoxInterval": return GetMeta(ref state.BoxInterval, cmd, op, value);
                case "BoxTowerLevel": return GetMeta(ref state.BoxTowerLevel, cmd, op, value);
                case "IdleCollectDuration": return GetMeta(ref state.IdleCollectDuration, cmd, op, value);
                case "IdleCollectFactor": return GetMeta(ref state.IdleCollectFactor, cmd, op, value);
                case "DailyBonusModifier": return GetMeta(ref state.DailyBonusModifier, cmd, op, value);
                case "WheelDurationModifier": return GetMeta(ref state.WheelDurationModifier, cmd, op, value);
                case "BannerAdvertFactor": return GetMeta(ref state.BannerAdvertFactor, cmd, op, value);
                case "PrestigeDiamondFactor": return GetMeta(ref state.PrestigeDiamondFactor, cmd, op, value);
                case "CrateDiamondChance": return GetMeta(ref state.CrateDiamondChance, cmd, op, value);
                case "PhoenixChance": return GetMeta(ref state.PhoenixChance, cmd, op, value);
                case "AlchemyPower": return GetMeta(ref state.AlchemyPower, cmd, op, value);
                case "DoubleCrateChance": return GetMeta(ref state.DoubleCrateChance, cmd, op, value);
            }
        }
        return default(UpgradeMeta);
    }

    private UpgradeMeta GetMeta(ref float item, string cmd, string op, string value)
    {
        float v = item;
        ApplyModifier(ref v, op, value);
        return new UpgradeMeta
        {
            CurrentValue = item,
            Field = cmd,
            NewValue = v,
        };
    }

    /// <summary>
    /// The int field is widened to float and run through the float ApplyModifier, so the preview
    /// can show fractional values such as 4.5.
    /// </summary>
    private UpgradeMeta GetMeta(ref int item, string cmd, string op, string value)
    {
        float v = item;
        ApplyModifier(ref v, op, value);
        return new UpgradeMeta
        {
            CurrentValue = item,
            Field = cmd,
            NewValue = v,
        };
    }

    /// <summary>
    /// Applies the operator to a copy of the current balance and returns only the difference to
    /// deliver. With a balance of 100, '=250' yields 150 and '+=10' at multiplier 2 yields 20; a
    /// '-=' line yields a negative amount.
    /// </summary>
    private ResourceSet ApplyModifierR(Game game, Currency resourceId, string op, string value, float multiplier)
    {
        ResourceSet init = new ResourceSet(resourceId, game.GetResource(resourceId).Amount);
        ResourceSet item = init;
        ApplyModifier(ref item.Amount, op, value, multiplier);
        item.Amount -= init.Amount;
        return item;
    }

    /// <summary>
    /// Applies each persistent line in order and returns the changed copy. Technology nodes call
    /// this once per active copy of an upgrade, so stacked levels compound: '*=1.1' applied twice
    /// gives 1.21. Unknown targets are logged and skipped, while a bad operator or number throws.
    /// </summary>
    public StateData Apply(StateData state, float multiplier = 1)
    {
        string[] lines = Commands.Split(NewLines, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            string cmd, cmdItem, cmdProp, op, value;
            SplitCommand(lines[i], out cmd, out cmdItem, out cmdProp, out op, out value);
            switch (cmd)
            {
                case "StandardIncomeFactor":
                    ApplyModifier(ref state.StandardIncomeFactor, op, value, multiplier);
                    break;
                case "PremiumIncomeFactor":
                    ApplyModifier(ref state.PremiumIncomeFactor, op, value, multiplier);
                    break;
                case "PremiumCostFactor":
                    ApplyModifier(ref state.PremiumCostFactor, op, value, multiplier);
                    break;
                case "TowerCostFactor":
                    ApplyModifier(ref state.TowerCostFactor, op, value, multiplier);
                    break;
                case "PremiumPerDay":
                    ApplyModifier(ref state.PremiumPerDay, op, value, multiplier);
                    break;
                case "StartingScrap":
                    ApplyModifier(ref state.StartingScrap, op, value, multiplier);
                    break;
                case "AutoMergeCount":
                    ApplyModifier(ref state.AutoMergeCount, op, value, multiplier);
                    break;
                case "CrateOpenDragCount":
                    ApplyModifier(ref state.CrateOpenDragCount, op, value, multiplier);
                    break;
                case "BoxInterval":
                    ApplyModifier(ref state.BoxInterval, op, value, multiplier);
                    break;
                case "BoxTowerLevel":
                    ApplyModifier(ref state.BoxTowerLevel, op, value, multiplier);
                    break;
                case "IdleCollectDuration":
                    ApplyModifier(ref state.IdleCollectDuration, op, value, multiplier);
                    break;
                case "IdleCollectFactor":
                    ApplyModifier(ref state.IdleCollectFactor, op, value, multiplier);
                    break;
                case "DailyBonusModifier":
                    ApplyModifier(ref state.DailyBonusModifier, op, value, multiplier);
                    break;
                case "WheelDurationModifier":
                    ApplyModifier(ref state.WheelDurationModifier, op, value, multiplier);
                    break;
                case "BannerAdvertFactor":
                    ApplyModifier(ref state.BannerAdvertFactor, op, value, multiplier);
                    break;
                case "PrestigeDiamondFactor":
                    ApplyModifier(ref state.PrestigeDiamondFactor, op, value, multiplier);
                    break;
                case "CrateDiamondChance":
                    ApplyModifier(ref state.CrateDiamondChance, op, value, multiplier);
                    break;
                case "PhoenixChance":
                    ApplyModifier(ref state.PhoenixChance, op, value, multiplier);
                    break;
                case "AlchemyPower":
                    ApplyModifier(ref state.AlchemyPower, op, value, multiplier);
                    break;
                case "DoubleCrateChance":
                    ApplyModifier(ref state.DoubleCrateChance, op, value, multiplier);
                    break;
                case "UnlockedCodes":
                    ApplyModifier(ref state.UnlockedCodes, op, value, multiplier);
                    break;
                // The bit is cleared first, so 'Ability[n]=false' removes it and 'Ability[n]=true'
                // sets it; n = 2 affects bit value 4. value must parse as a bool.
                case "Ability":
                    int abilityId = int.Parse(cmdItem);
                    uint abilityBit = (uint)(1 << abilityId);
                    state.AbilityMask &= (~abilityBit);
                    if (bool.Parse(value))
                    {
                        state.AbilityMask |= abilityBit;
                    }
                    break;
                default:
                    Debug.LogError("Unknown command: " + lines[i] + " in " + this);
                    break;
            }
        }
        return state;
    }
}
