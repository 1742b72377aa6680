/*
 * Drives one shop card for a TowerType. Each LateUpdate reads costs, availability and unlock state
 * from Game, pushes them into the dynamic text and derives the flash, lock, button and scale-in
 * animations from elapsed times. unlockTime holds the unlock state: -1 while locked, Time.time for
 * a fresh unlock, and -100 for a tower already unlocked, which makes every animation read as
 * finished. Taps go through Unlock or the purchase methods, which validate via Game, may ask for
 * confirmation and end in ShopUI.Purchase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIShopItem : MonoBehaviour, IUIItem<UIShopItem, TowerType>
{
    /// <summary>
    /// Unlock timeline: the lock shakes until 0.4 s, then grows and fades while the buy buttons pop
    /// in until 0.7 s, after which the advert button may appear.
    /// </summary>
    private const float UL_Pulse = 0.4f;

    private const float UL_End = 0.7f;

    public UITShop ShopUI;
    
    public DynamicTextSet DynamicText;

    public Image ICO_Icon;

    public UINotificationIcon ICO_Notification;

    public UIButton BTN_BuyStandard;

    public UIButton BTN_BuyPremium;

    public GameObject BTN_BuyAdvert;

    public Graphic IMG_Flash;
    
    public TMP_Text TXT_Cost;

    public TMP_Text TXT_CostP;

    public Color AvailableColor = Color.blue;

    public Color AvailableColorP = Color.blue;

    public Color UnavailableColor = Color.red;

    public Image IMG_Locked;

    public Sprite SPR_Locked;

    public Sprite SPR_Unlocked;

    public Image IMG_Background;

    public Sprite SPR_BGGray;

    public Sprite SPR_BGColor;

    public ColorItems[] StateItems;

    public TowerType Item;

    [NonSerialized]
    private bool lastSeenAvailable = false;

    /// <summary>
    /// -1 when idle; otherwise the time the main fade-out starts, which Flash may set in the
    /// future.
    /// </summary>
    [NonSerialized]
    private float flashTime = -1f;

    /// <summary>
    /// Remembers the cost of the last successful purchase so only the button in that currency plays
    /// the buy bounce.
    /// </summary>
    private ResourceSet lastPurchase;

    private float unlockTime = -1f;

    private float purchaseTime = -1f;

    private float initTime = -1f;

    public Game Game
    {
        get { return Singleton<Scene>.Instance.Game; }
    }

    TowerType IUIItem<UIShopItem, TowerType>.Item
    {
        get { return Item; }
    }
    
    public float TimeSinceUnlock
    {
        get { return unlockTime == -1 ? -1f : Time.time - unlockTime; }
    }

    public float TimeSincePurchase
    {
        get { return purchaseTime == -1 ? -1f : Time.time - purchaseTime; }
    }

    public float TimeSinceInit
    {
        get { return Time.time - initTime; }
    }

    public void Awake()
    {
        ShopUI = GetComponentInParent<UITShop>();
        
        DynamicText.Initialise();

        if (TXT_Cost != null) { AvailableColor = TXT_Cost.color; }

        if (TXT_CostP != null) { AvailableColorP = TXT_CostP.color; }
    }

    public void Initialise(TowerType item)
    {
        Item = item;

        if (GetIsAvailable())
        {
            lastSeenAvailable = false;
        }

        initTime = Time.time;
    }

    /// <summary>
    /// A positive delay adds a pulsing pre-flash before the main fade.
    /// </summary>
    public void Flash(float delay)
    {
        flashTime = Time.time + delay;
    }
    
    private ResourceSet GetStandardCost()
    {
        // The price comes from this tower's purchase count for that currency, looked up by tower
        // id in Game.Stats.
        GameStats.TowerData data = Game.Stats.Towers[Game.GetTowerId(Item)];

        return Item.GetStandardCost(data.BuyCount_Standard);
    }

    private ResourceSet GetPremiumCost()
    {
        GameStats.TowerData data = Game.Stats.Towers[Game.GetTowerId(Item)];

        return Item.GetPremiumCost(data.BuyCount_Premium);
    }

    public void LateUpdate()
    {
        if (Item == null) { return; }

        TowerType.DisplayData display = Item.Display;

        ResourceSet cost = GetStandardCost();

        ResourceSet costPremium = GetPremiumCost();

        bool isAvailable = Game.IsAvailable(Item);

        bool canAfford = Game.CanAfford(cost);

        bool canAffordPremium = Game.CanAfford(costPremium);

        bool unlocked = Game.Stats.GetTowerUnlocked(Item);

        // An already unlocked tower gets -100 rather than Time.time, so it shows the finished
        // state without replaying the animation; losing either condition returns it to -1.
        if (unlocked && isAvailable)
        {
            if (unlockTime == -1f)
            {
                unlockTime = -100f;
            }
        }
        else
        {
            unlockTime = -1f;
        }

        float timeSinceUnlock = TimeSinceUnlock;

        string costString = isAvailable ? UIGame.StringifyValue(cost.Amount, false) : "???";
        string costStringPremium = isAvailable ? UIGame.StringifyValue(costPremium.Amount, false) : "???";

        if (ICO_Icon != null)
        {
            ICO_Icon.sprite = display.Icon;
        }

        DynamicText.SetDynamic("Name", Item.name);
        DynamicText.SetDynamic("Title", display.Name);
        DynamicText.SetDynamic("Description", display.Description);
        
        DynamicText.SetDynamic("CostS", costString);
        DynamicText.SetDynamic("CostP", costStringPremium);
        
        DynamicText.SetDynamic("DPS", UIGame.StringifyValue(Item.DPS, false));
        
        DynamicText.SetDynamic("IncomePerSecond", UIGame.StringifyValue(Game.EstimateIncomePerSecond(Item), true));
        
        // Empty once unlocking has started; before that it reads Unlocked when the tower is
        // available and Locked otherwise.
        DynamicText.SetDynamic("UnlockLevel", timeSinceUnlock >= 0 ? string.Empty : (isAvailable ? "Unlocked" : "Locked"));

        DynamicText.Push();

        if (IMG_Flash != null)
        {
            float dt = Time.time - flashTime;

            // One second after flashTime the flash is cleared, which also hides its object below.
            if (flashTime >= 0f && dt > 1)
            {
                flashTime = -1f;
            }

            IMG_Flash.gameObject.SetActive(flashTime >= 0f);
            
            if (flashTime >= 0f)
            {
                // Past flashTime, alpha falls from 1 to 0 over a second. In the second before, it
                // pulses: dt -0.3 gives (0.2 + 0.3) / 0.7 ≈ 0.71. Earlier than that it stays 0.
                float ratio = dt > 0f ? (1f - Mathf.InverseLerp(0f, 1f, dt)) : dt > -1f ? (0.2f + (-dt % 0.5f)) / UL_End : 0f;

                IMG_Flash.color = IMG_Flash.color.SetA(ratio);
            }
        }
        
        // Checking activeSelf means that once the lock hides after UL_End, this method never
        // animates or shows it again.
        if (IMG_Locked != null && IMG_Locked.gameObject.activeSelf)
        {
            IMG_Locked.gameObject.SetActive(timeSinceUnlock < UL_End);

            IMG_Locked.sprite = isAvailable ? SPR_Unlocked : SPR_Locked;

            RectTransform lockTransform = IMG_Locked.rectTransform;

            // The divisor eases from 1 to 0.5 between UL_Pulse and UL_End, so the lock grows to
            // twice its size while fading.
            lockTransform.localScale = Vector3.one / Easing.PowerOut(1f, 0.5f, 2f, Mathf.InverseLerp(UL_Pulse, UL_End, timeSinceUnlock));

            float delta = Mathf.InverseLerp(0f, UL_Pulse, timeSinceUnlock);

            float intensity = delta * delta;

            lockTransform.localRotation = Quaternion.AngleAxis(10f * Mathf.Sin(delta * 13f + Mathf.Sin(delta * 13f * 3f) / 3f) * intensity, Vector3.forward);
            
            lockTransform.pivot = new Vector2(0.5f + intensity * 0.04f * Mathf.Sin(delta * 30f), 0.5f + intensity * 0.02f * Mathf.Sin(delta * 40f));

            // Alpha is 1 until UL_Pulse and reaches 0 at UL_End; while locked the time is -1, so
            // the lock stays fully opaque.
            IMG_Locked.color = IMG_Locked.color.SetA(Mathf.InverseLerp(UL_End, UL_Pulse, timeSinceUnlock));
        }

        if (IMG_Background != null)
        {
            IMG_Background.sprite = isAvailable ? SPR_BGColor : SPR_BGGray;
        }

        // Each listed graphic takes its entry's Color when the tower is available and Gray
        // otherwise.
        for (int i = 0; i < StateItems.Length; i++)
        {
            ColorItems item = StateItems[i];

            Graphic[] colored = item.Graphic;

            for (int j = 0; j < colored.Length; j++)
            {
                colored[j].color = isAvailable ? item.Color : item.Gray;
            }
        }

        UpdateBuyButton(BTN_BuyStandard, TXT_Cost, cost);

        UpdateBuyButton(BTN_BuyPremium, TXT_CostP, costPremium);

        if (BTN_BuyAdvert != null)
        {
            AdvertManager ad = Singleton<Scene>.Instance.AdvertManager;

            // The advert option appears only after the unlock animation has finished and an ad is
            // ready.
            BTN_BuyAdvert.SetActive(timeSinceUnlock > UL_End && Game.IsAdvertAvailable(Item) && ad.RewardReady);

            // Its scale bubbles from 0 to 1 over the second after UL_End.
            BTN_BuyAdvert.transform.localScale = Vector3.one * Easing.BubbleEase2(0f, 1f, 0.03f, 5f, Mathf.InverseLerp(0f, 1f, timeSinceUnlock - UL_End));
        }

        if (!isAvailable)
        {
            lastSeenAvailable = true;
        }

        if (ICO_Notification != null)
        {
            ICO_Notification.gameObject.SetActive(GetIsNotable());
        }

        // Cards grow from half to full size in the first 0.1 s after Initialise.
        transform.localScale = Vector3.one * (TimeSinceInit > 0.1f ? 1f : Easing.PowerOut(0.5f, 1f, 5f, Mathf.InverseLerp(0f, 0.1f, TimeSinceInit)));
    }

    /// <summary>
    /// Buttons stay hidden until UL_Pulse into the unlock, and so also while locked, when the time
    /// is -1. They then scale from 0 to 1 by UL_End, and the last purchase's currency adds
    /// ShopUI.BuyScale over time since that purchase.
    /// </summary>
    private void UpdateBuyButton(UIButton btn, TMP_Text txt, ResourceSet cost)
    {
        bool affordable = Game.CanAfford(cost);

        float timeSinceUnlock = TimeSinceUnlock;

        if (btn != null)
        {
            btn.gameObject.SetActive(timeSinceUnlock > UL_Pulse);

            btn.SetState(timeSinceUnlock >= 0f, affordable);

            float scale = 1f;

            if (timeSinceUnlock < UL_End)
            {
                scale *= Easing.PowerOut(0f, 1f, 2f, Mathf.InverseLerp(UL_Pulse, UL_End, timeSinceUnlock));
            }

            if (cost.ResourceId == lastPurchase.ResourceId)
            {
                scale *= ShopUI.BuyScale.Evaluate(TimeSincePurchase);
            }

            btn.transform.localScale = Vector3.one * scale;
        }

        if (txt != null)
        {
            txt.color = Game.GetResourceColour(cost, Color.white);
        }
    }

    public void Purchase()
    {
        BeginPurchase(GetStandardCost());
    }

    public void PurchasePremium()
    {
        BeginPurchase(GetPremiumCost());
    }

    /// <summary>
    /// The press is reported to the coordinator before any check, so rejected taps are reported
    /// too. Availability, affordability and, for premium costs the shop flags, a confirmation
    /// dialog then gate the purchase.
    /// </summary>
    private void BeginPurchase(ResourceSet cost)
    {
        if (cost.IsNone) { return; }

        Game.Coordinator.NotifyButtonPressed(this);

        if (!Game.IsAvailable(Item))
        {
            Game.ShowMessage("Invalid", "This tower is not unlocked yet!", null, null, "OK");

            return;
        }

        if (!Game.CanAfford(cost))
        {
            Game.ShowMessage_InsufficientCost(cost, "Workers gotta get paid.");
            return;
        }

        if (cost.ResourceId == Currency.Premium && ShopUI.ShouldShowPremiumWarning(Item))
        {
            Game.ShowConfirm("Premium purchase", "Are you sure you want to buy this tower with " + cost.ToString() + "?", (bool result) => {
                if (!result)
                {
                    return;
                }

                ShopUI.MarkPremiumPurchased(Item);
                
                PerformPurchase(cost);
            }, Game.GetResourceIcon(cost.ResourceId), null);

            return;
        }

        PerformPurchase(cost);
    }

    /// <summary>
    /// Purchase state is recorded only when ShopUI returns a tower, and that state drives the buy
    /// bounce in UpdateBuyButton.
    /// </summary>
    private ETower PerformPurchase(ResourceSet cost)
    {
        ETower instance = ShopUI.Purchase(this, cost);

        if (instance != null)
        {
            lastSeenAvailable = true;

            lastPurchase = cost;

            purchaseTime = Time.time;
        }

        return instance;
    }

    public void PurchaseWithAd()
    {
        Singleton<Game>.Instance.ShowConfirm("Watch an ad", "Get this tower for free by watching an advert", (bool result) =>
        {
            if(!result) { return; }

            DateTime startTime = DateTime.Now;

            Singleton<Scene>.Instance.AdvertManager.ShowRewardedAd((bool result2) =>
            {
                // An ad that fails within 10 s grants nothing; a success, or a failure after 10 s,
                // grants the tower for free.
                if (!result2 && DateTime.Now - startTime < TimeSpan.FromSeconds(10))
                {
                    return;
                }

                ETower tower = PerformPurchase(new ResourceSet(Currency.Free, 0f));

                ShopUI.SendBack();

                Game.Action.Sequence_TowerSpawn.InitialiseAndShow(tower);
            });
        }, Game.Action.IMG_Ads, null);
    }

    public void ShowHelp()
    {
        DLG_TowerHold dlg = Game.DialogBoxes.DLG_TowerDetails;

        dlg.InitialiseAndShow(Item, null);
    }
    
    private string StringifyCount(ushort count)
    {
        return count == ushort.MaxValue ? "Lots!" : count.ToString("0");
    }

    /// <summary>
    /// A tap acts by unlock state. The first tap unlocks an available tower and starts the
    /// animation. A tap during the first UL_Pulse skips the shake. Any later tap, including in the
    /// -100 state, buys at standard cost.
    /// </summary>
    public void Unlock()
    {
        if (unlockTime == -1f)
        {
            if (!Game.IsAvailable(Item))
            {
                Game.ShowMessage("Locked", "Fuse more towers to unlock this towers construction.", null, null, "OK");
                
                return;
            }

            Singleton<Scene>.Instance.TimeQuality.Require(1f, 0f);

            unlockTime = Time.time;

            Game.Stats.NotifyTowerUnlocked(Item);

            ShopUI.Sound_TowerUnlock.PlayOrNull();
        }
        else if (unlockTime > Time.time - UL_Pulse)
        {
            // Moving unlockTime back makes TimeSinceUnlock equal UL_Pulse, so the buttons start
            // appearing at once.
            unlockTime = Time.time - UL_Pulse;
        }
        else
        {
            Purchase();
        }
    }

    public void NotifyShown()
    {
        lastSeenAvailable = GetIsAvailable();
    }

    /// <summary>
    /// No notification once unlocking has begun or the tower was already unlocked; otherwise ShopUI
    /// decides.
    /// </summary>
    public bool GetIsNotable()
    {
        if (unlockTime != -1f) { return false; }
        return ShopUI.GetIsNotable(Item);
    }

    /// <summary>
    /// Needs the tower to be available and its standard cost affordable; the premium cost is not
    /// considered.
    /// </summary>
    public bool GetIsAvailable()
    {
        return Game.IsAvailable(Item) && Game.CanAfford(GetStandardCost());
    }
    
    public UIShopItem Create()
    {
        return UnityExt.Instantiate(this, transform.parent, true, true);
    }

    /// <summary>
    /// Pairs a list of graphics with their available and unavailable tints.
    /// </summary>
    [Serializable]
    public struct ColorItems
    {
        public Graphic[] Graphic;

        public Color Gray;

        public Color Color;
    }

}
