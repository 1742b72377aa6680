/*
 * Builds the main scene's dialogs and overlays on RootCanvas. BuildDialogs first creates an
 * "Overlays" container holding inactive pages and a tavern fade. It then creates the
 * DialogBoxManager, whose full-screen image becomes the dim panel and whose transform becomes
 * D.Root, so every box made through D afterwards is parented under the manager. The finished boxes
 * are gathered in dialogBoxes, and WireDialogs hands them to Game together with the overlays and
 * sequences, so it must run after BuildDialogs. The nested D class holds the fixed sizes and
 * positions, and wires buttons, sliders and toggles to methods by name as persistent listeners.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main scene's dialogs: the DialogBoxManager (with its dim panel) and every dialog, and the
/// overlays and sequences under "Overlays". The tavern page is in MainScene.Tavern.cs.
/// </summary>
public static partial class MainScene
{
    public static DialogBoxManager DialogBoxManager;
    public static DLG_Settings DLG_Settings;
    public static DLG_Stats DLG_Stats;
    public static DLG_Codes DLG_Codes;
    public static DLG_CloudConflict DLG_CloudConflict;
    public static UITavern TavernUI;
    public static Sequence_TavernTransition TavernTransition;

    /// <summary>
    /// Filled by BuildDialogs and given to Game in WireDialogs.
    /// </summary>
    static Game.DialogBoxPrefabs dialogBoxes;
    static OLevelUp overlayLevelUp;
    static OUnlockTurret overlayUnlockTower;
    static OPrestige overlayPrestige;
    static Sequence_Welcome sequenceWelcome;
    static Sequence_TowerSpawn sequenceTowerSpawn;
    static UITavPrestige tavernPrestige;

    static partial void BuildDialogs()
    {
        var root = RootCanvas.transform;

        // The overlays and sequences, with the tavern fade on top of them.
        var overlays = SceneKit.Stretch("Overlays", root);
        overlays.gameObject.AddComponent<GUISubManager>();

        // Page returns an inactive, stretched page; the texts use {Level} and {Rank} placeholders
        // for DynamicText.
        overlayLevelUp = Page<OLevelUp>("OLevelUp", overlays);
        overlayLevelUp.DynamicText = Set(D.T("TXT_Level", overlayLevelUp, 200, "Level {Level}"), D.T("TXT_Rank", overlayLevelUp, 80, "{Rank}"));
        D.B("BTN_LevelUpOK", overlayLevelUp, 0, -200, "OK", overlayLevelUp, "SendBack");

        overlayUnlockTower = Page<OUnlockTurret>("OUnlockTurret", overlays);
        // The icon and texts sit under their own Content child, so the overlay can show or hide
        // them as one object.
        var content = SceneKit.Stretch("Content", overlayUnlockTower.transform);
        overlayUnlockTower.Content = content.gameObject;
        overlayUnlockTower.Icon = D.I("IMG_Icon", content, 0, 300, 300);
        overlayUnlockTower.DynamicText = Set(D.T("TXT_Name", content, 80, "{Name}"), D.T("TXT_Description", content, -40, "{Description}"));

        overlayPrestige = Page<OPrestige>("OPrestige", overlays);
        overlayPrestige.DynamicText = Set(D.T("TXT_Gems", overlayPrestige, 0, "+{Gems}"));

        sequenceWelcome = Page<Sequence_Welcome>("Sequence_Welcome", overlays);
        D.T("TXT_Welcome", sequenceWelcome, 0, "Welcome");

        sequenceTowerSpawn = Page<Sequence_TowerSpawn>("Sequence_TowerSpawn", overlays);
        sequenceTowerSpawn.Icon = D.I("IMG_Icon", sequenceTowerSpawn, 0, 200, 300);
        sequenceTowerSpawn.DynamicText = Set(D.T("TXT_Name", sequenceTowerSpawn, 0, "{Name}"));

        TavernTransition = Page<Sequence_TavernTransition>("Sequence_TavernTransition", overlays);
        // Created after the pages so that, as a later sibling, the fade draws over them. It starts
        // clear, disabled and ignoring raycasts, so it blocks no taps until it is used.
        var fade = SceneKit.Picture("Fade", overlays);
        fade.raycastTarget = false;
        fade.color = Color.clear;
        fade.enabled = false;
        TavernTransition.Fade = fade.gameObject.AddComponent<ColourStack>();

        // The dialog manager: its own full-screen image is the dim panel, and a tap on it closes
        // the open box.
        var manager = SceneKit.Picture("DialogBoxManager", root);
        manager.color = Color.clear;
        manager.enabled = false;
        DialogBoxManager = manager.gameObject.AddComponent<DialogBoxManager>();
        DialogBoxManager.DimPanel = manager.gameObject.AddComponent<ColourStack>();
        // This must be set before the first D.Box call, because every box created below is placed
        // under Root.
        D.Root = manager.transform;

        // The caption is the ok name minus its first four characters, so "BTN_OK" gives "OK". Only
        // the confirm boxes get a Cancel button.
        dialogBoxes.DLG_GenericMessage = D.Message<DLG_MessageBox>("DLG_GenericMessage", false, "BTN_OK", "Hide", null);
        dialogBoxes.DLG_GenericMessageImg = D.Message<DLG_MessageBox>("DLG_GenericMessageImg", true, "BTN_OK", "Hide", null);
        dialogBoxes.DLG_GenericConfirm = D.Message<DLG_Confirm>("DLG_GenericConfirm", false, "BTN_OK", "Confirm", "Cancel");
        dialogBoxes.DLG_GenericConfirmImg = D.Message<DLG_Confirm>("DLG_GenericConfirmImg", true, "BTN_OK", "Confirm", "Cancel");

        // The insufficient-resource box: its turning cog button goes to the market.
        var action = D.Message<DLG_ActionBox>("DLG_InsufficientResource", true, "BTN_OK", "Hide", null);
        // The Market button holds the cue text and the cog image (100 wide, at x -200) as its
        // children.
        var market = D.B("BTN_Market", action, 0, -200, null, action, "ShowAction");
        action.TXT_Cue = D.T("TXT_Cue", market, 0, "Market");
        action.RT_ActionBtn = D.I("IMG_Cog", market, -200, 0, 100).transform;
        // Rises linearly from 0 to 3600 over 0 to 10, which is 360 per unit of time.
        action.BtnRotation = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(10f, 3600f));
        dialogBoxes.DLG_InsufficientResource = action;

        dialogBoxes.DLG_IdleIncome = IdleBox("DLG_IdleIncome", true);
        dialogBoxes.DLG_IdleIncomeNoUp = IdleBox("DLG_IdleIncomeNoUp", false);

        // "BTN_Accept" gives the caption "Accept", and Cancel calls Hide. TXT_OkButton stays unset
        // because the button is not BTN_OK.
        var prestige = D.Message<DLG_Prestige>("DLG_Prestige", false, "BTN_Accept", "Accept", "Hide");
        prestige.DynamicText = Set(D.T("TXT_Scraps", prestige, 0, "Scraps: {Scraps}"), D.T("TXT_Gems", prestige, -100, "Gems: +{Gems}"));
        dialogBoxes.DLG_Prestige = prestige;

        var tower = D.Box<DLG_TowerHold>("DLG_TowerDetails");
        tower.Icon = D.I("IMG_Icon", tower, 0, 300, 200);
        tower.DynamicText = Set(D.T("TXT_Name", tower, 150, "{Name}"), D.T("TXT_Desc", tower, 50, "{Desc}"),
            D.T("TXT_BuyCount", tower, -50, "Bought: {BuyCount}"), D.T("TXT_Cost", tower, -150, "Cost: {CostS} scraps, {CostP} gems"),
            D.T("TXT_Income", tower, -250, "Income: {Income}/s"));
        D.B("BTN_OK", tower, 0, -380, "OK", tower, "Hide");
        dialogBoxes.DLG_TowerDetails = tower;

        var tech = D.Box<DLG_TechItem>("DLG_TechItem");
        tech.Icon = D.I("IMG_Icon", tech, 0, 330, 160);
        tech.DynamicText = Set(D.T("TXT_Name", tech, 200, "{Name}"), D.T("TXT_Desc", tech, 100, "{Desc}"),
            D.T("TXT_Level", tech, 0, "Level {Level}, bought {BuyCount}"), D.T("TXT_EffectI", tech, -100, "Effect: {EffectI}"),
            D.T("TXT_EffectT", tech, -200, "Total: {EffectT}"));
        D.B("BTN_OK", tech, 0, -380, "OK", tech, "Hide");
        dialogBoxes.DLG_TechItem = tech;

        var review = D.Message<DLG_Review>("DLG_ReviewBribe", false, "BTN_OK", "Confirm", "Cancel");
        review.IMG_Ranger = D.I("IMG_Ranger", review, 0, 300, 200);
        // This must come after Message, which creates TXT_Text.
        review.RT_Container = review.TXT_Text.rectTransform;
        dialogBoxes.DLG_ReviewBribe = review;

        var end = D.Box<DialogBox>("DLG_GameEnd");
        D.T("TXT_Title", end, 100, "The End");
        D.B("BTN_OK", end, 0, -350, "OK", end, "Hide");
        dialogBoxes.DLG_GameEnd = end;

        var message = D.Box<DLG_Message>("DLG_Message");
        message.Title = D.Tmp("TMP_Title", message, 350);
        message.Icon = D.I("IMG_Icon", message, 0, 150, 200);
        message.Message = D.Tmp("TMP_Message", message, -50);
        // The claim button is made with no caption; its TMP text is placed at the button's centre
        // and fills the Claim field.
        message.Claim = D.Tmp("TMP_Claim", D.B("BTN_Claim", message, 0, -350, null, message, "Hide"), 0);
        dialogBoxes.DLG_Message = message;

        // These run after D.Root is set, so their boxes also end up under the manager.
        BuildSettings();
        BuildStatsAndCodes();
        BuildCloudConflict();
        BuildTavern();
    }

    /// <summary>
    /// With claim, the first button is BTN_Claim (caption "Claim") and calls ClaimIncome; without
    /// it, the first button is BTN_OK and calls Hide. Both versions get Upgrades at x -300.
    /// </summary>
    static DLG_IdleIncome IdleBox(string name, bool claim)
    {
        // A box without a claim button (nothing to collect) has OK and Upgrades.
        var box = D.Message<DLG_IdleIncome>(name, false, claim ? "BTN_Claim" : "BTN_OK", claim ? "ClaimIncome" : "Hide", null);
        D.B("BTN_Upgrades", box, -300, -350, "Upgrades", box, "OpenUpgrades");
        if (!claim)
        {
            // Set() with no arguments gives an empty Texts array, not null.
            box.DynamicText = Set();
            return box;
        }
        // This relies on BTN_Claim being the first Button in the box's hierarchy, which holds
        // because Message adds it before Upgrades and Double. The true argument also searches
        // inactive children.
        box.BTN_Claim = box.GetComponentInChildren<Button>(true);
        box.BTN_Double = D.B("BTN_Double", box, 300, -350, "Double", box, "DoubleIncome");
        box.RT_Gems = D.T("TXT_Gems", box, -200, "+{Gems} gems").rectTransform;
        box.RT_Souls = D.T("TXT_Souls", box, -200, "+{Souls} souls").rectTransform;
        // The gems and souls Texts are read back from their rect transforms so that both join the
        // dynamic text set.
        box.DynamicText = Set(D.T("TXT_Earned", box, -80, "+{Earned}"), box.RT_Gems.GetComponent<Text>(), box.RT_Souls.GetComponent<Text>());
        return box;
    }

    static void BuildSettings()
    {
        // A taller box (1500) holds the controls, which run from y 650 down to -600.
        var s = DLG_Settings = D.Box<DLG_Settings>("DLG_Settings", 1500);
        D.T("TXT_Title", s, 650, "Settings");
        // Each slider calls the named method on s as a persistent listener.
        s.SLD_MusicVolume = D.Slider("SLD_MusicVolume", s, 500, "Music", "MusicVolume_Changed");
        s.SLD_SoundVolume = D.Slider("SLD_SoundVolume", s, 360, "Sound", "SoundVolume_Changed");
        s.TGL_ScreenShake = D.Toggle("TGL_ScreenShake", s, 220, "Screen shake", "ScreenShake_Changed");
        s.TGL_BannerNotif = D.Toggle("TGL_BannerNotif", s, 100, "Notifications", "Notifications_Changed");
        s.TGL_BannerAds = D.Toggle("TGL_BannerAds", s, -20, "Banner ads", "BannerAds_Changed");
        s.TGL_Power = D.Toggle("TGL_Power", s, -140, "Power save", "PowerSave_Changed");
        // The cloud toggle only shows AllowSave (the dialog re-syncs it every frame); a tap on its
        // button starts a login, a load or a disallow.
        var cloud = D.B("BTN_CloudSave", s, 0, -260, null, s, "CloudSave_Click");
        s.TGL_Cloud = D.Toggle("TGL_Cloud", cloud, 0, "Cloud save", null);
        s.TGL_Cloud.interactable = false;
        // With the toggle's image not a raycast target, taps fall through to the cloud button
        // underneath it.
        s.TGL_Cloud.GetComponent<Image>().raycastTarget = false;
        // The code input field starts hidden, and a plain label serves as its text component.
        var code = SceneKit.Image("INPUT_Code", s.transform, 0, -390, 600, 100, true).rectTransform;
        s.INPUT_Code = code.gameObject.AddComponent<InputField>();
        s.INPUT_Code.textComponent = SceneKit.Label("Text", code);
        code.gameObject.SetActive(false);
        s.BTN_Reset = D.B("BTN_Reset", s, -200, -600, "Reset", s, "Reset");
        // The cast holds because the button is a UI object, and UI objects carry a RectTransform.
        s.RT_Reset = (RectTransform)s.BTN_Reset.transform;
        D.B("BTN_Close", s, 200, -600, "Close", s, "Hide");
    }

    static void BuildStatsAndCodes()
    {
        var s = DLG_Stats = D.Box<DLG_Stats>("DLG_Stats", 1200);
        D.T("TXT_Title", s, 500, "Stats");
        s.DynamicText = Set(D.T("TXT_TR0", s, 380, "Scraps earned: {TR0}"), D.T("TXT_TR1", s, 280, "Gems earned: {TR1}"),
            D.T("TXT_TMerge", s, 180, "Merges: {TMerge}"), D.T("TXT_TBuys", s, 80, "Towers bought: {TBuys}"),
            D.T("TXT_ActiveGameTime", s, -20, "Play time: {ActiveGameTime}"), D.T("TXT_PrestigeCount", s, -120, "Prestiges: {PrestigeCount}"));
        D.T("TXT_CurrentLabel", s, -220, "This prestige:");
        // Both prestige texts start empty and are filled by DLG_Stats.
        s.TXT_CurrentPrestige = D.T("TXT_CurrentPrestige", s, -290, "");
        D.T("TXT_FastestLabel", s, -360, "Fastest prestige:");
        s.TXT_FastestPrestige = D.T("TXT_FastestPrestige", s, -430, "");
        D.B("BTN_Close", s, 0, -530, "Close", s, "Hide");

        var c = DLG_Codes = D.Box<DLG_Codes>("DLG_Codes", 1200);
        D.T("TXT_Title", c, 500, "Codes");
        D.B("BTN_Close", c, 0, -530, "Close", c, "Hide");
        // An inactive template item that DLG_Codes copies for each code. Its Share button targets
        // ui, so each copy calls its own ClickShare, and COL_Share starts as a default Gradient.
        var item = SceneKit.Box("CodeItem", c.transform, 0, 0, 300, 400);
        item.gameObject.SetActive(false);
        var ui = item.gameObject.AddComponent<UICodeItem>();
        ui.IMG_Icon = D.I("IMG_Icon", item, 0, 100, 120);
        ui.DynamicText = Set(D.T("TXT_Code", item, 0, "{Code}"), D.T("TXT_Amount", item, -60, "{Amount}"));
        ui.BTN_Share = D.B("BTN_Share", item, 0, -150, "Share", ui, "ClickShare");
        ui.IMG_ShareButton = ui.BTN_Share.GetComponent<Image>();
        ui.COL_Share = new Gradient();
        c.ItemPrefab = ui;
    }

    static void BuildCloudConflict()
    {
        // The placeholders come in pairs, with a C prefix for the cloud save and an L prefix for
        // the local save. The two damage warnings are Text elements.
        var c = DLG_CloudConflict = D.Box<DLG_CloudConflict>("DLG_CloudConflict", 1200);
        D.T("TXT_Title", c, 500, "Which save?");
        c.DynamicText = Set(
            D.T("TXT_Cloud", c, 250, "Cloud: {CDevice} {CDate}, {CTime}: {CStd} scraps, {CPrem} gems, {CPres} souls"),
            D.T("TXT_Local", c, 0, "Local: {LDevice} {LDate}, {LTime}: {LStd} scraps, {LPrem} gems, {LPres} souls"));
        c.IMG_CCorrupt = D.T("TXT_CCorrupt", c, 150, "Cloud save damaged");
        c.IMG_LCorrupt = D.T("TXT_LCorrupt", c, -100, "Local save damaged");
        D.B("BTN_UseCloud", c, -250, -400, "Use cloud", c, "ConfirmCloud");
        D.B("BTN_UseLocal", c, 250, -400, "Use local", c, "ConfirmLocal");
        D.B("BTN_Cancel", c, 0, -530, "Cancel", c, "Hide");
    }

    /// <summary>
    /// The page is deactivated before the component is added, so the component's Awake waits until
    /// the page is first activated.
    /// </summary>
    static T Page<T>(string name, Transform parent) where T : UIPage
    {
        var rt = SceneKit.Stretch(name, parent);
        rt.gameObject.SetActive(false);
        return rt.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// The params array is passed through as it is; calling with no arguments gives an empty set.
    /// </summary>
    static DynamicTextSet Set(params MaskableGraphic[] texts)
    {
        return new DynamicTextSet { Texts = texts };
    }

    static partial void WireDialogs()
    {
        // IdleUpgrade can be assigned after this hand-off because dialogBoxes holds component
        // references, so Game sees the same boxes.
        Game.DialogBoxes = dialogBoxes;
        Game.Action.Overlay_LevelUp = overlayLevelUp;
        Game.Action.Overlay_UnlockTower = overlayUnlockTower;
        Game.Action.Overlay_Prestige = overlayPrestige;
        Game.Action.Sequence_Welcome = sequenceWelcome;
        Game.Action.Sequence_TowerSpawn = sequenceTowerSpawn;
        dialogBoxes.DLG_IdleIncome.IdleUpgrade = Tech_IdleCollect;
        dialogBoxes.DLG_IdleIncomeNoUp.IdleUpgrade = Tech_IdleCollect;
        tavernPrestige.ShieldCamera = ShieldCamera;
    }

    /// <summary>
    /// The dialogs' fixed layouts (800-wide texts, 280x110 buttons) over SceneKit's builders.
    /// </summary>
    static class D
    {
        /// <summary>
        /// The DialogBoxManager's transform: new boxes go under it.
        /// </summary>
        public static Transform Root;

        /// <summary>
        /// An inactive dialog of the given height with a blank background.
        /// </summary>
        public static T Box<T>(string name, float height = 1000) where T : DialogBox
        {
            // Every box is 900 wide. It is deactivated before AddComponent, so the dialog
            // component's Awake waits until the box is first shown.
            var image = SceneKit.Image(name, Root, 0, 0, 900, height, true);
            image.gameObject.SetActive(false);
            return image.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// A message box: title, text, optional icon, its first button (whose caption is the box's
        /// TXT_OkButton when it is BTN_OK) and, with cancel set, a Cancel button.
        /// </summary>
        public static TBox Message<TBox>(string name, bool icon, string ok, string method, string cancel) where TBox : DLG_MessageBox
        {
            // The title and text fields are created for every message box; the icon is created
            // only when icon is set.
            var box = Box<TBox>(name);
            box.TXT_Title = T("TXT_Title", box, 380, "");
            box.TXT_Text = T("TXT_Text", box, 100, "");
            if (icon)
                box.ICO_Icon = I("ICO_Icon", box, 0, 250, 120);
            // With a Cancel button the first button moves to x 200 and Cancel takes x -200; on its
            // own it sits at x 0. The name passed as ok must be at least four characters long, or
            // Substring throws.
            var button = B(ok, box, cancel != null ? 200 : 0, -350, ok.Substring(4), box, method);
            if (ok == "BTN_OK")
                box.TXT_OkButton = button.GetComponentInChildren<Text>(true);
            if (cancel != null)
                B("BTN_Cancel", box, -200, -350, "Cancel", box, cancel);
            return box;
        }

        public static Text T(string name, Component parent, float y, string text)
        {
            // Every text is centred horizontally and sized 800 by 90.
            return SceneKit.Text(name, parent.transform, 0, y, 800, 90, text);
        }

        public static TMP_Text Tmp(string name, Component parent, float y)
        {
            return SceneKit.Tmp(name, parent.transform, 0, y, 800, 90);
        }

        public static Image I(string name, Component parent, float x, float y, float size)
        {
            // Images are square, using size for both width and height.
            return SceneKit.Image(name, parent.transform, x, y, size, size);
        }

        /// <summary>
        /// A button calling target.method as a serialized listener (prefab copies call their copy).
        /// </summary>
        public static Button B(string name, Component parent, float x, float y, string caption, Object target, string method)
        {
            // Every button is 280 by 110.
            return SceneKit.Button(name, parent.transform, x, y, 280, 110, caption, target, method);
        }

        public static Slider Slider(string name, Component parent, float y, string caption, string method)
        {
            // The slider is 700 by 100 and calls parent.method when its value changes; its label
            // sits 70 above the slider's centre.
            var slider = SceneKit.Image(name, parent.transform, 0, y, 700, 100, true).gameObject.AddComponent<Slider>();
            slider.onValueChanged.AddPersistentListener(parent, method);
            T("TXT_Label", slider, 70, caption);
            return slider;
        }

        /// <summary>
        /// A toggle whose changes call parent.method(bool) (none when method is null).
        /// </summary>
        public static Toggle Toggle(string name, Component parent, float y, string caption, string method)
        {
            var toggle = SceneKit.Toggle(name, parent.transform, 0, y, 700, 100, caption);
            if (method != null)
                toggle.onValueChanged.AddPersistentListener(parent, method);
            return toggle;
        }
    }
}
