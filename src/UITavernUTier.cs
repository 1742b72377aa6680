/*
 * A tavern tier row: its name label plus one UITavernUItem per technology item in the tier.
 * Initialise syncs the item list from the tier, placing items under this row from sibling index 1.
 * GetItem finds an item by name, and IsAvailable forwards the tier's availability to its items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITavernUTier : MonoBehaviour, IUIItem<UITavernUTier, TavernTier>
{
	[NonSerialized]
	public UITavern TavernUI;

	public DynamicTextSet DynamicText;
	public UITavernUItem ItemPrefab;

	public TavernTier Item { get; private set; }
	public bool IsAvailable { get { return Item.IsAvailable; } }

	private List<UITavernUItem> tavernItems = new List<UITavernUItem>();

	public new void Awake()
	{
		TavernUI = GetComponentInParent<UITavern>();
	}

	public void Initialise(TavernTier item)
	{
		Item = item;
		this.gameObject.SetActive(true);
		
		DynamicText.Initialise();
		DynamicText.SetDynamic("Name", item.TierName);
		DynamicText.Push();

		// The template is kept inactive, so only the clones appear.
		if (ItemPrefab != null) ItemPrefab.gameObject.SetActive(false);
		
		UIListItems.RefreshList<UITavernUItem, TechItem>(
			tavernItems, item.Items,
			new UIListItems.PrefabData<UITavernUItem, TechItem>(ItemPrefab)
			{ ParentOverride = transform, SiblingIndexStart = 1 });
	}

	public UITavernUItem GetItem(string name)
	{
		for (int i = 0; i < tavernItems.Count; i++)
		{
			UITavernUItem item = tavernItems[i];

			// Entries without a TechItem never match.
			if (item.Item != null && item.Item.name == name)
				return item;
		}

		return null;
	}

	public UITavernUTier Create() { return this.Instantiate(transform.parent, false); }
}
