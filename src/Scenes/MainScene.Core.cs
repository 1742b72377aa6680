/*
 * Builds the main scene's core objects in code and keeps each one in a static field of MainScene
 * so the other builders can reach it. BuildCore creates a Scene object with its managers as
 * children, then a rig of three cameras, then the Game object with its resources, merge animation
 * template, achievements, rank and quest. The Resource, Achieve and Character helpers build the
 * repeated children. WireCore runs later and links objects that other builders of MainScene
 * create, such as the technologies, the cloud conflict dialog and the resource targets. Catalogue
 * is separate from the scene: it returns a new purchase catalogue asset each time it is called.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

/// <summary>
/// The core of the main scene: Scene and its managers, the cameras, the Game object with its
/// resources, achievements, rank and quest.
/// </summary>
public static partial class MainScene
{
    /// <summary>
    /// The root scene object; BuildCore also copies each manager created under it into its fields.
    /// </summary>
    public static Scene Scene;
    public static Game Game;
    public static CameraManager CameraManager;
    public static Camera MainCamera;
    public static Camera UICamera;
    public static Settings Settings;
    public static AdvertManager AdvertManager;
    public static AudioManager AudioManager;
    public static Persistence Persistence;
    public static PurchaseManager PurchaseManager;
    public static GPGames GPGames;
    public static EventSystem EventSystem;
    /// <summary>
    /// Game.Resources: scraps, gems, souls (Currency.Standard, Premium, Prestige).
    /// </summary>
    public static ResourceItem[] Resources;
    public static AchievementManager Achievements;
    public static RankLevel Rank;
    public static Quest Quest;
    public static Anim_Merge AnimMerge;
    /// <summary>
    /// A floating income label prefab ("+12K" and the resource icon) for the world's incomes.
    /// </summary>
    public static IncomeDisplay IncomePrefab;

    /// <summary>
    /// Order matters: the cameras are created before the resources because Resource parents each
    /// zoomer under UICamera.transform and would fail while UICamera is still null.
    /// </summary>
    static partial void BuildCore()
    {
        // Scene and its managers.
        Scene = SceneKit.Add<Scene>("Scene");
        Scene.AndroidAppId = "com.example.towermerge";
        Scene.IOSAppId = "IOS_APP_ID";
        Scene.WindowsAppId = "WINDOWS_APP_ID";
        var sceneT = Scene.transform;

        // Created first: Game.Initialise (in Scene.Awake) already asks GPGames for the login.
        GPGames = SceneKit.Add<GPGames>("GPGames", sceneT);

        // Both volume parameters are set to 0 before the mixer is handed to Settings.
        var mixer = new AudioMixer();
        mixer.name = "MasterMixer";
        mixer.SetFloat("musicVol", 0f);
        mixer.SetFloat("soundVol", 0f);
        Settings = SceneKit.Add<Settings>("Settings", sceneT);
        Settings.MasterMixer = mixer;

        AdvertManager = SceneKit.Add<AdvertManager>("AdvertManager", sceneT);
        AdvertManager.BannerUnitId = "BANNER_AD_UNIT_ID";
        AdvertManager.RewardedUnitId = "REWARDED_AD_UNIT_ID";

        AudioManager = SceneKit.Add<AudioManager>("AudioManager", sceneT);
        var audioT = AudioManager.transform;
        AudioManager.Achievement = SceneKit.Sound("Achievement", audioT);
        AudioManager.AchievementBling = SceneKit.Sound("AchievementBling", audioT);
        AudioManager.TechBuy = SceneKit.Sound("TechBuy", audioT);
        AudioManager.PurchaseItem = SceneKit.Sound("PurchaseItem", audioT);
        // Music loops but does not start on awake, so nothing plays until some code calls Play on
        // it.
        AudioManager.Music = SceneKit.Add<AudioSource>("Music", audioT);
        AudioManager.Music.loop = true;
        AudioManager.Music.playOnAwake = false;
        AudioManager.Music.volume = 0.8f;

        Persistence = SceneKit.Add<Persistence>("Persistence", sceneT);
        PurchaseManager = SceneKit.Add<PurchaseManager>("PurchaseManager", sceneT);

        // Scene receives the same manager instances that were created above, so it and this class
        // share one set of managers.
        Scene.Settings = Settings;
        Scene.AdvertManager = AdvertManager;
        Scene.AudioManager = AudioManager;
        Scene.Persistence = Persistence;
        Scene.PurchaseManager = PurchaseManager;

        // Cameras: the main camera is placed each frame from the world cameras; the UI camera shows
        // the canvases; the clear camera paints the background behind both.
        CameraManager = SceneKit.Add<CameraManager>("Cameras");
        var camT = CameraManager.transform;
        // A culling mask of 0 draws no objects, so this camera only clears to its solid colour;
        // depth -10 makes it render before both other cameras.
        var clear = SceneKit.Add<Camera>("ClearCamera", camT);
        clear.clearFlags = CameraClearFlags.SolidColor;
        clear.cullingMask = 0;
        clear.depth = -10;
        MainCamera = SceneKit.Add<Camera>("MainCamera", camT);
        MainCamera.gameObject.tag = "MainCamera";
        MainCamera.gameObject.AddComponent<AudioListener>();
        // Clearing only depth keeps the clear camera's background; depth 0 places this camera
        // between the clear camera (-10) and the UI camera (10).
        MainCamera.clearFlags = CameraClearFlags.Depth;
        MainCamera.fieldOfView = 60f;
        MainCamera.nearClipPlane = 0.3f;
        MainCamera.farClipPlane = 1000f;
        // Every layer except the UI layer; the UI camera's mask is the UI layer alone, so each
        // object is drawn by exactly one of the two cameras.
        MainCamera.cullingMask = ~(1 << SceneKit.UILayer);
        MainCamera.depth = 0;
        // Starting pose: 20 up and 20 back, tilted 45 degrees down, so the view's centre line
        // reaches y 0 exactly at the origin.
        MainCamera.transform.position = new Vector3(0, 20, -20);
        MainCamera.transform.rotation = Quaternion.Euler(45, 0, 0);
        UICamera = SceneKit.Add<Camera>("UICamera", camT);
        UICamera.gameObject.layer = SceneKit.UILayer;
        UICamera.clearFlags = CameraClearFlags.Depth;
        UICamera.orthographic = true;
        // An orthographic size of 9.6 is half the view height, so the UI camera shows 19.2 units
        // vertically.
        UICamera.orthographicSize = 9.6f;
        UICamera.nearClipPlane = 0.1f;
        UICamera.farClipPlane = 100f;
        UICamera.cullingMask = 1 << SceneKit.UILayer;
        UICamera.depth = 10;
        // Placing the UI camera at y -1000 keeps its space far from the world, and its far clip of
        // 100 keeps world objects out of its view.
        UICamera.transform.position = new Vector3(0, -1000, 0);
        CameraManager.MainCamera = MainCamera;
        CameraManager.UICamera = UICamera;
        CameraManager.ClearCamera = clear;
        Scene.CameraManager = CameraManager;

        EventSystem = SceneKit.Add<EventSystem>("EventSystem");

        // The Game object.
        Game = SceneKit.Add<Game>("Game");
        var gameT = Game.transform;

        // The template lives under Prefabs; the icon sits 0.6 units to the left of the text.
        IncomePrefab = SceneKit.Add<IncomeDisplay>("IncomeDisplay", Prefabs);
        IncomePrefab.Text = SceneKit.Add<TextMeshPro>("Text", IncomePrefab.transform);
        IncomePrefab.Icon = SceneKit.Add<SpriteRenderer>("Icon", IncomePrefab.transform);
        IncomePrefab.Icon.transform.localPosition = new Vector3(-0.6f, 0, 0);

        var resources = SceneKit.Go("Resources", gameT).transform;
        // The index order Scraps, Gems, Souls is significant: WireCore pairs Resources[i] with
        // ResourceTargets[i]. Scraps starts at 1000 and the others start at 0.
        Resources = new ResourceItem[]
        {
            Resource("Scraps", resources, 1000, new Color(0.85f, 0.7f, 0.3f)),
            Resource("Gems", resources, 0, new Color(0.3f, 0.9f, 0.4f)),
            Resource("Souls", resources, 0, new Color(0.6f, 0.5f, 1f)),
        };
        Game.Resources = Resources;

        // Every action image starts as the blank sprite.
        Game.Action.IMG_IAP = SceneKit.Blank;
        Game.Action.IMG_Ads = SceneKit.Blank;
        Game.Action.IMG_Review = SceneKit.Blank;
        Game.Action.IMG_DailyGems = SceneKit.Blank;
        Game.Action.IMG_LuckyScraps = SceneKit.Blank;
        Game.Action.IMG_Sale = SceneKit.Blank;
        Game.Action.COL_IAP = new Color(0.4f, 0.8f, 1f);
        Game.Action.COL_Free = new Color(0.5f, 1f, 0.5f);

        // The merge animation template: copied for each merge, it lends fragments to the copies.
        AnimMerge = SceneKit.Add<Anim_Merge>("Anim_Merge", gameT);
        // One fragment is built for each entry of FragmentNames, and each fragment takes its
        // MeshFilter from the body it was given.
        AnimMerge.Fragments = new List<TowerFragment>();
        foreach (var fragmentName in FragmentNames)
        {
            var fragment = SceneKit.Add<TowerFragment>(fragmentName, AnimMerge.transform);
            fragment.MeshRenderer = SceneKit.Body("Body", fragment.transform);
            fragment.MeshFilter = fragment.MeshRenderer.GetComponent<MeshFilter>();
            fragment.Size = Vector3.one;
            AnimMerge.Fragments.Add(fragment);
        }
        AnimMerge.GlowRenderer = SceneKit.Add<SpriteRenderer>("Glow", AnimMerge.transform);
        AnimMerge.GlowRenderer.sprite = SceneKit.Blank;
        // The glow stays white and only its alpha changes: it rises from 0 to 1 by time 0.3, falls
        // to 0 by 0.8 and stays at 0 afterwards. The particles at 0.3 fire at the glow's peak.
        AnimMerge.GlowOverTime = new Gradient();
        AnimMerge.GlowOverTime.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
            new GradientAlphaKey[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(1f, 0.3f), new GradientAlphaKey(0f, 0.8f) });
        var particles = SceneKit.Add<ParticleSystem>("Particles", AnimMerge.transform);
        AnimMerge.Particles = new Anim_Merge.ParticlesAtTimeData[]
        {
            new Anim_Merge.ParticlesAtTimeData { Time = 0.3f, Particles = particles },
        };
        AnimMerge.Sound_Begin = SceneKit.Sound("Sound_Begin", AnimMerge.transform);
        AnimMerge.Sound_Complete = SceneKit.Sound("Sound_Complete", AnimMerge.transform);
        Game.Action.Anim_Merge = AnimMerge;

        // Achievements over the statistics the player raises.
        Achievements = SceneKit.Add<AchievementManager>("Achievements", gameT);
        var achT = Achievements.transform;
        // The trailing numbers are each achievement's thresholds in rising order; for example,
        // Merges has thresholds of 1, 25 and 250 merges.
        Achievements.Achievements = new Achievement[]
        {
            Achieve("Merges", achT, "Merger", "Merge {Value} towers", GameStats.StatTypes.Merges, 1, 25, 250),
            Achieve("Crates", achT, "Crate Opener", "Open {Value} crates", GameStats.StatTypes.CrateOpens, 3, 30, 300),
            Achieve("TowersBought", achT, "Builder", "Buy {Value} towers", GameStats.StatTypes.TotalBuys, 5, 50, 500),
            Achieve("Prestiges", achT, "Prestige", "Prestige {Value}x", GameStats.StatTypes.Prestieges, 1, 5, 10),
        };
        Game.Achievements = Achievements;

        // Rank: names by level, and the characters whose bonus cards the player picks.
        Rank = SceneKit.Add<RankLevel>("Rank", gameT);
        // Ten rank names, held in level order.
        Rank.RankNames = new string[] { "Recruit", "Private", "Corporal", "Sergeant", "Lieutenant", "Captain", "Major", "Colonel", "General", "Marshal" };
        // Each command string scales one factor by 5% (1.05 up, or 0.95 for the discount), which
        // matches the "5% " label that Character builds.
        Rank.Characters = new RankCharacter[]
        {
            Character("Income", Rank.transform, "income", "StandardIncomeFactor*=1.05"),
            Character("Discount", Rank.transform, "off tower costs", "TowerCostFactor*=0.95"),
            Character("Prestige", Rank.transform, "prestige gems", "PrestigeDiamondFactor*=1.05"),
        };
        Game.Rank = Rank;

        Quest = SceneKit.Add<Quest>("Quest", gameT);
        Game.Quest = Quest;
    }

    /// <summary>
    /// Runs after the objects it reads exist. ResourceTargets must have at least as many entries as
    /// Resources (three), because the loop indexes both arrays with the same i.
    /// </summary>
    static partial void WireCore()
    {
        PurchaseManager.Game = Game;
        PurchaseManager.Technologies = new Technology[] { Technology, Tavern.Technology };
        Persistence.DLG_CloudConflict = DLG_CloudConflict;
        for (int i = 0; i < Resources.Length; i++)
        {
            Resources[i].Zoomer.Target = ResourceTargets[i];
        }
    }

    /// <summary>
    /// The "IAPs" catalogue (a Resources asset, loaded from the splash on): the store ids of the
    /// offers tab's items.
    /// </summary>
    public static PurchaseItems Catalogue()
    {
        // Each call creates a new, unparented instance. The three gem packs are consumable and
        // income_double is not, and every item uses the same id on both stores.
        var catalogue = ScriptableObject.CreateInstance<PurchaseItems>();
        catalogue.name = "IAPs";
        catalogue.Items = new PurchaseItems.Item[]
        {
            new PurchaseItems.Item { ProductId = "gems_small", ProductIdGoogle = "gems_small", IsConsumable = true },
            new PurchaseItems.Item { ProductId = "gems_medium", ProductIdGoogle = "gems_medium", IsConsumable = true },
            new PurchaseItems.Item { ProductId = "gems_large", ProductIdGoogle = "gems_large", IsConsumable = true },
            new PurchaseItems.Item { ProductId = "income_double", ProductIdGoogle = "income_double", IsConsumable = false },
        };
        return catalogue;
    }

    /// <summary>
    /// The names of the tower fragments, equal to the fragment names in the tower data.
    /// </summary>
    static readonly string[] FragmentNames = { "Fragment" };

    /// <summary>
    /// The colour is used for both the item and its zoomer icon. The not-available colour is always
    /// gray, and all three icons start blank.
    /// </summary>
    static ResourceItem Resource(string name, Transform parent, float amount, Color colour)
    {
        var item = SceneKit.Add<ResourceItem>(name, parent);
        item.Amount = amount;
        item.Icon = SceneKit.Blank;
        item.IconNA = SceneKit.Blank;
        item.IconD = SceneKit.Blank;
        item.Colour = colour;
        item.ColourNA = Color.gray;
        item.Sound_MakePurchase = SceneKit.Sound("Sound_MakePurchase", item.transform);

        // The zoomer flies the icons to the HUD; it lives in the UI camera's space.
        var zoomer = SceneKit.Add<ResourceZoomer>("Zoomer_" + name, UICamera.transform);
        zoomer.gameObject.layer = SceneKit.UILayer;
        zoomer.Camera = UICamera;
        var icons = SceneKit.Holder("Icons", zoomer.transform);
        var icon = SceneKit.Add<SpriteRenderer>("Icon_" + name, icons);
        // This must follow the assignment of item.Icon above, otherwise the template icon would
        // get a null sprite.
        icon.sprite = item.Icon;
        icon.color = colour;
        icon.gameObject.layer = SceneKit.UILayer;
        // The single icon serves as the zoomer's template.
        zoomer.IconPrefab = icon.transform;
        item.Zoomer = zoomer;
        return item;
    }

    /// <summary>
    /// The params values become the threshold list, and the scope is always Total. The platform id
    /// comes from the name, for example "Merges" gives "ACHIEVEMENT_MERGES_ID".
    /// </summary>
    static Achievement Achieve(string name, Transform parent, string title, string description, GameStats.StatTypes stat, params float[] values)
    {
        var achievement = SceneKit.Add<Achievement>(name, parent);
        achievement.Title = title;
        achievement.Description = description;
        achievement.Icon = SceneKit.Blank;
        achievement.LargeIdentity = SceneKit.Blank;
        achievement.PlatformIdAndroid = "ACHIEVEMENT_" + name.ToUpperInvariant() + "_ID";
        achievement.StatType = stat;
        achievement.StatScope = GameStats.StatScopes.Total;
        achievement.Values = values;
        return achievement;
    }

    /// <summary>
    /// The bonus card is built by Up on the character's own object, and its label is "5% " plus the
    /// cue, for example "5% off tower costs".
    /// </summary>
    static RankCharacter Character(string name, Transform parent, string bonusCue, string commands)
    {
        var character = SceneKit.Add<RankCharacter>(name, parent);
        character.Name = name;
        character.Sprite = SceneKit.Blank;
        character.BonusCue = bonusCue;
        character.Bonus = Up(character.gameObject, name, "5% " + bonusCue, commands);
        return character;
    }
}
