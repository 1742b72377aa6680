/*
 * Runs the technology tab, which shows fixed tech entries placed in the hierarchy plus a generated
 * list of entries built from the Technology's items, and handles selection, purchase, restore and
 * code entry. Require collects the fixed entries once, on first use. UpdateList fetches items into
 * a shared static buffer, filters them by mask and availability, sorts them with TIComparer, and
 * syncs the generated entries before clearing the buffer. Update pushes the selected item's level
 * data into the dynamic text every frame. Notification counts use the built entries, or a filtered
 * pass over the buffer when none exist yet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITTech : UITab
{
    /// <summary>
    /// Orders items first by OrderId, then by their position in the transform hierarchy.
    /// </summary>
    public class TIComparer : Comparer<TechItem>
    {
        public override int Compare(TechItem x, TechItem y)
        {
            if (x.OrderId != y.OrderId)
                return x.OrderId - y.OrderId;

            float xVal = 0;
            float yVal = 0;
            // The leaf's sibling index is divided by 100 at each step up, so the root's index
            // weighs most. Example: root index 1, parent 2, leaf 3 gives 3, then 2.03, then
            // 1.0203.
            for (Transform transform = x.transform; transform != null; transform = transform.parent)
            {
                xVal = xVal / 100 + transform.GetSiblingIndex();
            }
            for (Transform transform = y.transform; transform != null; transform = transform.parent)
            {
                yVal = yVal / 100 + transform.GetSiblingIndex();
            }
            return xVal.CompareTo(yVal);
        }
    }

    [HideInInspector]
    public UIWorld GameUI;
    public UITechItem ItemPrefab;
    public DynamicTextSet DynamicText;
    UITechItem selectedItem;

    public Game Game { get { return Scene.Instance.Game; } }
    public virtual Technology Technology { get { return Game.Technology; } }
    public UITechItem SelectedItem { get { return selectedItem; } }
    protected List<UITechItem> fixedItems = new List<UITechItem>();
    protected List<UITechItem> items = new List<UITechItem>();
    public ParticleSystem PART_Charge;
    public UIRouletteWheel RouletteUI;
    public InputField CodeField;

    /// <summary>
    /// Shared scratch buffer: both UpdateList and GetNotificationCount clear it after use.
    /// </summary>
    static List<TechItem> _items = new List<TechItem>();
    protected static TIComparer comparer = new TIComparer();

    public int AutoRefreshListMask = 0xFF;
    public bool AllowUnselect = true;

    public void Awake()
    {
        if (ItemPrefab != null)
            ItemPrefab.gameObject.SetActive(false);
        base.Awake();
        DynamicText.Initialise();
        if (GameUI == null)
            GameUI = GetComponentInParent<UIWorld>();
    }
    public void Initialise(UIWorld gameUI)
    {
        this.GameUI = gameUI;
        UpdateList();
    }

    bool required;
    /// <summary>
    /// Runs once. It keeps active descendant entries that have an Item as fixed entries, then marks
    /// them shown, and inactive ones are skipped.
    /// </summary>
    void Require()
    {
        if (required)
            return;
        required = true;
        UITechItem[] itemsInHierarchy = GetComponentsInChildren<UITechItem>(true);
        for (int i = 0; i < itemsInHierarchy.Length; i++)
        {
            UITechItem fixedItem = itemsInHierarchy[i];
            if (fixedItem.Item == null)
                continue;
            if (!fixedItem.gameObject.activeSelf)
                continue;
            fixedItems.Add(fixedItem);
        }
        for (int i = 0; i < fixedItems.Count; i++)
        {
            fixedItems[i].NotifyShown();
        }
    }

    public override void Activate()
    {
        base.Activate();
        UpdateList();
    }
    public override void Deactivate()
    {
        for (int i = 0; i < fixedItems.Count; i++)
            fixedItems[i].NotifyShown();
        for (int i = 0; i < items.Count; i++)
            items[i].NotifyShown();
        base.Deactivate();
    }
    /// <summary>
    /// Drops items whose MaskId shares no bit with AutoRefreshListMask or that IsUpgradeAvailable
    /// rejects, then sorts. RemoveAt(i--) keeps the index on the element that slid into the freed
    /// spot. Example: with mask 0xFF, MaskId 0x04 is kept and 0x100 is dropped.
    /// </summary>
    protected virtual void FilterItems(List<TechItem> items)
    {
        for (int i = 0; i < items.Count; ++i)
        {
            var item = items[i];
            if ((AutoRefreshListMask & item.MaskId) == 0 || !IsUpgradeAvailable(item))
            {
                items.RemoveAt(i--);
            }
        }
        items.Sort(comparer);
    }
    void UpdateList()
    {
        Require();
        Technology technology = Technology;
        // A mask of 0 skips the refresh and leaves the generated entries as they are.
        if (technology != null && AutoRefreshListMask != 0)
        {
            technology.GetItems(true, _items);
            FilterItems(_items);
            // If any remaining item is sold as an in-app purchase, the purchase manager starts
            // loading before the entries are rebuilt.
            bool anyIAP = false;
            for (int i = 0; i < _items.Count; i++)
            {
                TechItem.LevelData levelData = _items[i].GetLevelData();
                if (levelData.IAP.IsValid)
                {
                    anyIAP = true;
                    break;
                }
            }
            if (anyIAP)
                PurchaseManager.Instance.BeginLoading();

            UIListItems.RefreshList(items, _items, ItemPrefab);
            _items.Clear();
        }
    }
    public void Update()
    {
        // With nothing selected, a default LevelData feeds the text fields.
        TechItem.LevelData levelData = selectedItem != null ? selectedItem.Item.GetLevelData() : new TechItem.LevelData();
        DynamicText.SetDynamic("ItemName", levelData.Name);
        DynamicText.SetDynamic("ItemDescription", levelData.Description);
        DynamicText.SetDynamic("ItemCost", levelData.CostStr);
        DynamicText.SetDynamic("ItemUpgrade", levelData.Upgrade + "");
        if (RouletteUI != null)
            RouletteUI.PushText(DynamicText);
        DynamicText.Push();

        base.Update();
    }
    public UITechItem GetItem(TechItem item)
    {
        // Fixed entries are searched first, so a fixed match returns without refreshing the
        // generated list.
        Require();
        for (int i = 0; i < fixedItems.Count; i++)
        {
            if (fixedItems[i].Item == item)
                return fixedItems[i];
        }
        UpdateList();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].Item == item)
                return items[i];
        }
        Debug.LogError("Failed to find item " + item);
        return null;
    }
    public bool IsUpgradeAvailable(TechItem item)
    {
        // Hidden when HideWhenMaxed is set and the item is complete, or when the component is
        // disabled; otherwise the requirements of GetLevelData(0) decide.
        if ((item.HideWhenMaxed && item.IsComplete) || !item.enabled)
        {
            return false;
        }
        TechItem.LevelData levelData = item.GetLevelData(0);
        return Game.RequirementsMet(levelData.Requirements);
    }

    public void Select(UITechItem item)
    {
        // With AllowUnselect, picking the current entry again clears the selection; otherwise the
        // entry becomes selected.
        if (AllowUnselect && selectedItem == item)
        {
            selectedItem = null;
            return;
        }
        selectedItem = item;
    }

    public void BuySelected()
    {
        selectedItem.Purchase();
    }

    public void ShowRoulette()
    {
        RouletteUI.NavigateToSelf();
    }


    public void RestorePurchases()
    {
        bool result = PurchaseManager.Instance.RestorePurchases();
        // Only a false result shows the retry message.
        if (!result)
        {
            Game.Instance.ShowMessage("Restore Failed", "Couldn't restore purchases right now, check your internet connection and try again later.");
        }
    }
    public override int GetNotificationCount()
    {
        int count = 0;
        for (int i = 0; i < fixedItems.Count; i++)
            if (fixedItems[i].GetIsNotable())
                count++;
        // Before any generated entries exist, notable items are counted from a filtered buffer
        // pass, with lastSeenAvailable set to false.
        if (items.Count > 0)
        {
            for (int i = 0; i < items.Count; i++)
                if (items[i].GetIsNotable())
                    count++;
        }
        else
        {
            Technology technology = Technology;
            if (technology != null && AutoRefreshListMask != 0)
            {
                technology.GetItems(true, _items);
                FilterItems(_items);
                for (int i = 0; i < _items.Count; i++)
                {
                    var item = _items[i];
                    if (GetIsNotable(item, false))
                        count++;
                }
                _items.Clear();
            }
        }
        return count;
    }
    public bool GetIsNotable(TechItem item, bool lastSeenAvailable)
    {
        // In-app purchase items never count, and free items always count. Any other item counts
        // when it can be bought and was not already seen as available.
        TechItem.LevelData levelData = item.GetLevelData();
        if (levelData.IAP.IsValid)
            return false;
        if (levelData.Cost.IsFree)
            return true;
        return Game.CanPurchase(item) && !lastSeenAvailable;
    }
    public virtual void Purchase(UITechItem item)
    {
        Technology.Purchase(item.Item, item);
    }
    public void Input_CheckCode(string value)
    {
        // The field is cleared only when the code is recognised.
        if (CheckCodeField(value, CodeField.transform))
        {
            CodeField.text = string.Empty;
        }
    }
    public static bool CheckCodeField(string value, Transform source = null)
    {
        Game game = Game.Instance;
        // Upper-casing makes code matching case-insensitive. Codes outside the fixed cases are
        // looked up as cheats, where a prestige reward is refused before any prestige has been
        // earned, and UseCheatCode then decides between delivering the income and reporting the
        // code as already used.
        value = value.ToUpperInvariant();
        bool unknownCode = false;
        switch (value)
        {
            case "DVLMD":
                Scene.Instance.Settings.SetDeveloperMode(true);
                break;
            case "CHAID":
                Game.Instance.ShowMessage("Device Id", Persistence.ChannelId);
                break;
            case "ADTEST":
                AdvertManager.ToggleTestMode();
                game.ShowMessage("AdTest", "Test mode set to " + AdvertManager.GetTestMode());
                break;
            default:
                TechnologyGame.CheatItem[] cheats = TechnologyGame.Cheats;
                int index = TechnologyGame.GetCheatIndex(value);
                if (index >= 0)
                {
                    ResourceSet income = cheats[index].Income;
                    if (income.ResourceId == Currency.Prestige && game.Stats.PrestigeCount <= 0)
                    {
                        game.ShowMessage("CODE INACTIVE", "You need to unlock the tavern before using this code.");
                    }
                    else if (game.Technology.UseCheatCode(index))
                    {
                        game.Deliver(new Game.ResourceDelivery(income, 0.5f, 0.3f).MakeAnimated(1, -1).SetSource(source));
                        game.ShowMessage("CODE REDEEMED", "You got " + income + "!");
                    }
                    else
                    {
                        game.ShowMessage("CODE EXPIRED", "This code has already been used!");
                    }
                }
                else
                {
                    // An unknown code sets unknownCode, which flips to a false return; every known
                    // code returns true, even one that was rejected.
                    unknownCode = true;
                }
                break;
        }
        return !unknownCode;
    }
}
