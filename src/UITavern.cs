/*
 * The tavern page. It switches the scene camera while open and fills its text each frame:
 * resources, income per minute, bribe cost and reward, and a rotating review. It also routes
 * purchases and bribes to the tavern. Bar items are set up in Awake. Tier rows are rebuilt from
 * the tavern's technology tiers on each Activate. UITavernUTier and UITavernUItem reach this page
 * through their parents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UITavern : UIPage
{
	public UITab TAB_Build;
	public UITab TAB_Upgrades;
	public UITavPrestige TAB_Prestige;
	public Button BTN_Close;
	public UIButton BTN_Bribe;
	public Image IMG_BribeCost;

	public DynamicTextSet DynamicText;
	public UITavernUTier TierPrefab;

	public UITavernUItem[] barItems;

	private Camera activeCamera;

	private DT_GameResource dtResources;
	private List<UITavernUTier> tierItems = new List<UITavernUTier>();

	public Game Game { get { return Game.Instance; } }
	public WTavern Tavern { get { return Game.Tavern; } }

	public new void Awake()
	{
		base.Awake();

		DynamicText.Initialise();

		for (int i = 0; i < barItems.Length; i++)
			barItems[i].Initialise((UITavernUItem.BarItems)(i + 1));
	}

	public void RefreshList()
	{
		var game = Game;
		var tavern = game.Tavern;

		if (TierPrefab != null) TierPrefab.gameObject.SetActive(false);

		// Syncs one tier row per technology tier, reusing or creating rows from TierPrefab.
		UIListItems.RefreshList<UITavernUTier, TavernTier>(tierItems, tavern.Technology.Tiers, TierPrefab);
	}

	public override void Activate()
	{
		SetActiveCamera(Tavern.Camera);
		
		this.RefreshList();
		base.Activate();

		Game.Instance.Coordinator.NotifyTavernVisit();
	}

	public override void Deactivate()
	{
		// Resets the build tab to its entry view before the camera is released.
		TAB_Build.Manager.RevertToEntry();
		SetActiveCamera(null);
		base.Deactivate();
	}

	private void SetActiveCamera(Camera camera)
	{
		if (activeCamera == camera)
			return;

		// Replacing one camera with another uses a 0.6 blend on both the pop and the push. Opening
		// from no camera, or closing to none, is instant.
		bool isSwitching = camera != null && activeCamera != null;

		if (activeCamera != null)
			Scene.Instance.CameraManager.PopCamera(activeCamera, isSwitching ? 0.6f : 0f);

		activeCamera = camera;

		if (activeCamera != null)
			Scene.Instance.CameraManager.PushCamera(activeCamera, 0f, isSwitching ? 0.6f : 0f);
	}

	public void Update()
	{
		float estimatedIncome = Tavern.EstimateIncomePerSecond_Souls();
		var game = Game;
		var tavern = game.Tavern;

		if (!dtResources.IsValid)
			dtResources = new DT_GameResource(DynamicText);
		dtResources.SetValues(Game);
		// Income per second × 60 gives the per-minute label.
		DynamicText.SetDynamic("R2IMin", UIGame.StringifyValue(estimatedIncome * 60f, true));

		ResourceSet bribeGemCost = tavern.GetBribeCost();
		// Shows "Free" when the bribe is paid in the Review currency.
		DynamicText.SetDynamic("BribeGems", bribeGemCost.ResourceId == Currency.Review ? "Free" : UIGame.StringifyValue(bribeGemCost.Amount));
		DynamicText.SetDynamic("BribeSouls", UIGame.StringifyValue(tavern.GetBribeIncome().Amount));

		if (IMG_BribeCost != null)
			IMG_BribeCost.sprite = Game.GetResourceIcon(bribeGemCost);

		float activationTime = Time.time - TimeSinceActivation;
		float reviewTime = TimeSinceActivation - 1f;

		int reviewIndex = Mathf.Max(Mathf.FloorToInt(reviewTime / 10f), 0);
		reviewIndex	+= Mathf.FloorToInt(activationTime * 21) * (reviewIndex + 1);
		// The index wraps modulo the number of reviews.
		string review = tavern.Reviews[reviewIndex % tavern.Reviews.Length];

		// The review will slide over the top of a 10 second interval
		float cycleTime = Mathf.Repeat(reviewTime, 10f);
		// Types out 30 characters per second within each 10-second cycle. Example: 2 seconds in,
		// the first 60 characters are shown.
		review	= review.Substring(0, Mathf.FloorToInt(Mathf.Clamp(cycleTime*30f, 0f, review.Length)));

		// Set review visibility
		if (reviewTime < 0f)
			review = string.Empty;

		var dynReview = DynamicText.GetDynamic("Review");
		dynReview.SetValue(review);

		var texts = dynReview.GetTextItems();
		for (int i = 0; i < texts.Count; i++)
			texts[i].color = texts[i].color.SetA(Mathf.InverseLerp(10f, 9f, cycleTime));

		DynamicText.Push();

		// Called every frame, so a change to the tavern's camera is picked up while the page is
		// open.
		SetActiveCamera(Tavern.Camera);

		if (BTN_Bribe != null)
			BTN_Bribe.SetState(true, Game.CanAfford(bribeGemCost));
	}

	// |--------- UI Events -----------|

	public void UpgradeBar() { Tavern.UpgradeBar(); }
	public void BuyStool() { Tavern.BuyStool(); }
	public void BuyTable() { Tavern.BuyTable(); }

	public void BeginBribe()
	{
		ResourceSet bribeCost = Tavern.GetBribeCost();

		if (!Game.CanAfford(bribeCost))
		{
			// Stops before any confirm dialog when the player can't pay.
			Game.ShowMessage_InsufficientCost(
				bribeCost,
				"You need " + UIGame.StringifyValue(bribeCost.Amount) + " gems to bribe!");

			return;
		}

		Action<bool> onConfirm = (bool result) =>
		{
			if (!result)
				return;

			// The first text showing the soul reward is passed to PerformBribe.
			MaskableGraphic uiIncome = DynamicText.GetDynamic("BribeSouls").GetTextItems()[0];

			Tavern.PerformBribe(uiIncome.rectTransform);
		};

		// A bribe paid in the Review currency uses its own dialog box.
		if (bribeCost.ResourceId == Currency.Review)
		{
			Game.ShowConfirm(
				"Bribe?",
				"There's " + Tavern.GetBribeIncome() + " souls in it for ya.",
				onConfirm, null, Game.DialogBoxes.DLG_ReviewBribe);
		}
		else
		{
			Game.ShowConfirm(
				"Bribe?",
				(bribeCost.ResourceId == Currency.Review ? "Review this game" : "Spend " + bribeCost) + " to gain " + Tavern.GetBribeIncome() + "?",
				onConfirm);
		}
	}

	public UITavernUItem GetItem(string name)
	{
		// Searches the tiers in order and returns the first item with that name, or null.
		for (int i = 0; i < tierItems.Count; i++)
		{
			UITavernUItem item = tierItems[i].GetItem(name);
			if (item != null)
				return item;
		}
		return null;
	}

	public void NavigateToEarth()
	{
		// Navigation is ignored while the game's nav lock is set.
		if (Game.IsNavLocked) return;

		Game.GameUI.NavigateToEarth();
		Game.Coordinator.NotifyButtonPressed(BTN_Close);
	}

	public void Purchase(UITavernUItem uiitem)
	{
		var game = Game;
		var tavern = game.Tavern;

		// Items without a TechItem are bar items, dispatched by their enum. None does nothing.
		if (uiitem.Item == null)
		{
			// Dynamic technology
			switch (uiitem.BarItem)
			{
				case UITavernUItem.BarItems.Bar: UpgradeBar(); break;
				case UITavernUItem.BarItems.Stool: BuyStool(); break;
				case UITavernUItem.BarItems.Table: BuyTable(); break;
			}

			return;
		}

		if (!tavern.Technology.Purchase(uiitem.Item))
			game.ShowMessage("Failed", "Failed to buy!", null, null, "OK");
	}
}
