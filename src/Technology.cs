/*
 * Computes each node's combined upgrade state in a tree of technology nodes, and keeps the upgrade
 * list in step with how many levels of each item are bought. A node folds its active upgrades over
 * its parent's State, or over Identity at the root, then pushes the recompute down to its
 * children. Purchases, resets and loading turn changes in purchase count into Add and Remove
 * calls, one per level. HoldChanges batches these calls, and Require must have run before Items or
 * State are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Technology : MonoBehaviour
{
    /// <summary>
    /// Number of open HoldChanges scopes; while it is above zero, recomputes are deferred.
    /// </summary>
    private int holds;
    /// <summary>
    /// Set when a recompute was deferred, so the dispose that closes the last hold knows to run it.
    /// </summary>
    private bool dirty;

    public Game Game;
    [HideInInspector]
    public TechItem[] Items;
    public Technology Inherit;
    [SerializeField]
    public Upgrade.StateData State;
    public Upgrade[] DefaultUpgrades;

    private bool ready;
    private List<Technology> children = new List<Technology>();
    /// <summary>
    /// One entry per granted level; duplicates are kept, and each one is applied.
    /// </summary>
    private List<Upgrade> activeUpgrades = new List<Upgrade>();

    private List<UpgradeItem> ugItems = new List<UpgradeItem>();

    /// <summary>
    /// Shared by every instance, so each recompute anywhere gets an UpdateId larger than all
    /// earlier ones.
    /// </summary>
    private static int _transactionId = 0;
    public int UpdateId { get; private set; }

    public void Awake()
    {
        Require();
    }

    public void Require()
    {
        // ready is set before any work because Add below calls Require again. The parent is
        // initialized first, and this node is registered as its child, before the parent's State
        // is copied.
        if (ready)
        {
            return;
        }
        ready = true;

        Items = GetComponentsInChildren<TechItem>();
        Items.CheckDuplicatesChar();

        if (Inherit != null)
        {
            Inherit.children.Add(this);
            Inherit.Require();
            State = Inherit.State;
        }
        else
        {
            State = Upgrade.StateData.Identity;
        }

        // The hold collapses the default Adds into a single recompute.
        using (new HoldChanges(this))
        {
            for (int i = 0; i < DefaultUpgrades.Length; i++)
            {
                Add(DefaultUpgrades[i], true);
            }
        }
    }

    /// <summary>
    /// Only a new purchase runs the upgrade's impulse commands, scaled by multiplier. Loading
    /// passes false, so one-off rewards are not paid twice.
    /// </summary>
    public void Add(Upgrade upgrade, bool isNewPurchase = false, IUpgradeIntercept intercept = null, float multiplier = 1f)
    {
        if (upgrade == null)
        {
            return;
        }
        Require();

        if (isNewPurchase)
        {
            Debug.Log("Activating: " + upgrade + " for the first time!");
            upgrade.Activate(Game, this, multiplier, intercept);
        }

        activeUpgrades.Add(upgrade);
        NotifyUpgradesChanged();
    }

    public void Remove(Upgrade upgrade)
    {
        if (upgrade == null)
        {
            return;
        }
        activeUpgrades.Remove(upgrade);
        NotifyUpgradesChanged();
    }

    /// <summary>
    /// Hands the call up to Inherit when the item is not one of this node's own. Returns true when
    /// a store purchase starts, when in-game cost is consumed for an incomplete item, or when a
    /// payment URL opens.
    /// </summary>
    public bool Purchase(TechItem item, IUpgradeIntercept intercept = null)
    {
        if (Array.IndexOf(Items, item) == -1)
        {
            return Inherit.Purchase(item, intercept);
        }
        // Kept so that a later NotifyPurchased for this item with no intercept reuses this one;
        // the store path below does not notify here.
        _intercept_item = item;
        _intercept_intercept = intercept;

        var data = item.GetLevelData();
        bool bought = false;
        if (data.IAP.IsValid)
        {
            var purchaseManager = Singleton<Scene>.Instance.PurchaseManager;
            purchaseManager.PurchaseProductID(data.IAP.ProductId);
            bought = true;
        }
        else if (!item.IsComplete  && Game.Consume(data.Cost))
        {
            NotifyPurchased(item, intercept);
            bought = true;
        }
        else
        {
            string paymentUrl = global::Game.GetPaymentURL(data.Cost);
            if (paymentUrl != null)
            {
                Application.OpenURL(paymentUrl);
                NotifyPurchased(item, intercept);
                bought = true;
            }
        }

        if (bought)
        {
            string eventName = "purchase";
            var analyticPurchase = new Dictionary<string, object>();
            analyticPurchase.Add("id", item.FileId);
            analyticPurchase.Add("name", item.name);
            analyticPurchase.Add("lvl", item.PurchaseCount);
            global::Game.AnalyticEvent(eventName, analyticPurchase);
        }

        return bought;
    }

    /// <summary>
    /// If the reset drops the count from 3 to 0, the upgrades of levels 0, 1 and 2 are removed,
    /// with one batched recompute.
    /// </summary>
    public void Reset(TechItem item)
    {
        int oldCount = item.PurchaseCount;
        item.ResetPurchaseCount();
        using (new HoldChanges(this))
        {
            NotifyPurchaseCountChanged(item, oldCount, item.PurchaseCount, true);
        }
    }

    private TechItem _intercept_item;
    private IUpgradeIntercept _intercept_intercept;

    /// <summary>
    /// The explicit recompute after the hold covers purchases whose new levels added no upgrade,
    /// since those leave nothing dirty.
    /// </summary>
    public virtual void NotifyPurchased(TechItem item, IUpgradeIntercept intercept = null)
    {
        Require();

        if (_intercept_item == item && intercept == null)
        {
            intercept = _intercept_intercept;
        }

        int oldCount = item.PurchaseCount;
        item.NotifyPurchased();
        using (new HoldChanges(this))
        {
            NotifyPurchaseCountChanged(item, oldCount, item.PurchaseCount, true, intercept);
        }
        NotifyUpgradesChanged();
    }

    /// <summary>
    /// With itemList, items are appended parent-first and null is returned. Otherwise the method
    /// returns this node's own Items array itself, or a new parent-first array, such as [A, B] +
    /// [C] = [A, B, C].
    /// </summary>
    public TechItem[] GetItems(bool includeInherited, List<TechItem> itemList = null)
    {
        if (includeInherited && Inherit != null)
        {
            TechItem[] inherited = Inherit.GetItems(true, itemList);
            if (itemList != null)
            {
                for (int i = 0; i < Items.Length; i++)
                {
                    itemList.Add(Items[i]);
                }
                return (null);
            }
            else
            {
                var all = new TechItem[inherited.Length + Items.Length];
                Array.Copy(inherited, 0, all, 0, inherited.Length);
                Array.Copy(Items, 0, all, inherited.Length, Items.Length);
                return (all);
            }
        }
        else
        {
            if (itemList != null)
            {
                for (int i = 0; i < Items.Length; i++)
                {
                    itemList.Add(Items[i]);
                }
                return (null);
            }
            else
            {
                return Items;
            }
        }
    }

    /// <summary>
    /// Matches on Unity object names, checking this node's own items first; only the last node
    /// searched logs the miss.
    /// </summary>
    public TechItem GetItem(string name, bool includeInherited = false)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            if (Items[i].name == name)
            {
                return Items[i];
            }
        }

        if (includeInherited && Inherit != null)
        {
            return Inherit.GetItem(name, includeInherited);
        }

        Debug.LogError("Failed to find tech " + name);
        return null;
    }

    /// <summary>
    /// Rebuilds State from the parent's State or from Identity, stamps a new UpdateId, then
    /// recurses so that children build on the new value.
    /// </summary>
    [ContextMenu("Update state")]
    protected void NotifyUpgradesChanged()
    {
        if (holds > 0)
        {
            dirty = true;
            return;
        }
        var state = Upgrade.StateData.Identity;
        if (Inherit != null)
        {
            Inherit.Require();
            state = Inherit.State;
        }
        dirty = false;
        state = ApplyUpgrades(activeUpgrades, state);
        State = state;
        UpdateId = ++_transactionId;
        for (int i = 0; i < children.Count; i++)
        {
            children[i].NotifyUpgradesChanged();
        }
    }

    public void MarkUpgradesDirty()
    {
        NotifyUpgradesChanged();
    }

    /// <summary>
    /// Groups upgrades in first-seen order and applies each one as many times as it occurs: [A, B,
    /// A] runs A twice and then B, not in list order.
    /// </summary>
    protected virtual Upgrade.StateData ApplyUpgrades(List<Upgrade> upgrades, Upgrade.StateData state)
    {
        for (int i = 0; i < upgrades.Count; i++)
        {
            var up = upgrades[i];
            int j = 0;
            for (; j < ugItems.Count; j++)
            {
                if (ugItems[j].Upgrade == up)
                {
                    break;
                }
            }
            if (j >= ugItems.Count)
            {
                ugItems.Add(new UpgradeItem {Upgrade = up, Count = 0});
            }
            var item = ugItems[j];
            item.Count++;
            // UpgradeItem is a struct, so the changed copy must be written back.
            ugItems[j] = item;
        }

        for (int i = 0; i < ugItems.Count; i++)
        {
            var item = ugItems[i];
            for (int j = 0; j < item.Count; j++)
            {
                state = item.Upgrade.Apply(state);
            }
        }
        ugItems.Clear();
        return state;
    }

    public bool HasAbility(int abilityId)
    {
        return ((State.AbilityMask & (1 << abilityId)) != 0);
    }

    /// <summary>
    /// Loaded counts are applied without isNewPurchase, so impulses do not run again. The hold
    /// defers the recompute until all items are read.
    /// </summary>
    public static void Serialize(Serializer serializer, Technology tree)
    {
        using (new SerializerDebug(serializer, "Tech" + tree))
        {
            if (tree != null)
            {
                tree.Require();
            }
            using (var so = new SerializerNotable<TechItem>(serializer, tree != null ? tree.Items : null))
            using (new HoldChanges(tree))
            {
                for (int i = 0; i < so.Count; i++)
                {
                    var item = so.Get(i);
                    int oldpcount = item != null ? item.PurchaseCount : 0;
                    TechItem.Serialize(serializer, item);
                    int newpcount = item != null ? item.PurchaseCount : 0;
                    if (tree != null)
                    {
                        tree.NotifyPurchaseCountChanged(item, oldpcount, newpcount);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Going from 2 to 4 adds the upgrades of levels 2 and 3, each scaled by its bonus factor;
    /// going from 4 to 2 removes them.
    /// </summary>
    protected void NotifyPurchaseCountChanged(TechItem item, int oldpcount, int newpcount, bool isNewPurchase = false, IUpgradeIntercept intercept = null)
    {
        // add new generators
        for (int i = oldpcount; i < newpcount; i++)
        {
            var data = item.GetLevelData(i);
            var bonusData = data.Bonus.GetBonusData();
            Add(data.Upgrade, isNewPurchase, intercept, bonusData.Factor);
        }

        // remove the old ones
        for (int i = newpcount; i < oldpcount; i++)
        {
            var data = item.GetLevelData(i);
            Remove(data.Upgrade);
        }
    }

    /// <summary>
    /// Holds nest, and only the dispose that brings the count to zero recomputes, and only when the
    /// node is dirty. force marks the node dirty up front, while holds is already raised, which
    /// guarantees that recompute. A null node does nothing.
    /// </summary>
    public struct HoldChanges : IDisposable
    {
        public readonly Technology Technology;

        public HoldChanges(Technology tech, bool force = false)
        {
            Technology = tech;
            if (Technology != null)
            {
                Technology.holds++;
                if (force)
                {
                    Technology.MarkUpgradesDirty();
                }
            }
        }

        public void Dispose()
        {
            if (Technology != null)
            {
                Technology.holds--;
                if (Technology.holds == 0 && Technology.dirty)
                {
                    Technology.NotifyUpgradesChanged();
                }
            }
        }
    }

    private struct UpgradeItem
    {
        public Upgrade Upgrade;
        public int Count;
    }
}
