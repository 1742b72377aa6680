/*
 * Builds the main scene's screen-space UI in code and keeps in static fields the pieces that other
 * builders and the game need. BuildUI makes the root canvas and its manager, then UIGame with the
 * world page, whose HUD, dim, tab managers and overlay are added in that sibling order so that
 * later ones draw above earlier ones. It then adds the message icons and the achievement bar, and
 * builds the menu last. Dynamic labels are gathered and handed to their owner through Set. Many
 * buttons name their target method as a string. WireUI runs separately to connect parts that other
 * partial builders create, such as the tavern page and the dialogs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main scene's UI: the root canvas with its manager and menu, UIGame with the world page
/// (the HUD; the tabs are in MainScene.Tabs.cs), messages and the achievement bar.
/// </summary>
public static partial class MainScene
{
    public static Canvas RootCanvas;
    public static GUIManagerCF RootManager;
    public static UIGame UIGame;
    public static UIWorld WorldUI;
    public static UIMenu Menu;
    /// <summary>
    /// HUD resource displays (scraps, gems, souls) that the resource zoomers fly to.
    /// </summary>
    public static Transform[] ResourceTargets;

    // Buttons that open S5's dialogs, wired in WireUI.
    static Button btnSettings, btnStats, btnCodes;
    // The HUD's tab buttons: shop, upgrades, offers, stats, quest, achievements.
    static UIButton[] tabButtons;

    static partial void BuildUI()
    {
        // Every UI object built below hangs from this canvas's transform, directly or through
        // UIGame and the menu.
        RootCanvas = SceneKit.Canvas("UI", null, UICamera, 0);
        var root = RootCanvas.transform;
        // The manager gets the canvas's own scaler. Its scale-dependent lists are empty arrays
        // rather than null, so it has nothing to toggle when scaling applies.
        RootManager = RootCanvas.gameObject.AddComponent<GUIManagerCF>();
        RootManager.Scaler = RootCanvas.GetComponent<CanvasScaler>();
        RootManager.GO_EnableIfScaled = new GameObject[0];
        RootManager.EnableIfScaled = new GUIManagerCF.EnableIfScaledData[0];

        // UIGame holds the world and tavern pages; its own GUIManager switches between them.
        var gameT = SceneKit.Stretch("UIGame", root);
        UIGame = gameT.gameObject.AddComponent<UIGame>();
        gameT.gameObject.AddComponent<GUIManager>();
        // UIGame is the page the root manager shows first.
        RootManager.EntryPage = UIGame;

        var worldT = SceneKit.Stretch("UIWorld", gameT);
        WorldUI = worldT.gameObject.AddComponent<UIWorld>();
        UIGame.WorldUI = WorldUI;
        // The HUD is the first child of UIWorld, so the dim, the tab managers and the overlay
        // added after it all draw above it.
        BuildHud(SceneKit.Stretch("HUD", worldT));

        // The dim under the open tab manager, the managers, then the game overlay.
        var dim = SceneKit.Picture("Dim", worldT);
        // Neither the dim nor the overlay takes raycasts, so taps pass through them to whatever
        // lies below. The dim's ColourStack is handed to BuildTabs.
        dim.raycastTarget = false;
        var dimStack = dim.gameObject.AddComponent<ColourStack>();
        BuildTabs(worldT, dimStack);
        var overlay = SceneKit.Picture("Overlay", worldT);
        overlay.raycastTarget = false;
        // The overlay is added after BuildTabs, which makes it UIWorld's last child, drawn over
        // the open tabs as well.
        WorldUI.Overlay_Game = overlay.gameObject.AddComponent<ColourStack>();

        // A half-black strip 1080 wide and 120 tall, centred 900 up, which starts inactive.
        UIGame.AdDim = SceneKit.Image("AdDim", gameT, 0, 900, 1080, 120);
        UIGame.AdDim.color = new Color(0, 0, 0, 0.5f);
        UIGame.AdDim.gameObject.SetActive(false);
        // The search includes inactive children but only finds what already exists under WorldUI,
        // so this line must stay after BuildHud and BuildTabs.
        UIGame.AchievementsUI = WorldUI.GetComponentInChildren<UIAchievements>(true);

        // Message icons down the right edge.
        var messagesT = SceneKit.Box("Messages", gameT, 460, 560, 140, 140);
        var messages = messagesT.gameObject.AddComponent<UIMessages>();
        // The message icon is a hidden prefab that UIMessages gets as ItemPrefab. The 140 glow is
        // wider than both the 120 icon and the 100 inner image, so it shows as a rim around them.
        var message = SceneKit.Image("Message", messagesT, 0, 0, 120, 120, true);
        message.gameObject.SetActive(false);
        var messageItem = message.gameObject.AddComponent<UIMessageItem>();
        messageItem.IMG_Glow = SceneKit.Image("IMG_Glow", message.transform, 0, 0, 140, 140);
        messageItem.IMG_Icon = SceneKit.Image("IMG_Icon", message.transform, 0, 0, 100, 100);
        // The same pale yellow goes from 0.8 to full alpha. Grad copies each colour's alpha into
        // its alpha keys.
        messageItem.GlowGradient = Grad(new Color(1, 1, 0.6f, 0.8f), new Color(1, 1, 0.6f, 1f));
        // A tap calls Open on this icon's own item. Unity remaps references inside a copied
        // prefab, so each copy opens itself.
        message.gameObject.AddComponent<Button>().onClick.AddPersistentListener(messageItem, "Open");
        messages.ItemPrefab = messageItem;
        UIGame.MessagesUI = messages;

        // The achievement popup bar, shown by AchievementManager.
        var barImg = SceneKit.Image("AchievementBar", gameT, 0, 780, 900, 160, true);
        var bar = barImg.gameObject.AddComponent<UIAchievementBar>();
        barImg.gameObject.AddComponent<Button>().onClick.AddPersistentListener(bar, "ClickOpen");
        bar.Icon = SceneKit.Image("Icon", barImg.transform, -380, 0, 120, 120);
        bar.DynamicText = Set(SceneKit.Text("TXT_Title", barImg.transform, 40, 40, 700, 60, "{Title}"),
            SceneKit.Text("TXT_Description", barImg.transform, 40, -10, 700, 50, "{Description}"));
        bar.StarPrefab = SceneKit.Image("Star", SceneKit.Box("Stars", barImg.transform, 40, -55, 300, 40), 0, 0, 36, 36);
        // Grey to yellow, both fully opaque, for filling the stars.
        bar.Star_Filling = Grad(Color.gray, Color.yellow);
        barImg.gameObject.SetActive(false);
        UIGame.AchievementBarUI = bar;

        // The menu is built last, so it is the root's last child and draws above UIGame.
        BuildMenu(root);
    }

    static void BuildHud(Transform hud)
    {
        var world = WorldUI;
        // Every dynamic HUD label goes into this list, and the whole list is given to
        // WorldUI.DynamicText in a single Set at the end. A label made here but left out of the
        // list is not part of that set.
        var texts = new System.Collections.Generic.List<MaskableGraphic>();

        // Top bar: the three resources and the income.
        var bar = SceneKit.Box("TopBar", hud, 0, 0, 0, 140);
        // Both anchors sit at y = 1 and span x from 0 to 1, so the zero width stretches to the
        // HUD's width. Moving the centre down by 70, half of the 140 height, puts the bar's top on
        // the HUD's top edge.
        bar.anchorMin = new Vector2(0, 1);
        bar.anchorMax = Vector2.one;
        bar.anchoredPosition = new Vector2(0, -70);
        bar.gameObject.AddComponent<UITopBar>().ReferenceTransform = (RectTransform)hud;
        string[] names = { "Scraps", "Gems", "Souls" };
        ResourceTargets = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Icons are 330 apart at x = -460, -130 and 200, and each text sits 160 to the right,
            // at -300, 30 and 360. The icons, not the texts, are the zoom targets. Their index
            // follows names: 0 scraps, 1 gems, 2 souls, matching the R0 to R2 placeholders.
            ResourceTargets[i] = SceneKit.Image("ICO_" + names[i], bar, -460 + i * 330, 10, 70, 70).transform;
            texts.Add(SceneKit.Text("TXT_" + names[i], bar, -300 + i * 330, 10, 240, 70, "{R" + i + "Name} {R" + i + "}"));
        }
        texts.Add(SceneKit.Text("TXT_Income", bar, -300, -50, 240, 40, "{R0I}/s ({R0IMin}/min)"));

        // Stage name with the arrows, the rank and tavern buttons, the crate timer.
        texts.Add(SceneKit.Text("TXT_StageName", hud, 0, 760, 500, 80, "{StageName}"));
        // Both arrows call DeltaStage, passing -1 or 1 as its argument.
        world.BTN_StagePrev = SceneKit.Button("BTN_StagePrev", hud, -360, 760, 120, 100, "<", world, "DeltaStage", -1);
        world.BTN_StageNext = SceneKit.Button("BTN_StageNext", hud, 360, 760, 120, 100, ">", world, "DeltaStage", 1);

        world.BTN_Rank = SceneKit.Button("BTN_Rank", hud, -400, 600, 220, 140, null, world, "OpenLevel");
        var rankT = world.BTN_Rank.transform;
        texts.Add(SceneKit.Text("TXT_Level", rankT, 0, 20, 200, 60, "Rank {Level}"));
        world.XPFill = SceneKit.Image("XPFill", rankT, 0, -40, 180, 24);
        // Filled type lets the image draw partial progress through its fill amount instead of
        // being resized.
        world.XPFill.type = Image.Type.Filled;
        // The rank button gets the glow set with the flag. The achievements button further down
        // gets one without.
        world.LevelUp = Glows(rankT, true);

        world.BTN_Tavern = SceneKit.Button("BTN_Tavern", hud, 400, 600, 220, 140, "Tavern", world, "NavigateToTavern");

        var boxDrop = SceneKit.Box("BoxDrop", hud, 0, 640, 400, 60).gameObject.AddComponent<UIBoxDrop>();
        boxDrop.IMG_Crate = SceneKit.Image("IMG_Crate", boxDrop.transform, 0, 0, 50, 50);
        // Curve1 is a straight line from (0,0) to (1,1). Curve2 passes through (0.5, 0.8), so it
        // rises faster in its first half.
        boxDrop.Curve1 = Curve(0, 0, 1, 1);
        boxDrop.Curve2 = Curve(0, 0, 0.5f, 0.8f, 1, 1);
        world.BoxDrop = boxDrop;

        // One label per stage, shown around its stage; the castle's holds its level and prestige.
        world.RT_Stages = new RectTransform[4];
        // The four labels start at the same spot, centred 480 up and 600 by 100. Each index is a
        // stage id, and only index 3, the castle's, gets content here.
        for (int i = 0; i < 4; i++)
        {
            world.RT_Stages[i] = SceneKit.Box("RT_Stage" + i, hud, 0, 480, 600, 100);
        }
        texts.Add(SceneKit.Text("TXT_CastleLevel", world.RT_Stages[3], -120, 0, 300, 80, "Castle Level {S4Level}"));
        SceneKit.Button("BTN_Prestige", world.RT_Stages[3], 180, 0, 240, 90, "Prestige", world, "Prestige");

        // Bottom bar: the tab buttons (BuildTabs connects them), the menu, the codes flag.
        var bottom = SceneKit.Box("TabBar", hud, 0, -880, 1080, 160);
        string[] tabs = { "Shop", "Upgrades", "Offers", "Stats", "Quest", "Achievements" };
        tabButtons = new UIButton[tabs.Length];
        // Buttons are 180 apart, from x = -450 to 450, and 170 wide, leaving 10 between them. Each
        // gets a notification dot offset (60, 60) toward its top-right corner.
        for (int i = 0; i < tabs.Length; i++)
        {
            tabButtons[i] = UButton("BTN_" + tabs[i], bottom, -450 + i * 180, 0, 170, 150, tabs[i]);
            SceneKit.Image("ICO_Notification", tabButtons[i].transform, 60, 60, 40, 40).gameObject.AddComponent<UINotificationIcon>();
        }
        var promo = SceneKit.Box("PromoBar", hud, 420, 400, 200, 100).gameObject.AddComponent<UIPromoBar>();
        // btnCodes has no listener yet. WireUI adds DLG_Codes.Show to it.
        btnCodes = SceneKit.Button("BTN_Codes", promo.transform, 0, 0, 200, 100, "Codes");
        promo.RT_Flag = SceneKit.Box("Flag", promo.transform, 80, 40, 60, 60);
        promo.DynamicText = Set(SceneKit.Text("TXT_CodeCount", promo.RT_Flag, 0, 0, 60, 60, "{ULCodeCount}"));
        // The lambda reads the static Menu when clicked, not now. Menu is still null at this point
        // because BuildMenu runs after BuildHud.
        SceneKit.Button("BTN_Menu", hud, -460, 400, 140, 100, "Menu").onClick.AddListener(() => Menu.NavigateToSelf());

        // Achievement stars, on the achievements tab button that BuildTabs makes.
        var achieve = tabButtons[5].transform;
        texts.Add(SceneKit.Text("TXT_Stars", achieve, 0, -50, 180, 40, "{ALevel}/{AMax}"));
        world.AchieveUp = Glows(achieve, false);

        world.DynamicText = Set(texts.ToArray());
        // The keys are (0,0), (0.5,1), (1.5,-1) and (2,0): one full swing up and down over two
        // units of time, ending where it began.
        world.FlagWaveCurve = Curve(0, 0, 0.5f, 1, 1.5f, -1, 2, 0);
    }

    /// <summary>
    /// The glow set of a HUD button: glow, ring and trim (and for the rank, a waving flag).
    /// </summary>
    static UIWorld.LevelUpData Glows(Transform parent, bool flag)
    {
        var data = new UIWorld.LevelUpData { LevelO = -1, LevelUpTime = -1 };
        // All three images are centred on the parent, and later ones draw over earlier ones. On
        // the 220 by 140 rank button, all three reach past its edges.
        data.Glow = SceneKit.Image("Glow", parent, 0, 0, 240, 160);
        data.GlowRing = SceneKit.Image("GlowRing", parent, 0, 0, 260, 180);
        data.GlowTrim = SceneKit.Image("GlowTrim", parent, 0, 0, 230, 150);
        if (flag)
        {
            // Only the rank's set has a flag, 90 above the centre with its shadow image inside it.
            // For the achievements set, RT_Flag and IMG_Shadow stay unset.
            data.RT_Flag = SceneKit.Box("Flag", parent, 0, 90, 80, 60);
            data.IMG_Shadow = SceneKit.Image("Shadow", data.RT_Flag, 0, 0, 80, 60);
        }
        return data;
    }

    static void BuildMenu(Transform root)
    {
        // The menu is a full-screen page under the root, not under UIGame. The root manager learns
        // of it through MenuUI.
        var menuT = SceneKit.Stretch("Menu", root);
        Menu = menuT.gameObject.AddComponent<UIMenu>();
        RootManager.MenuUI = Menu;
        var bg = SceneKit.Picture("Background", menuT);
        bg.color = new Color(0, 0, 0, 0.8f);
        Menu.Background = bg;
        var box = SceneKit.Stretch("Container", menuT);
        Menu.Container = box;
        Menu.Sparkles = new Image[0];

        SceneKit.Text("TXT_Title", box, 0, 700, 600, 100, "Menu");
        SceneKit.Button("BTN_Resume", box, 0, 560, 500, 110, "Resume", Menu, "Resume");
        var ads = SceneKit.Button("BTN_BannerAds", box, 0, 420, 500, 110, null, Menu, "ToggleBannerAds");
        // The explicit cast assumes SceneKit.Button's target graphic is an Image. With any other
        // Graphic, it throws.
        Menu.IMG_BannerAds = (Image)ads.targetGraphic;
        Menu.COL_BannerAdsImgInactive = Color.gray;
        Menu.TXT_BannerAds = SceneKit.Text("TXT_BannerAds", ads.transform, 120, 0, 200, 90, "ON");
        SceneKit.Text("Text", ads.transform, -100, 0, 250, 90, "Banner ads");
        var login = SceneKit.Button("BTN_Login", box, 0, 280, 500, 110, null, Menu, "OpenLogin");
        Menu.TXT_LoginOrUName = SceneKit.Text("TXT_Login", login.transform, 0, 0, 480, 90, "Login");
        SceneKit.Button("BTN_GPAchievements", box, -270, 140, 500, 110, "Achievements", Menu, "OpenAchievements");
        SceneKit.Button("BTN_Leaderboards", box, 270, 140, 500, 110, "Leaderboards", Menu, "OpenLeaderboard");
        SceneKit.Button("BTN_Cloud", box, -270, 0, 500, 110, "Cloud Save", Menu, "OpenCloud");
        // Settings and Stats get no target here. WireUI later adds their dialogs' Show.
        btnSettings = SceneKit.Button("BTN_Settings", box, 270, 0, 500, 110, "Settings");
        btnStats = SceneKit.Button("BTN_GameStats", box, -270, -140, 500, 110, "Stats");
        SceneKit.Button("BTN_More", box, 270, -140, 500, 110, "More Games", Menu, "OpenMore");
        SceneKit.Button("BTN_SharkJump", box, -270, -280, 500, 110, "Shark Jump", Menu, "OpenSharkJump");
        // Socials keeps the buttons' target graphics, not the buttons themselves.
        Menu.Socials = new Graphic[]
        {
            SceneKit.Button("BTN_Review", box, 0, -420, 240, 110, "Rate", Menu, "OpenReview").targetGraphic,
            SceneKit.Button("BTN_Facebook", box, 0, -560, 240, 110, "Facebook", Menu, "OpenFacebook").targetGraphic,
            SceneKit.Button("BTN_Twitter", box, 0, -560, 240, 110, "Twitter", Menu, "OpenTwitter").targetGraphic,
        };

        // The cross-promo panel: shown for its countdown by the promo button.
        var promoImg = SceneKit.Image("Promo", box, 0, -760, 1000, 260, true);
        var promo = promoImg.gameObject.AddComponent<VELVANORAd>();
        // The button that shows the panel sits in the menu container, outside the panel, so hiding
        // the panel leaves this button in place.
        SceneKit.Button("BTN_Promo", box, 270, -280, 500, 110, "Our Games", promo, "Show");
        string[] games = { "Shark Jump", "Alve Lin" };
        promo.Items = new VELVANORAdItem[games.Length];
        // One item per entry in games. Each gets store links for Android and iOS built from its
        // index, plus a centred pivot image.
        for (int i = 0; i < games.Length; i++)
        {
            var item = SceneKit.Box(games[i], promoImg.transform, 0, 0, 300, 200).gameObject.AddComponent<VELVANORAdItem>();
            item.StoreURLAndroid = "https://play.example/store/apps/details?id=com.example.game" + i;
            item.StoreURLiOS = "https://apps.example/app/id" + i;
            item.Pivot = SceneKit.Image("Pivot", item.transform, 0, 0, 160, 160).transform;
            promo.Items[i] = item;
        }
        promo.VELVANORItems = new Graphic[0];
        promo.TXT_Title = SceneKit.Tmp("TXT_Title", promoImg.transform, 0, 100, 500, 50, "");
        var install = SceneKit.Box("Install", promoImg.transform, 300, -70, 300, 100);
        promo.GRP_Install = install.gameObject.AddComponent<CanvasGroup>();
        SceneKit.Button("BTN_Install", install, 0, 0, 300, 100, "Install", promo, "VisitStore");
        promo.TXT_Clock = SceneKit.Text("TXT_Clock", promoImg.transform, -350, 90, 200, 60, "");
        promo.IMG_Clock = SceneKit.Image("IMG_Clock", promoImg.transform, -440, 90, 50, 50);
        SceneKit.Button("BTN_PromoPrev", promoImg.transform, -440, -40, 100, 100, "<", promo, "DeltaItem", -1);
        SceneKit.Button("BTN_PromoNext", promoImg.transform, 440, -40, 100, 100, ">", promo, "DeltaItem", 1);
        // Hidden only after all its parts are in place. It stays hidden until something calls
        // promo.Show.
        promoImg.gameObject.SetActive(false);
    }

    static partial void WireUI()
    {
        // WireUI reads objects that other partial builders create: TavernUI, TavernTransition and
        // the three dialogs. It must therefore run after all of them. Run earlier, it would store
        // nulls and give the listeners null targets.
        Game.GameUI = UIGame;
        UIGame.TavernUI = TavernUI;
        UIGame.TavernTransition = TavernTransition;
        btnSettings.onClick.AddPersistentListener(DLG_Settings, "Show");
        btnStats.onClick.AddPersistentListener(DLG_Stats, "Show");
        btnCodes.onClick.AddPersistentListener(DLG_Codes, "Show");
        WireTabs();
    }

    /// <summary>
    /// A button with the game's UIButton state wrapper.
    /// </summary>
    static UIButton UButton(string name, Transform parent, float x, float y, float w, float h, string caption, Object target = null, string method = null, object arg = null)
    {
        // The UIButton points back at the SceneKit button and starts with an empty item-state
        // array rather than null. When target and method are left out, the button has no click
        // target until something wires it, as with the tab buttons.
        var button = SceneKit.Button(name, parent, x, y, w, h, caption, target, method, arg);
        var ui = button.gameObject.AddComponent<UIButton>();
        ui.Button = button;
        ui.Items = new UIButton.ItemStates[0];
        return ui;
    }

    /// <summary>
    /// A curve through (time, value) pairs.
    /// </summary>
    static AnimationCurve Curve(params float[] tv)
    {
        // Values are read in (time, value) pairs, so an odd count drops the last value through
        // integer division. Example: Curve(0, 0, 0.5f, 0.8f, 1, 1) gives three keys: (0,0),
        // (0.5,0.8) and (1,1).
        var keys = new Keyframe[tv.Length / 2];
        for (int i = 0; i < keys.Length; i++)
        {
            keys[i] = new Keyframe(tv[2 * i], tv[2 * i + 1]);
        }
        return new AnimationCurve(keys);
    }

    static Gradient Grad(Color from, Color to)
    {
        var gradient = new Gradient();
        // There are two keys each for colour and alpha, at 0 and 1. The alpha keys copy the
        // colours' own alpha, so Grad(Color.gray, Color.yellow) stays fully opaque.
        gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(from, 0f), new GradientColorKey(to, 1f) },
            new GradientAlphaKey[] { new GradientAlphaKey(from.a, 0f), new GradientAlphaKey(to.a, 1f) });
        return gradient;
    }

    /// <summary>
    /// A progress bar: a slider the player cannot drag.
    /// </summary>
    static Slider Slider(string name, Transform parent, float x, float y, float w, float h)
    {
        var slider = SceneKit.Image(name, parent, x, y, w, h, true).gameObject.AddComponent<Slider>();
        // With interactable off, the slider only displays a value.
        slider.interactable = false;
        return slider;
    }
}
