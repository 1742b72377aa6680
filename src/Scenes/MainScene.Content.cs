/*
 * Builds and wires the main scene's content. BuildContent runs three steps in a fixed order: the
 * technology tree (tech items with costs, requirements, store product ids, laboratory items and
 * wheel prizes), then the speech canvas with its speakers, then the coordinator with the
 * tutorial's conversations and the prestige loops. BuildSpeech must come before BuildCoordinator,
 * because the coordinator copies DialogManager and Breadcrumbs and every Conv call reads the
 * speaker characters that BuildSpeech stores in static fields. WireContent runs afterwards and
 * links the built objects to Game, Tavern and the tutorial cameras and slots. The static
 * techFileId is shared by all Tech calls, so the order of those calls fixes each item's FileId.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main scene's content: the game's technology (upgrades, offers, laboratory, wheel prizes,
/// idle collect), the tutorial coordinator with its conversations, speech bubbles and the hand.
/// </summary>
public static partial class MainScene
{
    /// <summary>
    /// Values for TechItem.MaskId given to Tech. The offer rewards pass 0, which matches neither of
    /// them.
    /// </summary>
    public const int MaskUpgrades = 1;
    public const int MaskOffers = 2;

    /// <summary>
    /// Set by BuildTechnology. WireContent reads it and hands it to Game, so it is null until
    /// BuildContent has run.
    /// </summary>
    public static TechnologyGame Technology;
    /// <summary>
    /// The Scrap Collectors item. WireContent hands it to Game.Action.
    /// </summary>
    public static TechItem Tech_IdleCollect;
    /// <summary>
    /// Rewards for UIOffer (not listed in the tabs).
    /// </summary>
    public static TechItem[] OfferRewards;
    /// <summary>
    /// These three are created by BuildSpeech and BuildCoordinator and are read again in
    /// WireContent.
    /// </summary>
    public static Coordinator Coordinator;
    public static DialogManager DialogManager;
    public static Breadcrumbs Breadcrumbs;

    /// <summary>
    /// Each Tech call takes the current character and then advances it, starting from 'A'. Crate
    /// Drop gets 'A' and Scrap Collectors 'B'. Inserting or moving a Tech call therefore changes
    /// the FileId of every item made after it. Laboratory items and wheel prizes do not use it.
    /// </summary>
    static char techFileId;
    /// <summary>
    /// Created in BuildSpeech. Conv reads all three: command lines go to speakInternal, which has
    /// no bubble template.
    /// </summary>
    static DCharacter speakInternal;
    static DCharacter speakGuide;
    static DCharacter speakBarkeep;

    /// <summary>
    /// The order is required: BuildCoordinator reads DialogManager, Breadcrumbs and the speakers,
    /// which BuildSpeech sets.
    /// </summary>
    static partial void BuildContent()
    {
        BuildTechnology();
        BuildSpeech();
        BuildCoordinator();
    }

    /// <summary>
    /// Expects BuildContent to have filled the static fields, and Tavern to already hold its
    /// Technology, which becomes this tree's Inherit.
    /// </summary>
    static partial void WireContent()
    {
        Technology.Game = Game;
        Technology.Inherit = Tavern.Technology;
        Game.Technology = Technology;
        Game.Coordinator = Coordinator;
        Game.Action.Tech_IdleCollect = Tech_IdleCollect;
        Coordinator.Game = Game;
        Coordinator.Tutorial.S0Cam0 = TutorialCameras[0];
        Coordinator.Tutorial.S0Cam1 = TutorialCameras[1];
        Coordinator.Tutorial.S0Cam2 = TutorialCameras[2];
        Coordinator.Tutorial.Slots0 = TutorialSlots0;
        Coordinator.Tutorial.Slots1 = TutorialSlots1;
    }

    static void BuildTechnology()
    {
        // The technology object sits under Game, and every tech item, laboratory item and prize is
        // a child of it.
        Technology = SceneKit.Add<TechnologyGame>("Technology", Game.transform);
        Technology.DefaultUpgrades = new Upgrade[0];
        // Reset here so that every build numbers the items from 'A' again.
        techFileId = 'A';

        // Upgrades tab. The first crate drop is free: the tutorial has the player buy it.
        var crateDrop = Tech("CrateDrop", MaskUpgrades, "Crate Drop", "Crates drop into free slots by themselves.", "BoxInterval-=1", 8, Currency.Standard, 500, 4);
        // Level 0 gets its own upgrade on a child object, which sets the interval to 12. All other
        // levels share the item's upgrade, which lowers the interval by 1.
        var first = Up(SceneKit.Go("First", crateDrop.transform), "Crate Drop", "A crate every 12 seconds.", "BoxInterval=12");
        crateDrop.Levels[0].Upgrade = first;
        // Only level 0's cost is replaced. The later levels keep Tech's Standard ResourceSet and
        // have only their amounts changed below.
        crateDrop.Levels[0].Cost = new ResourceSet(Currency.Free, 0);
        for (int i = 1; i < crateDrop.MaxLevels; i++)
        {
            // Level 1 costs 500, level 2 costs 500 x 4 = 2000, and level 7 costs 500 x 4^6 =
            // 2,048,000.
            crateDrop.Levels[i].Cost.Amount = 500 * Mathf.Pow(4, i - 1);
        }
        // Default is taken again after the cost edits, so it carries the final values of the last
        // level.
        crateDrop.Default = crateDrop.Levels[crateDrop.MaxLevels - 1];
        Tech_IdleCollect = Tech("IdleCollect", MaskUpgrades, "Scrap Collectors", "Collect scraps while you are away: 30 more minutes.", "IdleCollectDuration+=30", 8, Currency.Standard, 2000, 5);
        // The next three items take Crate Drop as parent with tower id 0. Auto Merge has no parent
        // and tower id 3, and the two prestige items further down pass prestige id 1.
        Require(Tech("CrateLevel", MaskUpgrades, "Better Crates", "Crates can hold higher level towers.", "BoxTowerLevel+=1", 5, Currency.Premium, 10, 2), crateDrop, 0);
        Require(Tech("DoubleCrates", MaskUpgrades, "Double Crates", "A chance that two crates drop at once.", "DoubleCrateChance+=0.1", 5, Currency.Premium, 5, 2), crateDrop, 0);
        Require(Tech("CrateSwipe", MaskUpgrades, "Crate Swipe", "Swipe over crates to open many at once.", "CrateOpenDragCount=10", 1, Currency.Premium, 15, 1), crateDrop, 0);
        Require(Tech("AutoMerge", MaskUpgrades, "Auto Merge", "After a merge, matching towers merge by themselves.", "AutoMergeCount+=1", 3, Currency.Premium, 20, 2.5f), null, 3);
        // Costs grow geometrically and are rounded to cents. For Scrap Income, 5 x 1.8^2 = 16.2
        // and 5 x 1.8^3 = 29.16.
        Tech("Income", MaskUpgrades, "Scrap Income", "All towers earn 25% more scraps.", "StandardIncomeFactor*=1.25", 10, Currency.Premium, 5, 1.8f);
        Tech("TowerDiscount", MaskUpgrades, "Tower Discount", "Towers cost 10% less.", "TowerCostFactor*=0.9", 5, Currency.Premium, 10, 2);
        Tech("GemDiscount", MaskUpgrades, "Gem Discount", "Everything bought with gems costs 10% less.", "PremiumCostFactor*=0.9", 3, Currency.Premium, 25, 3);
        Tech("DailyGems", MaskUpgrades, "Daily Gems", "Two more gems every day.", "PremiumPerDay+=2", 5, Currency.Premium, 10, 2);
        Tech("CrateGems", MaskUpgrades, "Gem Crates", "A better chance of a gem in each crate.", "CrateDiamondChance+=0.01", 5, Currency.Premium, 8, 2);
        Tech("Phoenix", MaskUpgrades, "Phoenix Lure", "The phoenix flies by more often.", "PhoenixChance+=0.05", 4, Currency.Premium, 8, 2);
        Tech("WheelTime", MaskUpgrades, "Longer Spins", "Wheel prizes last 10 minutes longer.", "WheelDurationModifier+=600", 3, Currency.Premium, 10, 2);
        Tech("BannerBonus", MaskUpgrades, "Banner Bonus", "More income while the banner shows.", "BannerAdvertFactor+=0.1", 3, Currency.Premium, 10, 2);
        Tech("AlchemyPower", MaskUpgrades, "Alchemy Power", "Melting gems gives 20% larger bonuses.", "AlchemyPower*=1.2", 3, Currency.Premium, 20, 2);
        Require(Tech("PrestigeGems", MaskUpgrades, "Prestige Gems", "Prestige pays 20% more gems.", "PrestigeDiamondFactor*=1.2", 5, Currency.Premium, 20, 2), null, 0, 1);
        Require(Tech("HeadStart", MaskUpgrades, "Head Start", "Start each round with 5000 more scraps.", "StartingScrap+=5000", 5, Currency.Premium, 10, 2), null, 0, 1);

        // Offers tab: store products, gem offers and links.
        Store(Tech("GemsSmall", MaskOffers, "Pouch of Gems", "100 gems.", "", 1000, Currency.IAP, 0.99f, 1, "Resource2+=100"), "gems_small");
        var gemsMedium = Store(Tech("GemsMedium", MaskOffers, "Bag of Gems", "550 gems.", "", 1000, Currency.IAP, 4.99f, 1, "Resource2+=550"), "gems_medium");
        // The loop runs once, since the item has one level. Default is taken again afterwards so
        // that it also holds the bonus schedule.
        for (int i = 0; i < gemsMedium.Levels.Length; i++)
        {
            gemsMedium.Levels[i].Bonus = new TechItem.LevelData.BonusSchedule { Factor = 1.5f, IntervalDays = 3, DurationHours = 24 };
        }
        gemsMedium.Default = gemsMedium.Levels[0];
        Store(Tech("GemsLarge", MaskOffers, "Chest of Gems", "1200 gems.", "", 1000, Currency.IAP, 9.99f, 1, "Resource2+=1200"), "gems_large");
        Store(Tech("DoubleIncome", MaskOffers, "Double Income", "All towers earn twice the scraps, forever.", "StandardIncomeFactor*=2", 1, Currency.IAP, 4.99f, 1), "income_double");
        Tech("ScrapPack", MaskOffers, "Scrap Pack", "20000 scraps.", "", 1000, Currency.Premium, 10, 1, "Resource1+=20000");
        // One-level items paid in the link currencies with a cost of 1, hidden once bought.
        Tech("Like", MaskOffers, "Like Us", "5 gems and a new code.", "UnlockedCodes+=1", 1, Currency.Facebook, 1, 1, "Resource2+=5").HideWhenMaxed = true;
        Tech("Follow", MaskOffers, "Follow Us", "5 gems and a new code.", "UnlockedCodes+=1", 1, Currency.Twitter, 1, 1, "Resource2+=5").HideWhenMaxed = true;
        Tech("Rate", MaskOffers, "Rate the Game", "5 gems and a new code.", "UnlockedCodes+=1", 1, Currency.Review, 1, 1, "Resource2+=5").HideWhenMaxed = true;
        Tech("MoreGames", MaskOffers, "More Games", "5 gems and a new code.", "UnlockedCodes+=1", 1, Currency.MoreGames, 1, 1, "Resource2+=5").HideWhenMaxed = true;

        // Rewards of the timed offer (UIOffer), in no tab.
        OfferRewards = new TechItem[]
        {
            Tech("OfferGems", 0, "Gem Gift", "10 gems.", "", 1000, Currency.Free, 0, 1, "Resource2+=10"),
            Tech("OfferScraps", 0, "Scrap Gift", "10000 scraps.", "", 1000, Currency.Free, 0, 1, "Resource1+=10000"),
        };

        // The laboratory: a factor of 1 + x multiplies income by it, divides tower costs and the
        // crate interval by it.
        var lab = SceneKit.Go("Laboratory", Technology.transform);
        // Each laboratory item gets its own child object, named after it, that holds its Upgrade.
        // These items have no FileId and no cost.
        Technology.Laboratory.Items = new TechGLab.LaboratoryItem[]
        {
            Lab(lab, "Income", "Scrap income +{Value}%", "StandardIncomeFactor*=2"),
            Lab(lab, "Tower Costs", "Towers cost {Value}% less", "TowerCostFactor/=2"),
            Lab(lab, "Crate Speed", "Crates drop {Value}% faster", "BoxInterval/=2"),
        };

        // The wheel's prizes: a negative duration is an instant prize.
        var wheel = SceneKit.Go("Wheel", Technology.transform);
        // A prize's object name is title plus effect, which keeps the two Income and the two Gems
        // prizes apart. Timed prizes carry commands, and instant prizes (duration -1) carry only
        // impulse commands.
        Technology.RouletteItems = new RouletteItem[]
        {
            Prize(wheel, "Income", "x2", "Double scrap income", 1800, "StandardIncomeFactor*=2", ""),
            Prize(wheel, "Gems", "+5", "5 gems", -1, "", "Resource2+=5"),
            Prize(wheel, "Crates", "x2", "Crates drop twice as fast", 1800, "BoxInterval*=0.5", ""),
            Prize(wheel, "Crate Level", "+1", "Better towers in crates", 1800, "BoxTowerLevel+=1", ""),
            Prize(wheel, "Scraps", "+10K", "10000 scraps", -1, "", "Resource1+=10000"),
            Prize(wheel, "Double Crates", "50%", "Half the crates come in pairs", 1800, "DoubleCrateChance+=0.5", ""),
            Prize(wheel, "Income", "x3", "Triple scrap income", 600, "StandardIncomeFactor*=3", ""),
            Prize(wheel, "Gems", "+15", "15 gems", -1, "", "Resource2+=15"),
        };
    }

    /// <summary>
    /// A tech item under Technology with one upgrade for all levels; level i costs cost x growth^i.
    /// </summary>
    static TechItem Tech(string name, int mask, string title, string description, string commands, int levels, Currency currency, float cost, float growth, string impulse = "")
    {
        // The FileId is read and then incremented, so each call consumes exactly one character.
        var item = NewTech(Technology.transform, name, techFileId++, mask, levels, title, description, commands, impulse);
        for (int i = 0; i < item.Levels.Length; i++)
        {
            // Example: cost 0.99 with growth 1 gives 0.99 x 100 = 99, which rounds to 99 and
            // becomes 0.99 again. Rounding to cents keeps growth factors such as 1.8 from leaving
            // long fractions.
            item.Levels[i].Cost = new ResourceSet(currency, Mathf.Round(cost * Mathf.Pow(growth, i) * 100f) / 100f);
        }
        // Default is the last level. For a 1000-level item this is level 0, its only level.
        item.Default = item.Levels[item.Levels.Length - 1];
        return item;
    }

    /// <summary>
    /// A tech item under parent with one upgrade for all levels, without costs and Default (the
    /// caller's).
    /// </summary>
    static TechItem NewTech(Transform parent, string name, char fileId, int mask, int levels, string title, string description, string commands, string impulse = "")
    {
        var item = SceneKit.Add<TechItem>(name, parent);
        item.FileId = fileId;
        item.MaskId = mask;
        item.MaxLevels = levels;
        // A single Upgrade component on the item's own object, shared by every level.
        var upgrade = Up(item.gameObject, title, description, commands, impulse);
        // Repeatable items (store packs, gifts) share one level.
        item.Levels = new TechItem.LevelData[levels >= 1000 ? 1 : levels];
        for (int i = 0; i < item.Levels.Length; i++)
        {
            item.Levels[i] = new TechItem.LevelData { Name = title, Description = description, Icon = SceneKit.Blank, Upgrade = upgrade };
        }
        return item;
    }

    static void Require(TechItem item, TechItem parent, int towerId, int prestigeId = 0)
    {
        for (int i = 0; i < item.Levels.Length; i++)
        {
            // Every level gets the same parent, tower id and prestige id.
            item.Levels[i].Requirements = new TechItem.RequirementData { Parent = parent, TowerId = towerId, PrestiegeId = prestigeId };
        }
        // Must run after Tech, which has already set Default. Default is given level 0's
        // requirements so it matches the levels.
        item.Default.Requirements = item.Levels[0].Requirements;
    }

    /// <summary>
    /// Returns the item so the result can be kept in a variable, as with the medium gem pack.
    /// </summary>
    static TechItem Store(TechItem item, string productId)
    {
        for (int i = 0; i < item.Levels.Length; i++)
        {
            item.Levels[i].IAP.ProductId = productId;
        }
        // Default is set as well as the levels, so it also carries the product id.
        item.Default.IAP.ProductId = productId;
        return item;
    }

    /// <summary>
    /// Adds an Upgrade component to the given object. Each call adds another component, so an
    /// object passed twice would hold two upgrades.
    /// </summary>
    static Upgrade Up(GameObject go, string name, string description, string commands, string impulse = "")
    {
        var upgrade = go.AddComponent<Upgrade>();
        upgrade.Name = name;
        upgrade.Description = description;
        upgrade.Icon = SceneKit.Blank;
        upgrade.Commands = commands;
        // Many store and gift items pass empty commands and put their whole effect here instead.
        upgrade.ImpulseCommands = impulse;
        return upgrade;
    }

    static TechGLab.LaboratoryItem Lab(GameObject parent, string name, string description, string commands)
    {
        return new TechGLab.LaboratoryItem
        {
            Name = name,
            Description = description,
            Upgrade = Up(SceneKit.Go(name, parent.transform), name, description, commands),
        };
    }

    static RouletteItem Prize(GameObject parent, string title, string effect, string description, float duration, string commands, string impulse)
    {
        // The prize's Upgrade is added to this same object.
        var prize = SceneKit.Add<RouletteItem>(title + " " + effect, parent.transform);
        prize.Title = title;
        prize.Effect = effect;
        prize.Description = description;
        prize.BaseDuration = duration;
        prize.Icon = SceneKit.Blank;
        prize.Upgrade = Up(prize.gameObject, title, description, commands, impulse);
        return prize;
    }

    /// <summary>
    /// The speech canvas: bubbles (DialogManager), their templates, and the tutorial hand.
    /// </summary>
    static void BuildSpeech()
    {
        var canvas = SceneKit.Canvas("SpeechCanvas", null, UICamera, 50);
        var canvasT = canvas.transform;

        DialogManager = SceneKit.Add<DialogManager>("Dialogs", canvasT);
        DialogManager.Container = SceneKit.Stretch("Bubbles", canvasT);
        // Side -1 puts the portrait on the left and side 1 puts it on the right. The guide uses
        // the first template and the barkeep the second.
        var guideBubble = Bubble(-1);
        var barkeepBubble = Bubble(1);
        DialogManager.Templates = new SpeechBubble[] { guideBubble, barkeepBubble };

        // The internal speaker has no template. Conv assigns it every line that starts with "/".
        speakInternal = Speaker("Command", null);
        speakGuide = Speaker("Commander", guideBubble);
        speakBarkeep = Speaker("Barkeep", barkeepBubble);

        // Kept inactive. It serves as the template that Breadcrumbs receives as HandPrefab.
        var hand = SceneKit.Box("Hand", canvasT, 0, 0, 160, 160);
        hand.gameObject.SetActive(false);
        var pointer = hand.gameObject.AddComponent<HandPointer>();
        pointer.HandSprite = SceneKit.Picture("Sprite", SceneKit.Stretch("Pivot", hand));
        pointer.HandSprite.raycastTarget = false;

        Breadcrumbs = SceneKit.Add<Breadcrumbs>("Breadcrumbs", canvasT);
        Breadcrumbs.HandPrefab = pointer;
    }

    /// <summary>
    /// A bubble template (in the prefabs holder) above the tab bar, the portrait on the left (side
    /// -1) or right (1); tapping it closes the line.
    /// </summary>
    static SpeechBubble Bubble(float side)
    {
        // The template is a 900 x 240 image under Prefabs, 600 below the centre.
        var rt = SceneKit.Image("Speech", Prefabs, 0, -600, 900, 240, true).rectTransform;
        var bubble = rt.gameObject.AddComponent<SpeechBubble>();
        // For side -1, the portrait (160 wide) is centred at -360 and covers -440 to -280. The
        // 680-wide text boxes are centred at +90 and cover -250 to 430, so the two never overlap.
        // Side 1 mirrors this.
        bubble.IMG_Portrait = SceneKit.Picture("Portrait", SceneKit.Box("PortraitBox", rt, 360 * side, 0, 160, 160));
        bubble.IMG_Portrait.raycastTarget = false;
        bubble.TXT_Name = Tmp("Name", SceneKit.Box("NameBox", rt, -90 * side, 80, 680, 60));
        bubble.TXT_Text = Tmp("Text", SceneKit.Box("TextBox", rt, -90 * side, -30, 680, 160));
        return bubble;
    }

    static TMP_Text Tmp(string name, Transform parent)
    {
        // The text fills its box and is not a raycast target, so taps on it reach the bubble.
        var text = SceneKit.Stretch(name, parent).gameObject.AddComponent<TextMeshProUGUI>();
        text.raycastTarget = false;
        return text;
    }

    static DCharacter Speaker(string name, SpeechBubble template)
    {
        // Made at run time rather than loaded as an asset. The object's name and its Name field
        // hold the same string.
        var character = ScriptableObject.CreateInstance<DCharacter>();
        character.name = name;
        character.Name = name;
        character.Portrait = SceneKit.Blank;
        character.DefaultTemplate = template;
        return character;
    }

    /// <summary>
    /// A conversation: each line is spoken by the speaker, except lines starting with "/", which
    /// are commands and waits (the internal character's lines).
    /// </summary>
    static Conversation Conv(string name, DCharacter speaker, params string[] lines)
    {
        var data = new ConversationData();
        data.Instances = new ConversationData.Instance[lines.Length];
        for (int i = 0; i < lines.Length; i++)
        {
            // Example: "/tapentity EBox" becomes the text "tapentity EBox", spoken by
            // speakInternal. Every other line is kept whole and goes to the given speaker.
            bool command = lines[i].StartsWith("/");
            data.Instances[i] = new ConversationData.Instance
            {
                Character = new ConversationData.Speaker { Character = command ? speakInternal : speaker },
                Text = command ? lines[i].Substring(1) : lines[i],
            };
        }
        var conversation = ScriptableObject.CreateInstance<Conversation>();
        conversation.name = name;
        // Each conversation has exactly one variant.
        conversation.Variants = new ConversationData[] { data };
        return conversation;
    }

    static CONV_Loop Loop(string name, Conversation gameStart, Conversation tavernVisit, Conversation prestigeBegin, Conversation prestigeEnd, params CONV_Loop.Trigger[] triggers)
    {
        // Any conversation may be null. Loop0 passes null for GameStart, TavernVisit and
        // PrestigeEnd.
        var loop = ScriptableObject.CreateInstance<CONV_Loop>();
        loop.name = name;
        loop.GameStart = gameStart;
        loop.TavernVisit = tavernVisit;
        loop.PrestigeBegin = prestigeBegin;
        loop.PrestigeEnd = prestigeEnd;
        loop.Triggers = triggers;
        return loop;
    }

    static CONV_Loop.Trigger Trigger(float towerLevel, Conversation conversation)
    {
        // The tower level here is compared the same way as the levels in the loop comment below,
        // so castle levels start at 19.
        return new CONV_Loop.Trigger { RequiredTower = towerLevel, Conversation = conversation };
    }

    static void BuildCoordinator()
    {
        // Like Technology, the coordinator is placed under Game.
        Coordinator = SceneKit.Add<Coordinator>("Coordinator", Game.transform);
        var coordT = Coordinator.transform;
        Coordinator.Breadcrumbs = Breadcrumbs;
        Coordinator.DialogManager = DialogManager;
        Coordinator.References.Internal = speakInternal;
        Coordinator.References.Sound_TowerPopIn = SceneKit.Sound("Sound_TowerPopIn", coordT);
        Coordinator.References.Sound_CamZoom = SceneKit.Sound("Sound_CamZoom", coordT);
        // No tech item requires a dynamic state; the counter holds the triggers passed this loop.
        Coordinator.DynamicStateNames = new string[0];
        // The counter's name must match the "ConvTriggers" described in the loop comment below.
        Coordinator.DynamicCounters = new string[] { "ConvTriggers" };

        // The tutorial. Non-skippable conversations keep their last line up until the step's
        // condition is met.
        var g = speakGuide;
        // Each conversation's "/" lines carry the step's command, for example the UI element or
        // tech item the hand should point at.
        Coordinator.Tutorial.Speech = new Coordinator.TutorialData.SpeechData
        {
            Introduction = Conv("Introduction", g, "Welcome, commander! The enemy is coming and our defences are empty.", "/tapentity EBox", "A supply crate has landed. Tap it to open it!"),
            OpenBox = Conv("OpenBox", g, "/tapcancel", "A tower! It shoots the enemies on the road and earns us scraps."),
            BuyTower0 = Conv("BuyTower0", g, "One tower will not hold them. Let's build more.", "/tapui Shop", "Open the shop."),
            BuyTower1 = Conv("BuyTower1", g, "/tapshop 0", "Buy a tower with your scraps."),
            BuyTower2 = Conv("BuyTower2", g, "/tapui ShopClose", "Well done! Now close the shop."),
            Merge = Conv("Merge", g, "/dragentity ETower 0", "Two towers of the same kind merge into a stronger one. Drag one onto the other!"),
            PreTech = Conv("PreTech", g, "/tapcancel", "Great merge! Stronger towers earn more scraps.", "Opening crates by hand is slow. Let's fix that."),
            OpenTech = Conv("OpenTech", g, "/tapui Tech", "Open the upgrades."),
            BuyDrop = Conv("BuyDrop", g, "/taptech CrateDrop", "Buy Crate Drop: crates will fall from the sky by themselves."),
            CloseTech = Conv("CloseTech", g, "/tapui TechClose", "Crates now drop on their own. Close the upgrades."),
            TechCongrats = Conv("TechCongrats", g, "Upgrades last forever. Come back when you have more gems."),
            OpenRank = Conv("OpenRank", g, "/tapui RankBtn", "You ranked up! Tap your rank to pick a bonus."),
            SpendXP = Conv("SpendXP", g, "/tapcancel", "Every rank lets you pick one bonus card. Choose one!"),
            CloseRank = Conv("CloseRank", g, "Good choice! Bonuses stay with you. Close the rank page to carry on."),
            ToStage0 = Conv("ToStage0", g, "A new stage! Our best towers move up here.", "/tapui StagePrev", "Go back to the first stage with the arrow: new towers start there.", "/tapcancel"),
            TavernFinished = Conv("TavernFinished", speakBarkeep, "Every shield is taken. The tavern is complete!", "Thank you for playing, commander.", "/endgamedlg"),
            TavernFinishedReturn = Conv("TavernFinishedReturn", speakBarkeep, "Welcome back! The tavern is still full.", "/endgamereturndlg"),
        };

        // One loop per prestige count; triggers fire as the tower level (castle levels count
        // from 19) rises, after the tutorial's reach. The "ConvTriggers" counter runs on across
        // prestiges, so a later loop lists the earlier loops' triggers first.
        var firstLoop = new CONV_Loop.Trigger[]
        {
            Trigger(8, Conv("Trigger0_8", g, "Our towers grow strong! Keep merging to reach the castle.")),
            Trigger(13, Conv("Trigger0_13", g, "Gems buy upgrades that last forever. Have a look at the upgrades.")),
            Trigger(19, Conv("Trigger0_19", g, "The castle stands! Merge your best towers to level it up.")),
            Trigger(22, Conv("Trigger0_22", g, "The castle is strong enough. Prestige to earn gems and start again stronger!")),
        };
        // Used only by Loop1, which is the first loop that has a tavern visit.
        var tavernFirst = Conv("TavernVisit", speakBarkeep, "Welcome to the tavern, commander!", "/taptavern 0", "Buy the bar to open for business.", "/tavernbuild", "/tapcancel", "Cheers! Patrons on the stools pay souls every minute.");
        // Loop1 repeats Loop0's four trigger entries before adding its own level-19 trigger, so
        // its list lines up with the counter's running count. Loop2 passes no triggers, so it gets
        // an empty array.
        Coordinator.Loops = new CONV_Loop[]
        {
            Loop("Loop0", null, null,
                Conv("PrestigeBegin0", g, "Time to ascend! Our scraps turn into gems.", "The towers will be rebuilt, stronger than before."),
                null,
                firstLoop),
            Loop("Loop1",
                Conv("GameStart1", g, "Welcome back, commander!"),
                tavernFirst,
                Conv("PrestigeBegin1", g, "Ascending again! More gems this time."),
                Conv("PrestigeEnd1", g, "A new round begins. Your gems and upgrades remain.", "/tapui NavTavern", "The tavern is open now: visit it from the map."),
                firstLoop[0], firstLoop[1], firstLoop[2], firstLoop[3],
                Trigger(19, Conv("Trigger1_19", g, "The castle again! Each prestige needs one more castle level."))),
            Loop("Loop2",
                Conv("GameStart2", g, "Welcome back, commander!"),
                Conv("TavernVisit2", speakBarkeep, "Back again! The regulars missed you."),
                Conv("PrestigeBegin2", g, "Another ascension! The enemy grows tired."),
                Conv("PrestigeEnd2", g, "Round three! Spend your souls in the tavern.")),
        };
    }
}
