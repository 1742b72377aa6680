/*
 * One purchasable entry in the tavern. It is either a technology item from a tier, or a bar, stool
 * or table upgrade set up directly by the page. Each frame it works out the cost, level and cap,
 * updates its labels and cost icon, and enables the buy button. Purchase hands the entry to
 * UITavern, which performs the buy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITavernUItem : MonoBehaviour, IUIItem<UITavernUItem, TechItem>
{
	public enum BarItems
	{
		None = 0,
		Bar = 1,
		Stool = 2,
		Table = 3
	}

	public UITavern TavernUI;
	public UITavernUTier TierUI;
	[NonSerialized]
	public BarItems BarItem;

	public DynamicTextSet DynamicText;
	public UIButton BuyButton;
	public Image IMG_CostIcon;

	public TechItem Item { get; private set; }
	public Game Game { get { return Game.Instance; } }

	public new void Awake()
	{
		TavernUI = GetComponentInParent<UITavern>();
		TierUI = GetComponentInParent<UITavernUTier>();

		DynamicText.Initialise();

		// An entry with neither a tech item nor a bar item hides itself. Either Initialise shows
		// it again.
		if (this.Item == null && BarItem == BarItems.None)
			this.gameObject.SetActive(false);
	}

	public void Initialise(TechItem item)
	{
		this.Item = item;
		this.gameObject.SetActive(true);
	}

	public void Initialise(BarItems item)
	{
		BarItem = item;
		this.gameObject.SetActive(true);
	}

	public void Update()
	{
		var game		= Game;
		var tavern		= game.Tavern;
		ResourceSet cost		= ResourceSet.Zero;
		// Entries outside a tier are treated as available.
		bool available = TierUI != null ? TierUI.IsAvailable : true;
		int level = 0, max = 0;

		if (Item != null)
		{
			var data = Item.GetLevelData();
			cost = data.Cost;

			DynamicText.SetDynamic("Name", data.Name);
			DynamicText.SetDynamic("Description", data.Description);

			level = Item.PurchaseCount;
			max = Item.MaxLevels;

			available &= game.IsAvailable(Item);
		}
		else
		{
			switch (BarItem)
			{
				case BarItems.Bar:		cost = tavern.GetBarUpCost(); level = tavern.Technology.Bar; break;
				case BarItems.Stool:	cost = tavern.GetStoolCost();		level = tavern.Technology.Stools; max = tavern.GetStoolCapacity(); break;
				case BarItems.Table:	cost = tavern.GetTableCost();		level = tavern.Technology.Tables; max = tavern.GetTableCapacity(); break;
			}

			// A max of 0 means no cap, as for the bar. At the cap the cost is cleared, so the
			// label reads "MAX", the icon hides and the entry is unavailable.
			if (max > 0 && level >= max)
				cost = ResourceSet.Zero;

			available &= !cost.IsNone;
		}

		DynamicText.SetDynamic("Cost", !cost.IsNone ? UIGame.StringifyValue(cost.Amount) : "MAX");
		DynamicText.SetDynamic("Level", level);
		DynamicText.SetDynamic("MaxLevel", max);

		DynamicText.Push();

		if (IMG_CostIcon != null)
		{
			IMG_CostIcon.enabled = !cost.IsNone;
			IMG_CostIcon.sprite = Game.GetResourceIcon(cost);
		}

		if (BuyButton != null)
		{
			BuyButton.interactable = available;
			BuyButton.SetState(available, game.CanAfford(cost));
		}
	}

	public void Purchase()
	{
		// Completed tech items ignore clicks.
		if (Item != null && Item.IsComplete)
			return;

		TavernUI.Purchase(this);
		Game.Instance.Coordinator.NotifyButtonPressed(this);
	}

	public UITavernUItem Create() { return this.Instantiate(transform.parent, false); }
}
