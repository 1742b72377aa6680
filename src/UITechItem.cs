/*
 * Drives one tech upgrade row. Each Update reads its TechItem's level, purchase count and time
 * since purchase. It then redraws the charge pips, the purchase swing and flash, the cost, the
 * bonus and the maxed-button state, and pushes the text through DynamicText. Purchase checks
 * Game.CanPurchase and either explains the refusal or hands off to the parent UITTech found in
 * Awake. lastSeenAvailable is set by Initialise, NotifyShown, Purchase and Update, and is passed
 * to TechUI.GetIsNotable for the notification icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UITechItem : MonoBehaviour, IUIItem<UITechItem, TechItem>, IUpgradeIntercept
{
	[Serializable]
	public struct BonusData
	{
		public Transform Container;
	}

	[Serializable]
	public struct ChargesData
	{
		public Image Prefab; // MUST have parent

		public Sprite SPR_ChargeOff;
		public Sprite SPR_ChargeOn;
		public Sprite SPR_ChargeOnAlt;

		[NonSerialized]
		public Image IMG_ChargeSwing;
		[NonSerialized]
		public Image[] ChargeImages;
	}

	[Serializable]
	public struct MaxedData
	{
		public Image IMG_Button;
		[NonSerialized]
		public Sprite
			SPR_NormalBtn;
		public Sprite SPR_MaxedBtn;
		public UIMaxed MaxedPrefab;
		[NonSerialized]
		public UIMaxed instance;
	}

	public UITTech TechUI;
	public DynamicTextSet DynamicText;
	public Image ICO_Icon;
	public UINotificationIcon ICO_Notification;
	public Graphic IMG_Flash;
	public Image IMG_Cost;
	public TMP_Text TXT_Cost;
	public RectTransform[] RT_Available;
	public Color AvailableColor = Color.blue;
	public Color UnavailableColor = Color.red;

	public MaxedData Maxed;
	public ChargesData Charges;
	public BonusData Bonus;

	public TechItem Item;

	/// <summary>
	/// Start time set by Flash; -1 when no flash is pending or running.
	/// </summary>
	[NonSerialized]
	float flashTime = -1;

	[NonSerialized]
	bool lastSeenAvailable;




	public Game Game
	{
		get
		{
			return Scene.Instance.Game;
		}
	}
	TechItem IUIItem<UITechItem, TechItem>.Item
	{
		get
		{
			return Item;
		}
	}

	public void Awake()
	{
		// Replaces any serialized TechUI with the nearest parent UITTech.
		TechUI = this.GetComponentInParent<UITTech>();

		DynamicText.Initialise();

		if (Charges.Prefab != null)
			Charges.Prefab.gameObject.SetActive(false);

		// The serialized AvailableColor is overwritten by the cost text's own colour.
		if (TXT_Cost != null)
			AvailableColor = TXT_Cost.color;

		if (Maxed.IMG_Button != null)
			Maxed.SPR_NormalBtn = Maxed.IMG_Button.sprite;
	}
	public void Initialise(TechItem item)
	{
		Item = item;

		if (this.GetIsAvailable())
		{
			var levelData = Item.GetLevelData();
			// Parsed as IAP || (resource id >= 0 && not free), so free items and those with a
			// negative id leave the flag unchanged.
			var hasCost = levelData.IAP.IsValid ||
				(int)levelData.Cost.ResourceId >= 0 && !levelData.Cost.IsFree;
			if (hasCost)
				lastSeenAvailable = false;
		}
	}

	public void Flash(float delay)
	{
		flashTime = Time.time + delay;
	}

	public void Update()
	{
		if (Item == null)
			return;

		var rect = (RectTransform)transform;
		var flashAlpha = 0f;
		var iconPivot = new Vector2(0.5f, 0.5f);
		var iconScale = Vector3.one;

		var computedLvlAvailable = Item.ComputeAvailableLevels();
		var availableLvl = Item.BaseLevel + Item.PurchaseCount;

		if (Charges.Prefab != null)
		{
			// Pips are capped at 10, and higher levels wrap onto them through the modulo-10
			// indexing below.
			var numCharges = Mathf.Min(Item.BaseLevel + computedLvlAvailable, 10);
			if ((Charges.ChargeImages == null) || (numCharges != Charges.ChargeImages.Length))
			{
				// Existing pips are reused, surplus pips destroyed and missing ones cloned, so a
				// count change keeps the current images.
				var array = new Image[numCharges];
				if (Charges.ChargeImages != null)
				{
					for (var i = 0; i < Mathf.Min(numCharges, Charges.ChargeImages.Length); i++)
						array[i] = Charges.ChargeImages[i];

					for (var i = numCharges; i < Charges.ChargeImages.Length; i++)
						UnityEngine.Object.Destroy(Charges.ChargeImages[i].gameObject);
				}

				Charges.ChargeImages = array;
				for (var i = 0; i < Charges.ChargeImages.Length; i++)
				{
					if (Charges.ChargeImages[i] != null)
						continue;

					Charges.ChargeImages[i] = Charges.Prefab.Instantiate(Charges.Prefab.transform.parent);
				}
			}

			if (Item.TimeSincePurchase < 1.2f)
			{
				// Plays on the single frame where time since purchase crosses 0.7, when the swing
				// lands.
				if (Item.TimeSincePurchase > 0.7f && Item.TimeSincePurchase - Time.deltaTime <= 0.7f)
					Scene.Instance.AudioManager.TechBuy.PlayOrNull();

				// Charge swing
				var t1 = Mathf.InverseLerp(0f, 0.7f, Item.TimeSincePurchase);
				var t2 = Mathf.InverseLerp(0.7f, 1.2f, Item.TimeSincePurchase);
				var refLvl = Mathf.Max(Item.BaseLevel, availableLvl - 1);

				if (Charges.IMG_ChargeSwing == null)
					Charges.IMG_ChargeSwing = Charges.Prefab.Instantiate(transform.GetChild(0));

				var swingImg = Charges.IMG_ChargeSwing;
				var swingTr = Charges.IMG_ChargeSwing.transform;
				swingImg.gameObject.SetActive(true);
				// The sprite alternates every 10 levels: refLvl 12 lands on pip 2 with the Alt
				// sprite.
				swingImg.sprite = (refLvl%20) < 10 ? Charges.SPR_ChargeOn : Charges.SPR_ChargeOnAlt;
				var swingSrc = IMG_Cost.transform.position;
				var swingDst = Charges.ChargeImages[refLvl%10].transform.position;
				// X eases over the whole swing, but Y starts only after 30 percent of it, which
				// arcs the image from the cost icon to the pip.
				swingTr.position = new Vector3(
					Mathf.Lerp(swingSrc.x, swingDst.x, Easing.PowerOut(0f, 1f, 4f, Mathf.InverseLerp(0f, 1f, t1))),
					Mathf.Lerp(swingSrc.y, swingDst.y, Easing.PowerIn(0f, 1f, 4f, Mathf.InverseLerp(0.3f, 1f, t1))),
					swingDst.z);

				// After landing, the swing image grows toward double size and fades out over 0.5
				// seconds.
				swingTr.localScale = Vector3.one * Easing.PowerOut(1f, 2f, 2f, t2);
				swingImg.color = swingImg.color.SetA(1f - t2);


				flashAlpha = Mathf.Max(flashAlpha,
					Mathf.InverseLerp(0f, 0.7f, Item.TimeSincePurchase)
					* Mathf.InverseLerp(1f, 0.7f, Item.TimeSincePurchase)
				);

				// A small wobble that dies out as t2 reaches 1.
				iconPivot.x += 0.005f * Mathf.Sin(t2 * 20) * (t2 - 1f);

				// Until the swing lands, the pips show the pre-purchase level, so the new pip
				// lights on arrival.
				if (t1 < 1f)
					availableLvl = refLvl;
			}
			else if (Charges.IMG_ChargeSwing != null)
				Charges.IMG_ChargeSwing.gameObject.SetActive(false);

			for (var i = 0; i < Charges.ChargeImages.Length; ++i)
			{
				// Example with availableLvl 13 and 10 pips: for pips 0 to 2, (12..10)/10 is 1,
				// odd, so Alt; pips 3 to 9 give 0, so On.
				var pipState = availableLvl <= i ? 0 : ((availableLvl - i - 1) / 10 % 2) + 1;
				Charges.ChargeImages[i].sprite = (pipState == 0) ? Charges.SPR_ChargeOff :
					(pipState == 1) ? Charges.SPR_ChargeOn : Charges.SPR_ChargeOnAlt;
			}

			if (TechUI.PART_Charge != null && availableLvl > 0)
			{
				// True only on the first frame after a purchase, when time since purchase has just
				// turned positive.
				var last = Item.TimeSincePurchase - Time.deltaTime - 0.0001f;
				var curr = Item.TimeSincePurchase;
				if (last <= 0f && curr > 0f)
				{
					var effect = TechUI.PART_Charge;
					effect.transform.position = Charges.ChargeImages[(availableLvl - 1)%10].transform.position;
					effect.Play();
				}
			}
		}
		else
		{
			var t = Item.TimeSincePurchase;
			if (t < 1f)
			{
				flashAlpha = Mathf.Max(flashAlpha,
					Mathf.InverseLerp(0f, 0.2f, t) * Mathf.InverseLerp(0.7f, 0.2f, t));
				// Without pips the icon pulses instead, peaking at 1.2 scale at t=0.2 and settling
				// by 0.7.
				iconScale *= 1f + (0.2f * Mathf.Sin(t * Mathf.PI / 0.2f / 2f) * Mathf.InverseLerp(0.7f, 0.2f, t));
			}
		}

		// Also complete once purchases reach computedLvlAvailable, provided at least one level was
		// bought.
		var complete = Item.IsComplete || (Item.PurchaseCount >= computedLvlAvailable && Item.PurchaseCount > 0);

		var levelData = Item.GetLevelData(Item.PurchaseCount + (complete ? -1 : 0));		// display results of future level if not.
		// Cleared after the level data is chosen, so these items show their last level but never
		// the MAX state.
		if (Item.HideWhenMaxed)
			complete = false;

		if (ICO_Icon != null)
		{
			ICO_Icon.sprite = levelData.Icon;
			ICO_Icon.transform.localScale = iconScale;
		}

		// The store price comes first, then the social action words, then Free, then the formatted
		// amount.
		var costStr = levelData.IAP.IsValid ? levelData.IAP.CostStr :
				levelData.Cost.ResourceId == Currency.Facebook ? "Like" :
				levelData.Cost.ResourceId == Currency.Twitter ? "Follow" :
				levelData.Cost.ResourceId == Currency.Review ? "Rate" :
				levelData.Cost.ResourceId == Currency.MoreGames ? "More" :
				levelData.Cost.IsFree ? "Free" :
				UIGame.StringifyValue(levelData.Cost.Amount, false);

		var bonusState = levelData.Bonus.GetBonusData();

		DynamicText.SetDynamic("Title", levelData.Name);
		DynamicText.SetDynamic("Description", levelData.Description);
		// A factor of 1.5 shows +50%; exactly 1 shows nothing.
		DynamicText.SetDynamic("BonusFactor", bonusState.Factor == 1f ? string.Empty : ("+" + (int)((bonusState.Factor * 100f) - 100f) + "%"));
		DynamicText.SetDynamic("BonusTimeRem", (bonusState.HoursLeft < 0) ? "-" : bonusState.HoursLeft.ToString());

		if (Bonus.Container != null)
			Bonus.Container.gameObject.SetActive(bonusState.IsActive);

		if (levelData.Upgrade != null)
		{
			var emptyState = Upgrade.StateData.Identity;
			// Applying the owned levels to the identity state gives the baseline for the meta's
			// current and next values.
			var startState = Item.Apply(emptyState, availableLvl);
			var meta = levelData.Upgrade.GetMeta(startState);
			DynamicText.SetDynamic("current", FormatField(meta.Field, meta.CurrentValue));
			DynamicText.SetDynamic("next", FormatField(meta.Field, meta.NewValue));
		}

		if (IMG_Flash != null)
		{
			var flashTimeElapsed = Time.time - flashTime;
			if (flashTime >= 0f && flashTimeElapsed > 1f)
				flashTime = -1;
			if (flashTime >= 0f)
				flashAlpha = Mathf.Max(flashAlpha, flashTimeElapsed > 0 ? 1f - Mathf.InverseLerp(0f, 1f, flashTimeElapsed) : (-flashTimeElapsed >= 1f ? 0f : (0.2f + (-flashTimeElapsed % 0.5f)) / 0.7f));
		}

		var buttonShown = complete && Maxed.IMG_Button != null;
		if (Maxed.IMG_Button != null)
		{
			var targetSpr = buttonShown ? Maxed.SPR_MaxedBtn : Maxed.SPR_NormalBtn;
			if (Maxed.IMG_Button.sprite != targetSpr)
			{
				// The transition runs only once the tab has been active for over 0.1 seconds; on
				// opening, the sprite swaps instantly.
				if (buttonShown && TechUI.TimeSinceActivation > 0.1f && Maxed.instance == null)
				{
					Maxed.instance = Maxed.MaxedPrefab.Instantiate(Maxed.IMG_Button.transform);
					Maxed.instance.Activate();
				}

				// instance not used, simply swap over if not doing the transition
				if ((Maxed.instance == null) || Maxed.instance.IsComplete)
				{
					if (Maxed.instance != null)
					{
						// Destroying the finished instance lets a later change start a fresh
						// transition.
						UnityEngine.Object.Destroy(Maxed.instance.gameObject);
						Maxed.instance = null;
					}

					Maxed.IMG_Button.sprite = targetSpr;
				}
			}
			if (Maxed.instance != null)
				iconPivot += Maxed.instance.GetParentPivotOffset();

		}

		// While a maxed transition plays, the cost text and icon keep their previous values.
		if (Maxed.instance == null)
		{
			DynamicText.SetDynamic("Cost", complete ? string.Empty : costStr);
			DynamicText.SetDynamic("CostOrMAX", complete ? "MAX" : costStr);


			if (IMG_Cost != null)
			{
				// A null sprite marks a complete or free item, and the icon's visibility follows
				// it.
				IMG_Cost.sprite = complete || levelData.Cost.IsFree ? null : Game.GetResourceIcon(levelData.Cost);
				IMG_Cost.gameObject.SetActive(IMG_Cost.sprite != null);
			}

			if (TXT_Cost != null)
			{
				TXT_Cost.color = Game.GetResourceColour(levelData.Cost, Game.CanPurchase(levelData) ? AvailableColor : UnavailableColor);
				TXT_Cost.gameObject.SetActive(!buttonShown);
			}
		}

		for (int i = 0; i < RT_Available.Length; ++i)
			RT_Available[i].gameObject.SetActive(!buttonShown);

		bool isUpgradeAvailable = TechUI.IsUpgradeAvailable(Item);

		if (!isUpgradeAvailable)
			lastSeenAvailable = true; // only when it BECOMES available, should the notification appear.
		if (ICO_Notification != null)
			ICO_Notification.gameObject.SetActive(GetIsNotable());

		if (Item.IsComplete && Item.HideWhenMaxed)
		{
			var t = Item.TimeSincePurchase;

			var scaleT = Easing.PowerIn(1f, 0f, 3f, Mathf.InverseLerp(0.5f, 1f, t));
			// Height collapses 0.5 to 1 second after the last purchase; the slide progress comes
			// from Easing.StatefulPowerInOut on t - 1, and the row is deactivated when it reaches
			// 1.
			var slideT = Easing.StatefulPowerInOut(t - 1f, Time.deltaTime, 0.5f, 3f);

			var offsetMin = rect.offsetMin;
			var offsetMax = rect.offsetMax;
			offsetMin.y = Mathf.Lerp(offsetMin.y, 0f, slideT);
			offsetMax.y = Mathf.Lerp(offsetMax.y, -10f, slideT);
			rect.offsetMin = offsetMin;
			rect.offsetMax = offsetMax;
			this.transform.localScale = new Vector3(1f, scaleT, 1f);
			if (slideT >= 1f)
				gameObject.SetActive(false);
		}

		if (IMG_Flash != null)
		{
			IMG_Flash.gameObject.SetActive(flashAlpha > 0);
			if (flashAlpha > 0)
				IMG_Flash.color = IMG_Flash.color.SetA(flashAlpha);
		}
		// Set on the item's own rect, so the wobble and maxed offset shift the whole row.
		rect.pivot = iconPivot;

		DynamicText.Push();
	}

	/// <summary>
	/// Formats by field name: a factor of 1.25 gives +25%, IdleCollectDuration 90 gives 1.5 hours
	/// and 45 gives 45 mins, and PremiumCostFactor 0.8 gives 20% off; unknown fields give -.
	/// </summary>
	public static string FormatField(string field, float value)
	{
		switch (field)
		{
			case "StandardIncomeFactor":
			case "PremiumIncomeFactor":
			case "IdleCollectFactor":
			case "DailyBonusModifier":
				return ("+" + (value * 100f - 100f).ToString("0") + "%");
			case "BoxInterval":
				return (value.ToString("0.#") + "s");
			case "BoxTowerLevel":
				return ("Level " + value);
			case "IdleCollectDuration":
				return (value < 60f) ? (value.ToString("0.#") + " mins") : ((value / 60f).ToString("0.#") + " hours");
			case "PremiumPerDay":
				return (value.ToString("0") + " gems");
			case "AutoMergeCount":
				return (value.ToString("0") + " merge");
			case "CrateOpenDragCount":
				return (value == 0f) ? "off" : "on";
			case "PremiumCostFactor":
				return (value == 1f) ? "-" : ((1f - value) * 100f).ToString("0") + "% off";
		}
		return "-";
	}

	public void Select()
	{
		TechUI.Select(this);
	}



	public void Purchase()
	{
		// Unmet requirements and a None cost fail silently; IAP items report the store state, and
		// unaffordable costs open the insufficient-cost dialog.
		if (!Game.CanPurchase(Item))
		{
			var levelData = Item.GetLevelData();
			if (!Game.RequirementsMet(levelData.Requirements))
				return;

			if (levelData.IAP.IsValid)
				Game.ShowMessage("Unavailable", PurchaseManager.IsPurchasingInitialised() ? "This item could not be loaded. Try restarting the game." : "Please wait for store data to load");
			else if (levelData.Cost.IsNone)
				return;
			else if (!Game.CanAfford(levelData.Cost))
				Game.ShowMessage_InsufficientCost(levelData.Cost, "You need more " + levelData.Cost.ResourceName + "!\nGet some now?");
			return;
		}

		// enact purchase, have resources fly out from game button.
		TechUI.Purchase(this);

		Scene.Instance.AudioManager.PurchaseItem.PlayOrNull();
		lastSeenAvailable = true;

	}

	public void ShowHelp()
	{
		Game.DialogBoxes.DLG_TechItem.InitialiseAndShow(Item);
	}

	public void NotifyShown()
	{
		// Records availability at the moment the item is shown; Update sets it true whenever no
		// upgrade is available.
		lastSeenAvailable = GetIsAvailable();
	}
	public bool GetIsNotable()
	{
		return TechUI.GetIsNotable(Item, lastSeenAvailable);
	}
	public bool GetIsAvailable()
	{
		return (Game.CanPurchase(Item));
	}

	public UITechItem Create()
	{
		// Clones this item under the same parent.
		return this.Instantiate(transform.parent);
	}

	public void Intercept(ResourceSet set)
	{
		// Upgrade deliveries fly from this item's icon after a 0.2 second zoom delay.
		var delivery = new Game.ResourceDelivery(set, -1f);
		delivery.ZoomDelay = 0.2f;
		Game.Deliver(delivery.MakeAnimated(1f).SetSource(ICO_Icon.transform).SetSourceRadius(0.5f), true);
	}
}
