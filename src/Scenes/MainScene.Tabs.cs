/*
 * Builds the world page's tab UI entirely in code and hands each built piece to the components
 * that drive it. BuildTabs makes two tab managers that point at each other, fills the first with
 * six pages and the second with the rank page, and pairs each page of the first with the entry of
 * tabButtons at the same index. Every page starts from Tab<T>, then adds its own widgets, wires
 * clicks to method names through persistent listeners, and registers placeholder texts through
 * Set. List pages build one hidden row as ItemPrefab. The statics techTab and offersTab carry the
 * built tabs to BuildWheel and WireTabs, so both must run after the tabs are built.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The world page's tab managers and their tabs: shop, upgrades, offers (with the wheel), alchemy,
/// quest, achievements, and the rank tab in its own manager.
/// </summary>
public static partial class MainScene
{
    /// <summary>
    /// Both fields are null until BuildTabs assigns them. BuildWheel reads offersTab while
    /// BuildTabs is still running, and WireTabs reads it afterwards.
    /// </summary>
    static UITTech techTab, offersTab;

    /// <summary>
    /// The same dim stack goes to both managers. tabButtons must hold at least six entries, one per
    /// page of the first manager, or the indexing loop throws.
    /// </summary>
    static void BuildTabs(Transform world, ColourStack dim)
    {
        var tabs = TabManager("Tabs", world, dim);
        var ranks = TabManager("RankTabs", world, dim);
        // The link is symmetric: each manager lists exactly the other one as its sibling.
        tabs.Siblings = new GUIManager[] { ranks };
        ranks.Siblings = new GUIManager[] { tabs };
        WorldUI.SubManagers = new GUITabManager[] { tabs, ranks };

        WorldUI.TAB_Shop = BuildShop(tabs.transform);
        // Upgrades and market use one builder. Mask 1 gives a plain tech list, and mask 2 adds the
        // market extras. The chained assignment stores each tab both on WorldUI and in a static
        // field.
        WorldUI.TAB_Upgrades = techTab = BuildTech("TAB_Upgrades", tabs.transform, "Upgrades", 1);
        WorldUI.TAB_Offers = offersTab = BuildTech("TAB_Offers", tabs.transform, "Market", 2);
        WorldUI.TAB_Stats = BuildAlchemy(tabs.transform);
        var quest = BuildQuest(tabs.transform);
        var achievements = BuildAchievements(tabs.transform);
        // This order must match tabButtons: index 0 is paired with the shop, 1 with upgrades, 2
        // with the market, and so on up to 5 for achievements. The wheel built below is not in
        // this array, even though it sits under the same manager.
        tabs.Tabs = new UITab[] { WorldUI.TAB_Shop, techTab, offersTab, WorldUI.TAB_Stats, quest, achievements };
        for (int i = 0; i < tabs.Tabs.Length; i++)
        {
            var tab = tabs.Tabs[i];
            tab.Button = tabButtons[i];
            // Each tab button needs a child named ICO_Notification. Otherwise Find returns null,
            // and reading gameObject throws.
            tab.ICO_Notification = tabButtons[i].transform.Find("ICO_Notification").gameObject;
            // The click reaches the tab's ToggleSelf by method name, so renaming that method
            // breaks the wiring silently.
            tabButtons[i].Button.onClick.AddPersistentListener(tab, "ToggleSelf");
        }
        // This call must follow BuildTech for the market, because BuildWheel looks up the market's
        // BTN_Wheel through offersTab.
        offersTab.RouletteUI = BuildWheel(tabs.transform);

        WorldUI.TAB_Rank = BuildRank(ranks.transform);
        ranks.Tabs = new UITab[] { WorldUI.TAB_Rank };
    }

    static void WireTabs()
    {
        // Only the market page gets a UIOffer, added when BuildTech is called with mask 2. This
        // call therefore relies on offersTab being the market tab built by BuildTabs.
        offersTab.GetComponent<UIOffer>().Rewards = OfferRewards;
    }

    /// <summary>
    /// A tab manager over the area between the HUD's top and bottom bars.
    /// </summary>
    static GUITabManager TabManager(string name, Transform parent, ColourStack dim)
    {
        // The rect is stretched over the parent, then its edges are pulled in. offsetMin.y of 200
        // raises the bottom edge, and offsetMax.y of -300 lowers the top edge. For example, a
        // parent 1920 high leaves a page area 1420 high.
        var rt = SceneKit.Stretch(name, parent);
        rt.offsetMin = new Vector2(0, 200);
        rt.offsetMax = new Vector2(0, -300);
        var manager = rt.gameObject.AddComponent<GUITabManager>();
        manager.DimStack = dim;
        // The field is set to an empty array so that it is never null.
        manager.ComponentEnable = new GUITabManager.ComponentEnableData[0];
        return manager;
    }

    /// <summary>
    /// A tab page "TAB_name" filling its manager, with its title and close button.
    /// </summary>
    static T Tab<T>(string name, Transform manager, string title) where T : UITab
    {
        var bg = SceneKit.Picture(name, manager);
        // Dark blue-grey at 95% opacity, so whatever lies behind the page shows through faintly.
        bg.color = new Color(0.15f, 0.15f, 0.2f, 0.95f);
        var rt = bg.rectTransform;
        var tab = rt.gameObject.AddComponent<T>();
        tab.Title = SceneKit.Text("TXT_Title", rt, 0, 640, 600, 80, title);
        // The close button sits at the right end of the title row and calls SendBack on the tab
        // itself. BuildWheel repeats these coordinates for its own close button.
        tab.CloseButton = SceneKit.Button("BTN_Close", rt, 450, 640, 120, 100, "X", tab, "SendBack");
        return tab;
    }

    static UITShop BuildShop(Transform manager)
    {
        var tab = Tab<UITShop>("TAB_Shop", manager, "Shop");
        // Set with no arguments gives the shop page an empty text set. The placeholder texts live
        // on the item prefab instead.
        tab.DynamicText = Set();
        tab.BuyScale = Curve(0, 1, 0.1f, 1.2f, 0.3f, 1);
        tab.Sound_TowerUnlock = SceneKit.Sound("Sound_TowerUnlock", tab.transform);

        // The card prefab: tapping the card unlocks it (then buys); its buttons buy or help.
        var card = SceneKit.Image("ShopItem", SceneKit.Box("List", tab.transform, 0, 0, 1000, 1200), 0, 400, 960, 240, true);
        // The template is deactivated, so the original card inside the List box never shows.
        card.gameObject.SetActive(false);
        var cardT = card.transform;
        var item = card.gameObject.AddComponent<UIShopItem>();
        card.gameObject.AddComponent<Button>().onClick.AddPersistentListener(item, "Unlock");
        item.IMG_Background = card;
        // Both background states share one blank sprite, so they look the same until other sprites
        // are assigned. The lock sprites below share it the same way.
        item.SPR_BGColor = item.SPR_BGGray = SceneKit.Blank;
        item.ICO_Icon = SceneKit.Image("ICO_Icon", cardT, -390, 0, 160, 160);
        item.ICO_Notification = SceneKit.Image("ICO_Notification", cardT, -450, 90, 40, 40).gameObject.AddComponent<UINotificationIcon>();
        item.IMG_Flash = SceneKit.Image("IMG_Flash", cardT, 0, 0, 960, 240);
        item.IMG_Locked = SceneKit.Image("IMG_Locked", cardT, -390, 0, 100, 100);
        item.SPR_Locked = item.SPR_Unlocked = SceneKit.Blank;
        item.StateItems = new UIShopItem.ColorItems[0];
        // The button gets no label of its own. Its cost text is parented to it so the two move
        // together.
        item.BTN_BuyStandard = UButton("BTN_Buy", cardT, 330, 50, 240, 90, null, item, "Purchase");
        item.TXT_Cost = SceneKit.Tmp("TXT_Cost", item.BTN_BuyStandard.transform, 0, 0, 220, 80, "{CostS}");
        item.BTN_BuyPremium = UButton("BTN_BuyGems", cardT, 330, -55, 240, 90, null, item, "PurchasePremium");
        item.TXT_CostP = SceneKit.Tmp("TXT_CostP", item.BTN_BuyPremium.transform, 0, 0, 220, 80, "{CostP} gems");
        // Only the ad button's GameObject is stored, not its Button component.
        item.BTN_BuyAdvert = SceneKit.Button("BTN_BuyAd", cardT, 130, -55, 140, 90, "Free", item, "PurchaseWithAd").gameObject;
        // The help button is not stored; only its click wiring to ShowHelp matters.
        SceneKit.Button("BTN_Help", cardT, -450, -90, 60, 60, "?", item, "ShowHelp");
        // The two cost texts created above are added here as well, so their placeholders are
        // filled together with the other card texts.
        item.DynamicText = Set(
            SceneKit.Text("TXT_Title", cardT, -80, 70, 400, 60, "{Title}"),
            SceneKit.Text("TXT_Description", cardT, -80, 15, 400, 50, "{Description}"),
            SceneKit.Text("TXT_Income", cardT, -80, -40, 400, 50, "{IncomePerSecond}/s, DPS {DPS}"),
            SceneKit.Text("TXT_Unlock", cardT, -80, -90, 400, 40, "{UnlockLevel}"),
            item.TXT_Cost, item.TXT_CostP);
        tab.ItemPrefab = item;
        return tab;
    }

    /// <summary>
    /// mask has two jobs. It becomes AutoRefreshListMask, and the value 2 alone switches on the
    /// market extras. Any other value, such as 1 for upgrades, gives the plain tech page.
    /// </summary>
    static UITTech BuildTech(string name, Transform manager, string title, int mask)
    {
        var tab = Tab<UITTech>(name, manager, title);
        tab.AutoRefreshListMask = mask;
        // A list is used because the market branch appends two more texts before the list becomes
        // an array for DynamicText.
        var texts = new System.Collections.Generic.List<MaskableGraphic>
        {
            SceneKit.Text("TXT_Selected", tab.transform, 0, -560, 900, 80, "{ItemName} {ItemDescription} {ItemCost}"),
        };
        if (mask == 2)
        {
            // The market: restore, the code field, the wheel button and the offer data.
            SceneKit.Button("BTN_Restore", tab.transform, -300, -660, 300, 90, "Restore", tab, "RestorePurchases");
            var input = SceneKit.Image("INPUT_Code", tab.transform, 150, -660, 400, 90, true).gameObject.AddComponent<InputField>();
            // An InputField shows typed text only through its textComponent, so this child text is
            // required. onEndEdit then passes the finished entry to Input_CheckCode.
            input.textComponent = SceneKit.Text("Text", input.transform, 0, 0, 380, 80, "");
            input.onEndEdit.AddPersistentListener(tab, "Input_CheckCode");
            tab.CodeField = input;
            // BuildWheel later finds this button by the name "BTN_Wheel". Renaming it makes that
            // lookup return null and throw. Its label is the TXT_Spinner text added next.
            var wheel = SceneKit.Button("BTN_Wheel", tab.transform, -300, 640, 300, 100, null, tab, "ShowRoulette");
            texts.Add(SceneKit.Text("TXT_Spinner", wheel.transform, 0, 0, 280, 90, "{SpinnerTxt}"));
            texts.Add(SceneKit.Text("TXT_Roulette", tab.transform, 0, 540, 900, 60, "{RResult}"));
            var offer = tab.gameObject.AddComponent<UIOffer>();
            // Six costs, each one unit of a different currency.
            offer.Costs = new ResourceSet[]
            {
                new ResourceSet(Currency.Facebook, 1), new ResourceSet(Currency.Twitter, 1), new ResourceSet(Currency.Review, 1),
                new ResourceSet(Currency.MoreGames, 1), new ResourceSet(Currency.AlveLin, 1), new ResourceSet(Currency.SharkJump, 1),
            };
        }
        // The upgrades page ends up with one text; the market page ends up with three.
        tab.DynamicText = Set(texts.ToArray());

        // The item prefab; the list names each copy after its tech item ("Tech_CrateDrop(Clone)").
        var row = SceneKit.Image("Tech_Prefab", SceneKit.Box("List", tab.transform, 0, 0, 1000, 1000), 0, 350, 960, 220, true);
        row.gameObject.SetActive(false);
        var rowT = row.transform;
        var item = row.gameObject.AddComponent<UITechItem>();
        item.TechUI = tab; // serialized as in a prefab: rows listed while the tab is closed sleep until it opens
        row.gameObject.AddComponent<Button>().onClick.AddPersistentListener(item, "Select");
        item.ICO_Icon = SceneKit.Image("ICO_Icon", rowT, -390, 0, 150, 150);
        item.ICO_Notification = SceneKit.Image("ICO_Notification", rowT, -450, 80, 40, 40).gameObject.AddComponent<UINotificationIcon>();
        item.IMG_Flash = SceneKit.Image("IMG_Flash", rowT, 0, 0, 960, 220);
        item.RT_Available = new RectTransform[0];
        var buy = SceneKit.Button("BTN_Buy", rowT, 340, 0, 240, 120, null, item, "Purchase");
        // The buy button's own background image is handed to Maxed, so that image can take the
        // "Maxed" sprite created next.
        item.Maxed.IMG_Button = (Image)buy.targetGraphic;
        item.Maxed.SPR_MaxedBtn = SceneKit.NewSprite("Maxed");
        // The overlay covers the buy button exactly. Its two 120-wide doors are centred at -60 and
        // +60, which together span the full 240 width. The overlay is inactive in the prefab.
        var maxed = SceneKit.Box("Maxed", buy.transform, 0, 0, 240, 120).gameObject.AddComponent<UIMaxed>();
        maxed.Doors = new RectTransform[] { SceneKit.Image("DoorL", maxed.transform, -60, 0, 120, 120).rectTransform, SceneKit.Image("DoorR", maxed.transform, 60, 0, 120, 120).rectTransform };
        maxed.Dim = SceneKit.Image("Dim", maxed.transform, 0, 0, 240, 120);
        maxed.gameObject.SetActive(false);
        item.Maxed.MaxedPrefab = maxed;
        item.IMG_Cost = SceneKit.Image("IMG_Cost", buy.transform, -80, 0, 50, 50);
        item.TXT_Cost = SceneKit.Tmp("TXT_Cost", buy.transform, 30, 0, 160, 100, "{CostOrMAX}");
        SceneKit.Button("BTN_Help", rowT, -450, -80, 60, 60, "?", item, "ShowHelp");
        // The bonus box is kept on item.Bonus and holds only TXT_Bonus.
        item.Bonus.Container = SceneKit.Box("Bonus", rowT, 120, 70, 200, 50);
        item.DynamicText = Set(
            SceneKit.Text("TXT_Title", rowT, -70, 60, 400, 60, "{Title}"),
            SceneKit.Text("TXT_Description", rowT, -70, 5, 400, 50, "{Description}"),
            SceneKit.Text("TXT_Values", rowT, -70, -55, 400, 50, "{current} > {next}"),
            SceneKit.Text("TXT_Bonus", item.Bonus.Container, 0, 0, 200, 50, "{BonusFactor} {BonusTimeRem}h"),
            item.TXT_Cost);
        tab.ItemPrefab = item;
        return tab;
    }

    static UITAlchemy BuildAlchemy(Transform manager)
    {
        // Laboratory arrays use index 0 to 2 for the Small, Medium and Large modes. IMG_Chances
        // has only two slots, filled for i equal to 0 and 1.
        var tab = Tab<UITAlchemy>("TAB_Stats", manager, "Laboratory");
        var t = tab.transform;
        tab.GameUI = WorldUI;
        // The melt button has no label of its own; its text is the {MeltCue} placeholder added
        // below. A click calls BeginLevel.
        var melt = SceneKit.Button("BTN_Melt", t, 0, -300, 400, 120, null, tab, "BeginLevel");
        // DynamicText must exist before the loop, because each pass appends its reward text to it.
        // That brings the set from three texts to six.
        tab.DynamicText = Set(
            SceneKit.Text("TXT_Bonus", t, 0, 540, 900, 60, "{Bon0}% / {Bon1}% / {Bon2}%"),
            SceneKit.Text("TXT_Research", t, 0, 470, 900, 60, "Research: {Rwd}"),
            SceneKit.Text("TXT_Melt", melt.transform, 0, 0, 380, 100, "{MeltCue}"));

        string[] modes = { "Small", "Medium", "Large" };
        tab.ModeButtons = new UICModeBtn[3];
        tab.Rewards = new UICReward[3];
        tab.Stats = new UICStat[3];
        tab.TXT_Chances = new Text[3];
        tab.IMG_Chances = new Image[2];
        var chances = SceneKit.Box("Chances", t, 0, -120, 900, 60);
        // If Technology is null, every stat title falls back to "Bonus i". If the lab lists fewer
        // than three items, only the missing indexes fall back; with two items, the third stat
        // reads "Bonus 2".
        var labItems = Technology != null ? Technology.Laboratory.Items : null;
        for (int i = 0; i < 3; i++)
        {
            // The columns are at x = -300 + i * 300, which gives -300, 0 and 300. The mode, reward
            // and stat widgets for one index share a column.
            var mode = SceneKit.Button("BTN_Mode" + i, t, -300 + i * 300, 300, 260, 120, modes[i]);
            var modeBtn = mode.gameObject.AddComponent<UICModeBtn>();
            // A mode click goes to the button's own Select. Stat clicks instead call the tab's
            // ShowStatDescription with their index.
            mode.onClick.AddPersistentListener(modeBtn, "Select");
            modeBtn.Transform = (RectTransform)mode.transform;
            modeBtn.IMG_Background = (Image)mode.targetGraphic;
            modeBtn.IMG_CostIcon = SceneKit.Image("IMG_CostIcon", mode.transform, -80, -35, 40, 40);
            modeBtn.Text = SceneKit.Tmp("TXT_Cost", mode.transform, 20, -35, 160, 40, "");
            modeBtn.SPR_BGDisabled = modeBtn.SPR_BGEnabled = modeBtn.SPR_BGSelected = SceneKit.Blank;
            tab.ModeButtons[i] = modeBtn;

            var reward = SceneKit.Box("Reward" + i, t, -300 + i * 300, 150, 280, 100).gameObject.AddComponent<UICReward>();
            // Reward i uses the placeholder {Boni}, the same one the page's TXT_Bonus line shows
            // for that mode.
            reward.Text = SceneKit.Tmp("Text", reward.transform, 0, 15, 260, 50, "{Bon" + i + "}%");
            reward.TXT_Tag = SceneKit.Tmp("TXT_Tag", reward.transform, 0, -30, 260, 40, modes[i]);
            tab.DynamicText.Texts = Append(tab.DynamicText.Texts, reward.Text);
            tab.Rewards[i] = reward;

            // The trailing i is passed to ShowStatDescription, so each stat button reports its own
            // index.
            var statBtn = SceneKit.Button("BTN_Stat" + i, t, -300 + i * 300, 0, 260, 100, null, tab, "ShowStatDescription", i);
            var stat = statBtn.gameObject.AddComponent<UICStat>();
            string labName = labItems != null && i < labItems.Length ? labItems[i].Name : "Bonus " + i;
            stat.TXT_Title = SceneKit.Text("TXT_Title", statBtn.transform, 0, 25, 250, 40, labName);
            stat.Text = SceneKit.Tmp("Text", statBtn.transform, 0, -25, 250, 40, "");
            stat.IMG_Background = (Image)statBtn.targetGraphic;
            stat.SPR_BGNormal = stat.SPR_BGSelected = SceneKit.Blank;
            tab.Stats[i] = stat;

            // All three chance texts start at the centre of the Chances box.
            tab.TXT_Chances[i] = SceneKit.Text("TXT_Chance" + i, chances, 0, 0, 100, 50, "");
            if (i < 2)
            {
                tab.IMG_Chances[i] = SceneKit.Image("IMG_Chance" + i, chances, 0, 0, 8, 60);
            }
        }
        tab.SLD_Progress = Slider("SLD_Progress", t, 0, -200, 900, 40);
        // These arrays are created with null entries, two tick slots and three result slots.
        // FillCurves is left empty.
        tab.TickSounds = new AudioSourceRandomizer[2];
        tab.ResultSounds = new AudioSourceRandomizer[3];
        tab.FillCurves = new AnimationCurve[0];

        // The older chance panel: three paid research buttons and the lab bonus.
        var chanceT = SceneKit.Box("Chance", t, 0, -480, 900, 200);
        var chance = chanceT.gameObject.AddComponent<UIChance>();
        chance.GameUI = WorldUI;
        chance.DynamicText = Set();
        chance.UpgradeButtons = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            // The buttons sit at x -330, -110 and 110, and the lab bonus button takes 330. The
            // labels count from 1, but Upgrade receives the index 0, 1 or 2.
            chance.UpgradeButtons[i] = SceneKit.Button("BTN_Chance" + i, chanceT, -330 + i * 220, 40, 200, 90, "Research " + (i + 1), chance, "Upgrade", i);
        }
        SceneKit.Button("BTN_LabBonus", chanceT, 330, 40, 200, 90, "Lab Bonus", chance, "LevelUp");
        chance.SLD_Progress = Slider("SLD_Chance", chanceT, 0, -60, 800, 30);
        return tab;
    }

    static MaskableGraphic[] Append(MaskableGraphic[] texts, MaskableGraphic text)
    {
        // Each call copies the array into a new one that is one element longer and leaves the
        // input unchanged. A null texts array makes the List constructor throw.
        var list = new System.Collections.Generic.List<MaskableGraphic>(texts);
        list.Add(text);
        return list.ToArray();
    }

    static UITQuest BuildQuest(Transform manager)
    {
        var tab = Tab<UITQuest>("TAB_Quest", manager, "Quest");
        var t = tab.transform;
        tab.BTN_BeginQuest = SceneKit.Button("BTN_BeginQuest", t, 0, -400, 400, 120, "Begin Quest", tab, "BeginQuest");
        tab.Pivot = SceneKit.Box("Road", t, 0, 100, 1000, 400);
        // There are six road entities, and the first is None. They are placed at x = -420 + i *
        // 170, which gives -420, -250, -80, 90, 260 and 430.
        var types = new UITQuest.EntityData.EntityTypes[]
        {
            UITQuest.EntityData.EntityTypes.None, UITQuest.EntityData.EntityTypes.Chest, UITQuest.EntityData.EntityTypes.Enemy,
            UITQuest.EntityData.EntityTypes.Chest, UITQuest.EntityData.EntityTypes.Enemy, UITQuest.EntityData.EntityTypes.Chest,
        };
        tab.Entities = new UITQuest.EntityData[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            // Each image is named after its type and index, such as "None0" or "Chest1". All share
            // the same anchor offset and stop time.
            tab.Entities[i] = new UITQuest.EntityData
            {
                Type = types[i],
                Pivot = SceneKit.Image(types[i] + "" + i, tab.Pivot, -420 + i * 170, 0, 80, 80).rectTransform,
                OffsetAnchor = new Vector2(-60, 0),
                StopDuration = 0.5f,
            };
        }
        // The hero starts at x -480, left of the first entity. It sets neither OffsetAnchor nor
        // StopDuration, so both keep their default values.
        tab.Character = new UITQuest.EntityData
        {
            Type = UITQuest.EntityData.EntityTypes.Player,
            Pivot = SceneKit.Image("Hero", tab.Pivot, -480, 0, 80, 100).rectTransform,
        };

        var results = SceneKit.Image("Results", t, 0, 0, 700, 500, true);
        var resultsUI = results.gameObject.AddComponent<UITQuestResult>();
        // The results panel keeps a back-reference to its quest page and starts hidden.
        resultsUI.QuestUI = tab;
        resultsUI.DynamicText = Set(
            SceneKit.Text("TXT_Rounds", results.transform, 0, 120, 600, 80, "Rounds: {Rounds}"),
            SceneKit.Text("TXT_Gems", results.transform, 0, 20, 600, 80, "Gems: {Gems}"),
            SceneKit.Text("TXT_Scraps", results.transform, 0, -80, 600, 80, "Scraps: {Scraps}"));
        results.gameObject.SetActive(false);
        tab.ResultsUI = resultsUI;
        return tab;
    }

    static UIAchievements BuildAchievements(Transform manager)
    {
        var tab = Tab<UIAchievements>("TAB_Achievements", manager, "Achievements");
        // This button is not stored; its click opens the achievements through OpenAchievements.
        SceneKit.Button("BTN_PlayAchievements", tab.transform, -300, 640, 300, 100, "Play Games", tab, "OpenAchievements");

        // The item prefab; the list names each copy after its achievement ("Ach_Merges(Clone)").
        var row = SceneKit.Image("Ach_Prefab", SceneKit.Box("List", tab.transform, 0, 0, 1000, 1000), 0, 350, 960, 200, true);
        row.gameObject.SetActive(false);
        var rowT = row.transform;
        var item = row.gameObject.AddComponent<UIAchievementItem>();
        item.DynamicText = Set(
            SceneKit.Text("TXT_Name", rowT, -100, 55, 600, 60, "{Name}"),
            SceneKit.Text("TXT_Description", rowT, -100, 0, 600, 50, "{Description}"),
            SceneKit.Text("TXT_Percent", rowT, 380, 55, 160, 50, "{Percent}"));
        // The star and diamond templates sit inside their own boxes. The star is kept as an Image,
        // while the diamond is kept as a RectTransform.
        item.StarPrefab = SceneKit.Image("Star", SceneKit.Box("Stars", rowT, -100, -60, 300, 50), 0, 0, 44, 44);
        item.SLD_StarProg = Slider("SLD_StarProg", rowT, 200, -60, 300, 30);
        item.DiamondPrefab = SceneKit.Image("Diamond", SceneKit.Box("Diamonds", rowT, 380, -10, 120, 60), 0, 0, 50, 50).rectTransform;
        // The claim button is not stored on the item; only its click to Claim is wired.
        SceneKit.Button("BTN_Claim", rowT, 380, -60, 160, 70, "Claim", item, "Claim");
        tab.ItemPrefab = item;
        return tab;
    }

    static UIRank BuildRank(Transform manager)
    {
        var tab = Tab<UIRank>("TAB_Rank", manager, "Rank");
        var t = tab.transform;
        tab.DynamicText = Set(
            SceneKit.Text("TXT_Rank", t, 0, 540, 900, 70, "{Rank}, level {Level}"),
            SceneKit.Text("TXT_Unspent", t, 0, 470, 900, 60, "Bonus points: {Unspent}"));
        tab.ReadyItems = new Graphic[] { SceneKit.Text("TXT_Ready", t, 0, -250, 900, 60, "Choose a bonus card") };
        tab.NextRankItems = new Graphic[] { SceneKit.Text("TXT_Next", t, 0, -320, 900, 60, "More bonuses at the next level") };
        // The level label colours come from a gradient running from yellow to black.
        tab.LevelLabelColors = Grad(Color.yellow, Color.black);
        tab.IMG_RankGlow = SceneKit.Image("IMG_RankGlow", t, 0, 0, 300, 380);

        // The length of Rank.Characters sets both the number of stat boxes and the number of bonus
        // cards per line, so the two stay in step. With three characters, stats sit at -300, 0 and
        // 300, and cards at -310, 0 and 310.
        var characters = Rank.Characters.Length;
        tab.Statistics = new UIRankStat[characters];
        for (int i = 0; i < characters; i++)
        {
            var stat = SceneKit.Box("Stat" + i, t, -300 + i * 300, -500, 280, 140).gameObject.AddComponent<UIRankStat>();
            stat.DynamicText = Set(
                SceneKit.Text("TXT_Name", stat.transform, 0, 35, 260, 50, "{Name}: {Bonus}"),
                SceneKit.Text("TXT_Value", stat.transform, 0, -30, 260, 50, "+{ValuePerc}% ({ValueC})"));
            tab.Statistics[i] = stat;
        }

        // The line prefab: one level's bonus cards.
        var line = SceneKit.Box("RankLine", SceneKit.Box("Lines", t, 0, 100, 1000, 600), 0, 100, 960, 400).gameObject.AddComponent<UIRankLine>();
        // The line is a template: it starts inactive and is stored as RankLinePrefab.
        line.gameObject.SetActive(false);
        line.DynamicText = Set(SceneKit.Text("TXT_Level", line.transform, 0, 170, 400, 50, "Level {Level}"));
        line.Selection = SceneKit.Image("Selection", line.transform, 0, 0, 300, 340);
        line.Bonuses = new UIRankBonus[characters];
        for (int i = 0; i < characters; i++)
        {
            var card = SceneKit.Image("Bonus" + i, line.transform, -310 + i * 310, -20, 280, 320, true);
            var bonus = card.gameObject.AddComponent<UIRankBonus>();
            // Tapping a card calls Select on that card's own UIRankBonus.
            card.gameObject.AddComponent<Button>().onClick.AddPersistentListener(bonus, "Select");
            bonus.IMG_Sprite = SceneKit.Image("IMG_Sprite", card.transform, 0, 60, 160, 160);
            bonus.TXT_Name = SceneKit.Text("TXT_Name", card.transform, 0, -60, 260, 50, "");
            bonus.TXT_Details = SceneKit.Text("TXT_Details", card.transform, 0, -120, 260, 50, "");
            line.Bonuses[i] = bonus;
        }
        tab.RankLinePrefab = line;
        return tab;
    }

    /// <summary>
    /// The bonus wheel: a page of the tabs' manager, opened from the market tab.
    /// </summary>
    static UIRouletteWheel BuildWheel(Transform manager)
    {
        // The wheel is a child of the same manager as the tabs but is not in its Tabs array. It
        // has no Tab<T> title, so the title text is built separately below.
        var bg = SceneKit.Picture("Wheel", manager);
        var rt = bg.rectTransform;
        bg.color = new Color(0.1f, 0.1f, 0.15f, 0.95f);
        var wheel = rt.gameObject.AddComponent<UIRouletteWheel>();
        SceneKit.Button("BTN_Close", rt, 450, 640, 120, 100, "X", wheel, "SendBack");
        var spin = SceneKit.Button("BTN_Spin", rt, -200, -500, 300, 120, "Spin", wheel, "BeginSpin");
        var keep = SceneKit.Button("BTN_Keep", rt, 200, -500, 300, 120, "Keep", wheel, "Keep");
        wheel.BTN_Spin = spin;
        // The result text is both filled from {DResult} and listed among the result graphics.
        var result = SceneKit.Text("TXT_Result", rt, 0, -380, 900, 70, "{DResult}");
        var title = SceneKit.Text("TXT_Title", rt, 0, 640, 600, 80, "Bonus Wheel");
        wheel.DynamicText = Set(result,
            SceneKit.Text("TXT_Current", rt, 0, 560, 900, 60, "{RResult}"),
            SceneKit.Text("TXT_Spinner", spin.transform, 0, -40, 280, 40, "{SpinnerTxt}"));
        // The graphics fall into three groups: the title on its own, the spin button's image while
        // waiting, and the keep button's image plus the result text for the result.
        wheel.Graphics = new Graphic[] { title };
        wheel.WaitingGraphics = new Graphic[] { spin.targetGraphic };
        wheel.ResultGraphics = new Graphic[] { keep.targetGraphic, result };
        // This lookup needs offersTab to be set, BTN_Wheel to be a direct child, and the button's
        // target graphic to be an Image. Otherwise Find returns null or the cast throws.
        wheel.Source = (Image)offersTab.transform.Find("BTN_Wheel").GetComponent<Button>().targetGraphic;

        // WheelReady and WheelContainer cover the same 800 square; WheelHold is smaller and sits
        // 100 higher.
        wheel.WheelReady = SceneKit.Box("WheelReady", rt, 0, 60, 800, 800);
        wheel.WheelHold = SceneKit.Box("WheelHold", rt, 0, 160, 600, 600);
        wheel.WheelContainer = SceneKit.Box("WheelContainer", rt, 0, 60, 800, 800);
        wheel.WheelSpinner = SceneKit.Image("WheelSpinner", wheel.WheelContainer, 0, 0, 800, 800).rectTransform;
        // The spinner is 800 across, so its radius is 400. The ticker is centred at y 420 and 60
        // tall, so it spans 390 to 450 and overlaps the rim.
        wheel.IMG_Ticker = SceneKit.Image("IMG_Ticker", wheel.WheelContainer, 0, 420, 40, 60);
        wheel.Items = new UIRouletteItem[8];
        for (int i = 0; i < 8; i++)
        {
            // Segment i covers the wheel angles i*45..(i+1)*45 measured from the top.
            var seg = SceneKit.Box("Prize" + i, wheel.WheelSpinner, 0, 0, 200, 360);
            // With the pivot at bottom centre, each segment rotates about the wheel centre. At 360
            // tall it stays inside the 400 radius.
            seg.pivot = new Vector2(0.5f, 0);
            // A negative angle about the z axis turns the segment clockwise. Its centre line
            // therefore lands in the middle of its slice: 22.5 degrees for segment 0, and 157.5
            // degrees for i = 3.
            seg.localRotation = Quaternion.AngleAxis(-(i * 45 + 22.5f), Vector3.forward);
            var item = seg.gameObject.AddComponent<UIRouletteItem>();
            item.TXT_Title = SceneKit.Tmp("TXT_Title", seg, 0, 120, 180, 40, "");
            item.TXT_Effect = SceneKit.Tmp("TXT_Effect", seg, 0, 80, 180, 40, "");
            item.TXT_Duration = SceneKit.Tmp("TXT_Duration", seg, 0, 40, 180, 40, "");
            item.IMG_Icon = SceneKit.Image("IMG_Icon", seg, 0, 0, 60, 60);
            wheel.Items[i] = item;
        }
        // All three wheel materials are separate instances built from the Standard shader.
        wheel.Mat_Dim = new Material(Shader.Find("Standard"));
        wheel.Mat_Lit = new Material(Shader.Find("Standard"));
        wheel.Mat_Result = new Material(Shader.Find("Standard"));
        // The dim state uses grey and the result uses yellow.
        wheel.Col_Dim = Color.gray;
        wheel.Col_Result = Color.yellow;
        return wheel;
    }
}
