/*
 * Builds and maintains the shop tab's list of tower entries and carries out tower purchases.
 * Entries are created lazily from a TowerTypeIterator over the current earth, and each
 * RefreshList_Item call adds at most one. Update therefore grows the list by one entry per frame,
 * while UpdateList fills it before a lookup. Purchase finds the tower's stage, makes it active,
 * finds room as a slot or stage space, consumes the cost and only then creates the tower.
 * Notification counts and the premium warning are derived from Game.Stats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITShop : UITab
{
    [HideInInspector]
    public UIWorld GameUI;
    public UIShopItem ItemPrefab;
    public DynamicTextSet DynamicText;

    public Game Game { get { return Scene.Instance.Game; } }
    protected List<UIShopItem> items = new List<UIShopItem>();
    public AnimationCurve BuyScale;
    private bool skipPrePurchaseWarning;
    public ParticleSystem PART_Charge;
    public AudioSourceRandomizer Sound_TowerUnlock;
    public Toggle TGL_SpawnCrates;
    private static TowerType[] _items;
    public int AutoRefreshListMask = 0xFF;

    public void Awake()
    {
        // The template object is deactivated before base.Awake, and GameUI falls back to the
        // nearest parent UIWorld when none is assigned in the inspector.
        if (ItemPrefab != null)
            ItemPrefab.gameObject.SetActive(false);
        base.Awake();
        DynamicText.Initialise();
        if (GameUI == null)
            GameUI = GetComponentInParent<UIWorld>();
    }

    public override void Activate()
    {
        base.Activate();
        // The crate toggle shows only when the box interval is strictly between 0 and 3: 2.5 shows
        // it, while 0 or 3 hides it.
        if (TGL_SpawnCrates != null)
            TGL_SpawnCrates.gameObject.SetActive(Game.Technology.State.BoxInterval > 0 && Game.Technology.State.BoxInterval < 3f);
    }
    public override void Deactivate()
    {
        // Closing the tab marks every created entry as shown.
        for (int i = 0; i < items.Count; i++)
            items[i].NotifyShown();
        base.Deactivate();
    }
    void UpdateList()
    {
        // Each RefreshList_Item call adds at most one entry, so looping until it returns false
        // fills the list, and the 100 cap bounds the loop.
        for (int i = 0; i < 100; i++)
        {
            if (!RefreshList_Item())
                break;
        }
    }
    /// <summary>
    /// Walks tower types in iterator order for up to MaxTowerLevel + 1 positions, and the first
    /// position past the existing list gets a new entry and returns true. It returns false when
    /// earth is missing, the iterator runs out, or every position already has an entry. Example:
    /// with MaxTowerLevel 4 and 3 entries, position 3 creates the fourth entry.
    /// </summary>
    bool RefreshList_Item()
    {
        WEarth earth = Game.Earth;
        if (earth == null)
            return false;
        TowerTypeIterator it = new TowerTypeIterator(Game.Earth);
        int length = Game.Stats.MaxTowerLevel + 1;
        for (int i = 0; i < length; i++)
        {
            TowerType type = it.Next();
            if (type == null)
                break;
            if (i >= items.Count)
            {
                UIShopItem newItem = ItemPrefab.Create();
                newItem.Initialise(type);
                items.Add(newItem);

                return true;
            }
        }
        return false;
    }
    public void Update()
    {
        // Adds at most one missing entry per frame.
        RefreshList_Item();
        base.Update();
    }
    public UIShopItem GetItem(int id)
    {
        UpdateList();
        // Ids index the filled list directly, and an out-of-range id logs an error and returns
        // null.
        if (id < items.Count)
            return items[id];
        id -= items.Count;
        Debug.LogError("Failed to find item " + id + " in " + (items.Count));
        return null;
    }
    public UIShopItem GetItem(TowerType item)
    {
        UpdateList();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].Item == item)
                return items[i];
        }
        Debug.LogError("Failed to find item " + item);
        return null;
    }
    /// <summary>
    /// Counts the tower types in range that GetIsNotable accepts; a null type is skipped here
    /// instead of ending the walk.
    /// </summary>
    public override int GetNotificationCount()
    {
        int count = 0;
        TowerTypeIterator it = new TowerTypeIterator(Game.Earth);
        int length = Game.Stats.MaxTowerLevel + 1;
        for (int i = 0; i < length; i++)
        {
            TowerType type = it.Next();
            if (type == null)
                continue;
            if (!GetIsNotable(type))
                continue;
            count++;
        }
        return count;
    }
    /// <summary>
    /// Room is secured before Game.Consume, so a "No slots!" or "No space!" refusal spends nothing,
    /// and every refusal returns null, including a failed Consume.
    /// </summary>
    public ETower Purchase(UIShopItem item, ResourceSet cost)
    {
        Stage stage;
        WEarth earth = this.Game.Earth;
        earth.GetTowerTypeId(item.Item, out stage);
        if (stage == null)
        {
            Debug.LogError("Unable to find stage for T" + item.Item);
            return null;
        }
        earth.SetActiveStage(stage, false);

        bool free = cost.IsFree;
        ESlot slot = null;
        if (stage is SSlotted)
        {
            SSlotted ss = (SSlotted)stage;
            slot = ss.TryGetSlotRandomAvailable();
            // With a free cost and no open slot, the tower in the worthless slot is unbound and
            // destroyed so that its slot can be reused; if there is no such slot, slot stays null
            // and the purchase is refused.
            if (slot == null && free)
            {
                ESlot worthless = ss.GetWorthlessSlot();
                if (worthless != null)
                {
                    Entity tower = worthless.BoundItem;
                    worthless.Bind(null);
                    tower.Destroy();
                }
                slot = worthless;
            }
            if (slot == null)
            {
                Game.ShowMessage("No slots!", "Merge some towers before building this tower");
                return null;
            }
        }
        else
        {
            // A stage without tower space blocks only paid purchases; a free one goes ahead
            // anyway.
            if (!stage.HasTowerSpace())
            {
                if (!free)
                {
                    Game.ShowMessage("No space!", "Merge some vehicles before building this vehicle");
                    return null;
                }
            }
        }
        if (!Game.Consume(cost))
        {
            return null;
        }
        ETower newTower = stage.CreateTower(item.Item, cost.ResourceId);
        // Only slotted stages bind the new tower to a slot.
        if (slot != null)
            slot.Bind(newTower);
        return newTower;
    }

    /// <summary>
    /// Warns only until a premium purchase is recorded, either through MarkPremiumPurchased on this
    /// tab or by any tower's premium buy total being above zero.
    /// </summary>
    public bool ShouldShowPremiumWarning(TowerType tower)
    {
        if (skipPrePurchaseWarning)
            return false;
        for (int i = 0; i < Game.Stats.Towers.Length; i++)
        {
            if (Game.Stats.Towers[i].BuyCount_PremiumTotal > 0)
                return false;
        }
        return true;
    }
    public void MarkPremiumPurchased(TowerType item)
    {
        skipPrePurchaseWarning = true;
    }

    /// <summary>
    /// A type is notable when it is not flagged NotNotable, is not yet unlocked, and Game reports
    /// it available.
    /// </summary>
    public bool GetIsNotable(TowerType item)
    {
        if (item.NotNotable)
            return false;
        if (Game.Stats.GetTowerUnlocked(item))
            return false;
        return Game.IsAvailable(item);
    }
}
