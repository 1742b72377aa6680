/*
 * Pairs a Currency id with an amount and resolves display names. Non-positive ids are special
 * values named directly, while positive ids index the current game's Resources array at id - 1.
 * The arithmetic operators keep the left operand's ResourceId.
 */
using UnityEngine;
using System;

[System.Serializable]
public struct ResourceSet
{
    public Currency ResourceId;
    public float Amount;

    public ResourceSet(Currency currency, float amount) { ResourceId = currency; Amount = amount; }

    public string ResourceName                { get { return GetResourceName(ResourceId); } }
    public bool IsNone                        { get { return ResourceId == Currency.None; } }
    public bool IsFree                        { get { return ResourceId == Currency.Free; } }
    /// <summary>
    /// ToString returns empty for zero or negative amounts, and GetCost leaves its refs untouched
    /// and returns false in that case.
    /// </summary>
    public override string ToString()         { string result = string.Empty; if(Amount > 0) { result += UIGame.StringifyValue(Amount) + " " + ResourceName; } return result; }
    public bool GetCost(ref string costType, ref double costAmnt) { if(Amount > 0f) { costType = ResourceName; costAmnt = Amount; return true; } else { return false; } }

    public static readonly ResourceSet Zero = new ResourceSet(Currency.None, 0f);
    public static string GetResourceName(Currency resourceId)
    {
        if((int)resourceId <= 0)
        {
            // IAP shows as "$", 0 as "<Unknown>", and other non-positive ids by their enum name.
            if(resourceId == Currency.IAP) { return "$"; }
            if((int)resourceId == 0) { return "<Unknown>"; }
            return resourceId.ToString();
        }

        // Falls back to placeholder names when no scene or game is available.
        var resources = (Singleton<Scene>.Instance != null && Singleton<Scene>.Instance.Game != null ? Singleton<Scene>.Instance.Game.Resources : null);
        if(resources == null) { return "<Unknown>"; }
        if((int)resourceId - 1 >= resources.Length) { return "<out of range>"; }

        // Example: resource id 3 reads resources[2].
        return resources[(int)resourceId - 1].Name;
    }

    public ResourceSet Floor()
    {
        return new ResourceSet(ResourceId, Mathf.Floor(Amount));
    }

    public static ResourceSet operator*(ResourceSet set, float amnt)              { return new ResourceSet(set.ResourceId, set.Amount * amnt); }
    /// <summary>
    /// The right set's ResourceId is not consulted.
    /// </summary>
    public static ResourceSet operator+(ResourceSet set, ResourceSet other)       { return new ResourceSet(set.ResourceId, set.Amount + other.Amount); }
    public static ResourceSet operator +(ResourceSet set, float amount)           { return new ResourceSet(set.ResourceId, set.Amount + amount); }
}
