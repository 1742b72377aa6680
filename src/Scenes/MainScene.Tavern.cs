using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tavern page (UITavern under UIGame): resources, reviews, bribe, and the build, upgrades and
/// shield prestige tabs with the bar items and the tier list.
/// </summary>
public static partial class MainScene
{
    static void BuildTavern()
    {
        var page = SceneKit.Stretch("UITavern", UIGame.transform);
        page.gameObject.SetActive(false);
        var t = TavernUI = page.gameObject.AddComponent<UITavern>();

        var bribe = TavButton("BTN_Bribe", page, 300, -700, "Bribe {BribeGems}", t, "BeginBribe");
        t.BTN_Bribe = bribe;
        t.IMG_BribeCost = D.I("IMG_BribeCost", bribe, -100, 0, 60);
        t.DynamicText = Set(
            D.T("TXT_Scraps", page, 880, "{R0} scraps"), D.T("TXT_Gems", page, 800, "{R1} gems"),
            D.T("TXT_Souls", page, 720, "{R2} souls, {R2IMin}/min"), D.T("TXT_Review", page, 600, "{Review}"),
            bribe.GetComponentInChildren<Text>(true), D.T("TXT_BribeSouls", bribe, 80, "+{BribeSouls} souls"));
        t.BTN_Close = D.B("BTN_Close", page, -300, -850, "Earth", t, "NavigateToEarth");

        // The tabs: closed at first (no entry page), opened by their buttons.
        var tabs = SceneKit.Stretch("Tabs", page).gameObject.AddComponent<GUITabManager>();
        tabs.Siblings = new GUIManager[0];
        tabs.ComponentEnable = new GUITabManager.ComponentEnableData[0];

        t.TAB_Build = Tab<UITab>("TAB_Build", tabs, "Build");
        t.TAB_Build.Button = TabButton("BTN_Build", page, -300, t.TAB_Build);
        t.barItems = new UITavernUItem[3];
        string[] bar = { "Bar", "Stool", "Table" };
        for (int i = 0; i < 3; i++)
        {
            t.barItems[i] = Item(bar[i], t.TAB_Build, 400 - 250 * i, bar[i] + (i == 0 ? " {Level}" : " {Level}/{MaxLevel}"));
        }

        t.TAB_Upgrades = Tab<UITab>("TAB_Upgrades", tabs, "Upgrades");
        t.TAB_Upgrades.Button = TabButton("BTN_TavUpgrades", page, 0, t.TAB_Upgrades);
        // The tier list: tiers are copied beside the prefab, their items under each tier after
        // its name.
        var tier = SceneKit.Box("Prefab", SceneKit.Stretch("List", t.TAB_Upgrades.transform), 0, 0, 1000, 600);
        tier.gameObject.SetActive(false);
        t.TierPrefab = tier.gameObject.AddComponent<UITavernUTier>();
        t.TierPrefab.DynamicText = Set(D.T("TXT_Name", tier, 250, "{Name}"));
        t.TierPrefab.ItemPrefab = Item("Prefab", tier, 0, "{Name}: {Description} {Level}/{MaxLevel}");
        t.TierPrefab.ItemPrefab.gameObject.SetActive(false);

        tavernPrestige = t.TAB_Prestige = Tab<UITavPrestige>("TAB_Prestige", tabs, "Prestige");
        t.TAB_Prestige.DynamicText = Set(D.T("TXT_PCount", t.TAB_Prestige, 300, "Prestiges: {PCount}"));

        tabs.Tabs = new UITab[] { t.TAB_Build, t.TAB_Upgrades, t.TAB_Prestige };
    }

    /// <summary>
    /// A closed tab page with its title and close button.
    /// </summary>
    static T Tab<T>(string name, GUITabManager tabs, string title) where T : UITab
    {
        var tab = Page<T>(name, tabs.transform);
        tab.Title = D.T("TXT_Title", tab, 600, title);
        tab.CloseButton = D.B("BTN_Close", tab, 0, -600, "Close", tab, "SendBack");
        return tab;
    }

    static UIButton TabButton(string name, Transform parent, float x, UITab tab)
    {
        return TavButton(name, parent, x, -850, tab.Name, tab, "ToggleSelf");
    }

    /// <summary>
    /// A UIButton (with UITavButton's affordability bounce) calling target.method.
    /// </summary>
    static UIButton TavButton(string name, Transform parent, float x, float y, string caption, Object target, string method)
    {
        var ui = UButton(name, parent, x, y, 280, 110, null, target, method);
        D.T("Text", ui, 0, caption);
        var bounce = ui.gameObject.AddComponent<UITavButton>();
        bounce.PivotActive = 0.4f;
        bounce.PivotInactive = 0.5f;
        bounce.Button = ui;
        return ui;
    }

    /// <summary>
    /// A tavern item row: its texts, cost icon and buy button (BTN_Buy, calling the item's
    /// Purchase).
    /// </summary>
    static UITavernUItem Item(string name, Component parent, float y, string text)
    {
        var rt = SceneKit.Box(name, parent.transform, 0, y, 1000, 200);
        var item = rt.gameObject.AddComponent<UITavernUItem>();
        var buy = TavButton("BTN_Buy", rt, 300, 0, "{Cost}", item, "Purchase");
        item.BuyButton = buy;
        item.IMG_CostIcon = D.I("IMG_CostIcon", buy, -100, 0, 60);
        item.DynamicText = Set(D.T("TXT_Item", rt, 0, text), buy.GetComponentInChildren<Text>(true));
        return item;
    }
}
