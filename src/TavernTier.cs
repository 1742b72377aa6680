using UnityEngine;

/// <summary>
/// A group of tavern tech items (its child TechItems), offered once enough tavern furniture has
/// been bought.
/// </summary>
public class TavernTier : MonoBehaviour
{
    public string TierName;
    /// <summary>
    /// Bar levels, stools and tables bought beyond the free ones (WTavern.GetTotalBarPurchases)
    /// needed before the tier's items can be bought.
    /// </summary>
    public int RequiredBarPurchases;

    private TechItem[] items;

    public bool IsAvailable { get { return Singleton<Game>.Instance.Tavern.GetTotalBarPurchases() >= RequiredBarPurchases; } }

    public ListOrArray<TechItem> Items
    {
        get
        {
            if (items == null)
                items = GetComponentsInChildren<TechItem>();
            return new ListOrArray<TechItem>(items);
        }
    }
}
