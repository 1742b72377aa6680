/*
 * Builds the game's 3D worlds in code: Earth with four stages 60 units apart along x, and the
 * tavern placed at TavernOrigin. BuildWorld makes each stage through NewStage and gives it slots,
 * tower types, enemies and a schedule through the helpers below. It then puts the stages into
 * Earth.Stages by id and builds the birds and the three passages between neighbouring stages
 * before calling BuildTavernWorld. The stage cameras and bird paths are filled as the stages are
 * made, so their indexes equal stage ids. Prefab roots are built under Prefabs and handed to
 * spawners and schedules. WireWorld later connects Earth, Tavern and the actions to Game and the
 * UI.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main scene's worlds: Earth with its four stages (towers, slots, schedules, enemies, paths,
/// birds, merchant, stage transition, cameras) and the tavern world with its technology; the touch
/// reader on the Game object.
/// </summary>
public static partial class MainScene
{
    public static WEarth Earth;
    public static WTavern Tavern;
    /// <summary>
    /// Each Earth stage's own camera (index = stage id).
    /// </summary>
    public static Camera[] StageCameras;
    /// <summary>
    /// S0Cam0, S0Cam1, S0Cam2: stage 0's views from close to wide (S0Cam2 is stage 0's camera).
    /// </summary>
    public static Camera[] TutorialCameras;
    public static ESlot[] TutorialSlots0, TutorialSlots1;
    /// <summary>
    /// The tavern camera that UITavPrestige points at a shield.
    /// </summary>
    public static Camera ShieldCamera;
    public static GameActions GameActions;

    /// <summary>
    /// Where the additive tavern scene sits, far from the Earth stages.
    /// </summary>
    public static readonly Vector3 TavernOrigin = new Vector3(0, 0, 500);

    static partial void BuildWorld()
    {
        // The touch reader and the actions it drives sit on the Game object, active in both worlds.
        GameActions = Game.gameObject.AddComponent<GameActions>();
        Game.gameObject.AddComponent<Common.InteractionInput>();

        Earth = SceneKit.Add<WEarth>("Earth");
        var earthT = Earth.transform;
        Earth.Sound_WooshIn = SceneKit.Sound("Sound_WooshIn", earthT);
        Earth.Sound_WooshOut = SceneKit.Sound("Sound_WooshOut", earthT);
        // NewStage fills this array at each stage's id, and the bird paths the same way. Both have
        // room for exactly four stages.
        StageCameras = new Camera[4];
        var birdPaths = new Pathing[4];

        // Stage 0: slots, crates, enemies walking in along a path.
        var s0 = NewStage<SSlotted>(0, new Color(0.8f, 0.7f, 0.5f), birdPaths);
        // S0Cam0 and S0Cam1 sit lower and closer than the stage camera NewStage made (15 up, 12
        // back). That stage camera becomes the third, widest entry and is renamed to match.
        var cams = new Camera[]
        {
            SceneKit.Cam("S0Cam0", s0.transform, new Vector3(0, 11, -14.5f), new Vector3(0, 0, -2.6f)),
            SceneKit.Cam("S0Cam1", s0.transform, new Vector3(0, 13, -14), new Vector3(0, 0, -1.3f)),
            s0.Camera,
        };
        s0.Camera.name = "S0Cam2";
        TutorialCameras = cams;
        // Slots come back front row first, four to a row. GetRange(4, 4) is therefore the second
        // row (slots 4 to 7) and GetRange(8, 4) the third (8 to 11).
        var slots = Slots(s0, 12);
        TutorialSlots0 = slots.GetRange(4, 4).ToArray();
        TutorialSlots1 = slots.GetRange(8, 4).ToArray();
        // Stage 0 takes tower ids 0 to 5, stage 1 takes 6 to 11 and stage 2 takes 12 to 17. Stage
        // 3 gets no towers.
        Towers(s0, 0);
        var sched0 = SceneKit.Add<SchedDamageBased>("Schedule", s0.transform);
        sched0.BoneRenderer = sched0.gameObject.AddComponent<BoneRenderer>();
        sched0.Enemies = new Enemy[6];
        for (int i = 0; i < 6; i++)
        {
            var enemy = SceneKit.Add<Enemy>("Enemy" + (i + 1), Prefabs);
            // HP grows fourfold per enemy as 3 x 4^i: 3, 12, 48, 192, 768 and 3072. EnemyBody pays
            // the same amount as income. Sizes grow from 0.6 to 1.35 in steps of 0.15.
            EnemyBody(enemy, 3f * Mathf.Pow(4, i), 1f, 0.6f + 0.15f * i);
            sched0.Enemies[i] = enemy;
        }
        // Enemies come from z = 24 toward z = 8, the back plane's depth, through a point half a
        // unit to the side.
        sched0.Pathing = SceneKit.Path("EnemyPath", s0.transform, false, new Vector3(0, 0, 24), new Vector3(0.5f, 0, 16), new Vector3(0, 0, 8));
        // Enemies is set before Schedule is called, and Schedule only replaces it while it is
        // still null.
        Schedule(s0, sched0);

        s0.BoxSpawner = SceneKit.Add<BoxSpawner>("BoxSpawner", s0.transform);
        s0.BoxSpawner.Sound_Spawn = SceneKit.Sound("Sound_Spawn", s0.BoxSpawner.transform);
        var box = SceneKit.Add<EBox>("Crate", Prefabs);
        var boxT = box.transform;
        box.Shadow = SceneKit.Add<SpriteRenderer>("Shadow", boxT);
        box.Shadow.sprite = SceneKit.Blank;
        box.StaticMesh = SceneKit.Body("Static", boxT);
        box.StaticMesh.transform.localPosition = new Vector3(0, 0.5f, 0);
        box.DynamicMesh = SceneKit.Add<Animator>("Dynamic", boxT);
        SceneKit.Block("Body", box.DynamicMesh.transform, new Vector3(0, 0.5f, 0), Vector3.one);
        // new Material copies BlankMaterial, so changes to the crate's door leave the shared
        // material untouched.
        box.DoorMaterial = new Material(SceneKit.BlankMaterial);
        box.Sound_Open = SceneKit.Sound("Sound_Open", boxT);
        // The tap box is 1.4 by 1 by 1.4 around the 1-unit body, reaching 0.2 past it on each
        // side.
        box.TapColliders = new Collider[] { SceneKit.Collider(box.gameObject, new Vector3(0, 0.5f, 0), new Vector3(1.4f, 1f, 1.4f)) };
        s0.BoxSpawner.BoxPrefab = box;

        var merchant = SceneKit.Add<EMerchant>("Merchant", s0.transform);
        merchant.transform.localPosition = new Vector3(4.5f, 0, 5.5f);
        SceneKit.Block("Body", merchant.transform, new Vector3(0, 0.75f, 0), new Vector3(1f, 1.5f, 1f));
        merchant.Sound_Tap = SceneKit.Sound("Sound_Tap", merchant.transform);
        merchant.TapColliders = new Collider[] { SceneKit.Collider(merchant.gameObject, new Vector3(0, 0.75f, 0), new Vector3(1.4f, 1.6f, 1.4f)) };
        // The merchant is added to stage 0's Entities alongside its slots.
        s0.Entities.Add(merchant);

        // Stage 1: slots, elephants walking across at intervals.
        var s1 = NewStage<SSlotted>(1, new Color(0.6f, 0.8f, 0.5f), birdPaths);
        Slots(s1, 12);
        Towers(s1, 6);
        var sched1 = SceneKit.Add<SchedIntervalBased>("Schedule", s1.transform);
        var elephant = SceneKit.Add<EElephant>("Elephant", Prefabs);
        // The elephant's 100 HP is also its income. Its two riders sit on its back at z = 0.5 and
        // -0.5, one ahead and one behind.
        EnemyBody(elephant, 100f, 1.5f, 1.6f);
        elephant.Enemies = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            elephant.Enemies[i] = SceneKit.Block("Rider" + i, elephant.transform, new Vector3(0, 1.9f, 0.5f - i), Vector3.one * 0.5f).gameObject;
        }
        sched1.ElephantPrefabs = new EElephant[] { elephant };
        // The path crosses sideways from x = -16 to 16, past both ends of the 14-wide ground
        // block.
        sched1.Pathing = SceneKit.Path("ElephantPath", s1.transform, false, new Vector3(-16, 0, 9), new Vector3(0, 0, 10), new Vector3(16, 0, 9));
        // No Enemies are set on this schedule, so Schedule gives it an empty array if the field is
        // still null.
        Schedule(s1, sched1);

        // Stage 2: the globe; the vehicles drive on a sphere, the mech of the OrcMech scene fires at
        // them.
        var s2 = NewStage<SGlobe>(2, new Color(0.5f, 0.6f, 0.9f), birdPaths);
        // The globe's centre is 10 below the stage, and a radius-10 sphere collider and a 20-unit
        // body match that size. Its top therefore sits at y = 0, like the other stages' ground
        // tops, and NewStage adds no ground block for SGlobe.
        var globe = SceneKit.Put(SceneKit.Go("Globe", s2.transform).transform, 0, -10, 0);
        SceneKit.Block("Body", globe, Vector3.zero, Vector3.one * 20);
        var sphere = globe.gameObject.AddComponent<SphereCollider>();
        sphere.radius = 10;
        s2.SphereCollider = sphere;
        s2.Terrain = globe;
        s2.Strips = new SGStripGen[0];
        s2.NameOverrides = new string[0];
        s2.SkyGradient = new Gradient();
        // The sky runs from this stage's own sky colour at 0 to dark red at 1. The single alpha
        // key keeps it opaque throughout.
        s2.SkyGradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(new Color(0.5f, 0.6f, 0.9f), 0f), new GradientColorKey(new Color(0.6f, 0.2f, 0.2f), 1f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f) });
        s2.ExplosionPrefab = SceneKit.Block("Explosion", Prefabs, Vector3.zero, Vector3.one * 1.5f);
        s2.ExplosionPoints = new Transform[3];
        // Points lie at x = -2, 0 and 2, and i % 2 alternates z between 1, 2 and 1.
        for (int i = 0; i < 3; i++)
        {
            s2.ExplosionPoints[i] = SceneKit.Put(SceneKit.Go("ExplosionPoint" + i, s2.transform).transform, -2f + 2f * i, 0, 1f + (i % 2));
        }
        s2.Sound_Explosion = SceneKit.Sound("Sound_Explosion", s2.transform);
        // A unit box scaled to 10 by 4 by 7 and centred at z = 1. Its collider is disabled, so it
        // takes part in neither raycasts nor physics contacts.
        var area = SceneKit.Collider(SceneKit.Go("PlacementArea", s2.transform), Vector3.zero, Vector3.one);
        area.enabled = false;
        area.transform.localPosition = new Vector3(0, 0, 1);
        area.transform.localScale = new Vector3(10, 4, 7);
        s2.ValidPlacementArea = area;
        Towers(s2, 12);
        Schedule(s2, SceneKit.Add<SchedBoss>("Schedule", s2.transform));

        // Stage 3: the castle of the S4_Castle scene, paying per attack; its dragon hatches from the
        // egg and flies a loop.
        var s3 = NewStage<SCastle>(3, new Color(0.4f, 0.4f, 0.6f), birdPaths);
        // This replaces NewStage's camera placement: 10 up and 14 back, looking at a point 3 above
        // the stage's centre.
        s3.Camera.transform.localPosition = new Vector3(0, 10, -14);
        s3.Camera.transform.LookAt(s3.transform.TransformPoint(new Vector3(0, 3, 0)));
        s3.NonGlobe = SceneKit.Go("NonGlobe", s3.transform).transform;
        s3.Dragon = SceneKit.Add<EDragon>("Dragon", s3.transform);
        s3.Dragon.Animator = s3.Dragon.gameObject.AddComponent<Animator>();
        SceneKit.Block("Body", s3.Dragon.transform, Vector3.zero, new Vector3(1f, 0.6f, 2f));
        s3.Dragon.Pathing = SceneKit.Path("DragonPath", s3.transform, true, new Vector3(0, 7, 6), new Vector3(6, 8, 0), new Vector3(0, 9, -5), new Vector3(-6, 8, 0));
        s3.Entities.Add(s3.Dragon);
        Schedule(s3, SceneKit.Add<SchedCastle>("Schedule", s3.transform));

        // The order must match the ids, because Earth.Stages[i] is the stage at x = 60 i and the
        // transitions below index into this array.
        Earth.Stages = new Stage[] { s0, s1, s2, s3 };

        // Birds fly along the active stage's bird path.
        var phoenix = SceneKit.Add<PhoenixManager>("PhoenixManager", earthT);
        phoenix.PoofParticles = SceneKit.Add<ParticleSystem>("Poof", phoenix.transform);
        // The manager gets the whole array, one bird path per stage id.
        phoenix.Pathing = birdPaths;
        // Bonus factors 1, 5 and 20 go with body sizes 0.6, 0.9 and 1.4.
        phoenix.BlueBirdPrefab = Bird("BlueBird", 1f, 0.6f);
        phoenix.PhoenixPrefab = Bird("Phoenix", 5f, 0.9f);
        phoenix.ShipPrefab = Bird("Ship", 20f, 1.4f);
        Earth.PhoenixManager = phoenix;

        // The passages between neighbouring stages, shown while the world scrolls between them.
        Earth.StageTransition = SceneKit.Add<Sequence_StageTransition>("StageTransition", earthT);
        Earth.StageTransition.Transitions = new StageTransition[3];
        for (int i = 0; i < 3; i++)
        {
            var transition = SceneKit.Add<StageTransition>("Transition" + i, Earth.StageTransition.transform);
            var tt = transition.transform;
            // Each passage sits halfway between two stages: its entry pivot at -30 lands on stage
            // i and its exit pivot at +30 on stage i + 1. Example: i = 1 sits at x = 90, with its
            // entry at 60 on stage 1 and its exit at 120 on stage 2.
            tt.position = new Vector3(60 * i + 30, 0, 0);
            transition.Entry = new StageTransition.Interface { Pivot = SceneKit.Put(SceneKit.Go("Entry", tt).transform, -30, 0, 0), Stage = Earth.Stages[i] };
            transition.Exit = new StageTransition.Interface { Pivot = SceneKit.Put(SceneKit.Go("Exit", tt).transform, 30, 0, 0), Stage = Earth.Stages[i + 1] };
            transition.VisibilityStates = new StageTransition.VisibilityData[]
            {
                new StageTransition.VisibilityData { Transforms = new Transform[] { SceneKit.Block("Clouds", tt, new Vector3(0, 8, 0), new Vector3(20, 1, 20)) }, StartTime = 0.2f, EndTime = 0.8f },
            };
            Earth.StageTransition.Transitions[i] = transition;
        }

        // The tavern world is built last and uses Game's transform for its technology.
        BuildTavernWorld();
    }

    static partial void WireWorld()
    {
        // GameActions.GameUI takes WorldUI, which BuildUI creates, so WireWorld must run after
        // BuildUI.
        Game.Earth = Earth;
        Game.Tavern = Tavern;
        // The tavern's technology is created by BuildTavernWorld and only gets its Game here.
        Tavern.Technology.Game = Game;
        GameActions.GameUI = WorldUI;
    }

    /// <summary>
    /// A stage at x = 60 x id with its own camera, a back plane for dragging and a bird path.
    /// </summary>
    static T NewStage<T>(int id, Color sky, Pathing[] birdPaths) where T : Stage
    {
        // Stages are children of Earth, spaced 60 apart on x, so stage 2 sits at x = 120. The
        // transitions depend on this spacing.
        var stage = SceneKit.Add<T>("Stage" + id, Earth.transform);
        var st = stage.transform;
        st.position = new Vector3(60 * id, 0, 0);
        stage.Entities = new List<Entity>();
        // The camera sits 15 up and 12 back, looking at z = 1.5, and clears to the stage's sky
        // colour. It is also stored by id in StageCameras.
        stage.Camera = SceneKit.Cam("Camera", st, new Vector3(0, 15, -12), new Vector3(0, 0, 1.5f));
        stage.Camera.backgroundColor = sky;
        StageCameras[id] = stage.Camera;
        // A bare transform 8 ahead of the centre, turned 180 degrees about y so that its forward
        // axis points back toward the camera.
        stage.PlaneCollider = SceneKit.Go("BackPlane", st).transform;
        stage.PlaneCollider.localPosition = new Vector3(0, 0, 8);
        stage.PlaneCollider.localRotation = Quaternion.Euler(0, 180, 0);
        if (!(stage is SGlobe))
        {
            // The ground is 14 wide and 30 deep, centred at z = 4, with its top at y = 0.
            SceneKit.Block("Ground", st, new Vector3(0, -0.5f, 4), new Vector3(14, 1, 30));
        }
        // Birds cross from x = -14 to 14 at heights 4 to 5. The path is stored at this stage's id.
        birdPaths[id] = SceneKit.Path("BirdPath", st, false, new Vector3(-14, 4, 5), new Vector3(0, 5, 4), new Vector3(14, 4, 5));
        return stage;
    }

    /// <summary>
    /// count slots in rows of four, front row first, registered with the stage in that order.
    /// </summary>
    static List<ESlot> Slots(SSlotted stage, int count)
    {
        var parent = SceneKit.Go("Slots", stage.transform).transform;
        var slots = new List<ESlot>();
        for (int i = 0; i < count; i++)
        {
            var slot = SceneKit.Add<ESlot>("Slot" + i, parent);
            // Columns come from i % 4, at x = -3.9, -1.3, 1.3 and 3.9. Rows come from i / 4, at z
            // = -2.6, 0, 2.6 and onward. Example: slot 6 is column 2, row 1, at (1.3, 0, 0). The
            // 2.2-wide pads on a 2.6 pitch leave 0.4 between them.
            slot.transform.localPosition = new Vector3(-3.9f + 2.6f * (i % 4), 0, -2.6f + 2.6f * (i / 4));
            slot.Model = SceneKit.Block("Model", slot.transform, new Vector3(0, 0.1f, 0), new Vector3(2.2f, 0.2f, 2.2f));
            slot.Pivot = SceneKit.Put(SceneKit.Go("Pivot", slot.transform).transform, 0, 0.2f, 0);
            slot.RandomizeModel90 = true;
            slot.TapColliders = new Collider[] { SceneKit.Collider(slot.gameObject, new Vector3(0, 0.1f, 0), new Vector3(2.2f, 0.2f, 2.2f)) };
            // The stage's Entities and the returned list receive the slots in the same order.
            stage.Entities.Add(slot);
            slots.Add(slot);
        }
        return slots;
    }

    /// <summary>
    /// The stage's six tower types, global ids baseIndex to baseIndex + 5, with a prefab each.
    /// </summary>
    static void Towers(Stage stage, int baseIndex)
    {
        var types = SceneKit.Add<TowerTypes>("TowerTypes", stage.transform);
        types.BaseIndex = baseIndex;
        for (int i = 0; i < 6; i++)
        {
            // t is the global id behind names, stats and costs. i, the place within the stage,
            // sets only the size.
            int t = baseIndex + i;
            var type = SceneKit.Add<TowerType>("Tower" + (t + 1), types.transform);
            type.Display = new TowerType.DisplayData { Name = "Tower " + (t + 1), Description = "A tier " + (t + 1) + " tower.", Icon = SceneKit.Blank };
            // By t: damage 2^t, income per shot floor(2 x 2.2^t), standard cost floor(50 x 2.5^t)
            // and premium cost 1 + t. Example for t = 2: damage 4, income floor(9.68) = 9, cost
            // floor(312.5) = 312 and premium 3.
            type.Damage = Mathf.Pow(2, t);
            type.ShootInterval = 1.5f;
            type.ShootOffsets = new float[] { 0f };
            type.IncomePerShot = new ResourceSet(Currency.Standard, Mathf.Floor(2f * Mathf.Pow(2.2f, t)));
            type.StandardCost = new TowerType.CostData(new ResourceSet(Currency.Standard, Mathf.Floor(50f * Mathf.Pow(2.5f, t))));
            type.PremiumCost = new TowerType.CostData(new ResourceSet(Currency.Premium, 1 + t), 1.1f);
            type.IncomeOffsetY = 0.5f;
            type.BakedFragmentShared = new BakedFragmentDataShared
            {
                Items = new BakedFragmentDataShared.Item[] { new BakedFragmentDataShared.Item { Name = "Fragment", Rotation = Quaternion.identity, Scale = Vector3.one } },
            };

            // Sizes 0.7 to 1.0 repeat on every stage because they use i rather than t.
            float size = 0.7f + 0.06f * i;
            var tower = SceneKit.Add<ETower>(type.name, Prefabs);
            var tt = tower.transform;
            tower.Animator = tower.gameObject.AddComponent<Animator>();
            tower.RequireLiftCmd = true;
            tower.Base = SceneKit.Block("Base", tt, new Vector3(0, 0.15f, 0), new Vector3(1.4f, 0.3f, 1.4f));
            // The pivot is half the body's size above the 0.3-tall base, so the body's bottom
            // rests on the base. The body is 0.3 deeper than it is wide.
            tower.Pivot = SceneKit.Put(SceneKit.Go("Pivot", tt).transform, 0, 0.3f + size / 2, 0);
            SceneKit.Block("Body", tower.Pivot, Vector3.zero, new Vector3(size, size, size + 0.3f));
            tower.IncomePivot = SceneKit.Put(SceneKit.Go("IncomePivot", tt).transform, 0, 1.2f, 0);
            // The tap box, 1.6 by 1.4 by 1.6 and centred 0.7 up, covers both the base and the
            // body.
            tower.TapColliders = new Collider[] { SceneKit.Collider(tower.gameObject, new Vector3(0, 0.7f, 0), new Vector3(1.6f, 1.4f, 1.6f)) };
            tower.FragmentLocations = new Transform[] { tower.Pivot };
            tower.BakedFragmentData = new BakedFragmentData { Parents = new Transform[] { tower.Pivot } };
            tower.Shadows = new ShadowProject[0];
            tower._Projectiles = tower.gameObject.AddComponent<TProjectile>();
            // The tower has a single projectile block, placed size units ahead of the pivot inside
            // the tower's own hierarchy.
            tower._Projectiles.Projectiles = new TProjectile.ProjectileData[]
            {
                new TProjectile.ProjectileData { Projectile = SceneKit.Block("Projectile", tower.Pivot, new Vector3(0, 0, size), Vector3.one * 0.2f), VarianceRandom = Vector3.one * 0.2f },
            };
            tower._Projectiles.PART_HitParticles = new ParticleSystem[0];
            type.Prefab = tower;
        }
        // As the Pull Towers context command: the children in order, ids from BaseIndex.
        types.PullTowers();
        stage.TowerTypes = types;
    }

    /// <summary>
    /// An enemy prefab's values and a body on an animated child.
    /// </summary>
    static void EnemyBody(Enemy enemy, float hp, float speed, float size)
    {
        enemy.HP = hp;
        // Income always equals HP, paid in Standard currency.
        enemy.Income = new ResourceSet(Currency.Standard, hp);
        enemy.Speed = speed;
        enemy.Props = new Enemy.HPProp[0];
        enemy.Animator = SceneKit.Add<Animator>("Animated", enemy.transform);
        // The body is centred at half its height so it stands on y = 0, and it is 20% longer than
        // it is wide. It sits under the Animated child.
        SceneKit.Block("Body", enemy.Animator.transform, new Vector3(0, size / 2, 0), new Vector3(size, size, size * 1.2f));
    }

    static void Schedule(Stage stage, ScheduleManager schedule)
    {
        // A schedule whose Enemies was set beforehand, as stage 0's is, keeps it. Otherwise it
        // gets an empty array rather than null.
        if (schedule.Enemies == null)
        {
            schedule.Enemies = new Enemy[0];
        }
        // Every schedule shares the same IncomePrefab, which the birds also use.
        schedule.IncomePrefab = IncomePrefab;
        stage.ScheduleManager = schedule;
    }

    /// <summary>
    /// A bonus bird prefab: its body, the bag it drops, a tap collider.
    /// </summary>
    static Phoenix Bird(string name, float bonus, float size)
    {
        var bird = SceneKit.Add<Phoenix>(name, Prefabs);
        var bt = bird.transform;
        bird.Speed = 5f;
        bird.BonusFactor = bonus;
        // The body is twice size long and half size tall. The bag hangs size below the centre and
        // scales linearly from 1 to 1.5 over time 0 to 1.
        bird.Body = SceneKit.Block("Body", bt, Vector3.zero, new Vector3(size * 2, size / 2, size));
        bird.Bag = SceneKit.Block("Bag", bt, new Vector3(0, -size, 0), Vector3.one * 0.5f);
        bird.A_BagScale = AnimationCurve.Linear(0f, 1f, 1f, 1.5f);
        bird.Sound_SpawnBird = SceneKit.Sound("Sound_SpawnBird", bt);
        bird.Sound_TapBird = SceneKit.Sound("Sound_TapBird", bt);
        bird.IncomeDisplay = IncomePrefab;
        var collider = bird.gameObject.AddComponent<SphereCollider>();
        // The tap sphere's radius is 1.5 x size, so for the Ship (size 1.4) it is 2.1.
        collider.radius = size * 1.5f;
        bird.TapColliders = new Collider[] { collider };
        return bird;
    }

    /// <summary>
    /// The tavern world: its three table-count cameras, the shield camera, and the tavern's
    /// technology (tiers of items bought with souls) beside the game's technology.
    /// </summary>
    static void BuildTavernWorld()
    {
        Tavern = SceneKit.Add<WTavern>("Tavern");
        var tt = Tavern.transform;
        var o = TavernOrigin;
        // SetField writes WTavern's field named cameras, so this string must match that field's
        // name. The three cameras step up and back from TavernOrigin: (0,8,-9), (0,11,-13) and
        // (0,14,-17), each one wider than the last.
        SceneKit.SetField(Tavern, "cameras", new Camera[]
        {
            SceneKit.Cam("Camera0", tt, o + new Vector3(0, 8, -9), o + new Vector3(0, 1, 3)),
            SceneKit.Cam("Camera1", tt, o + new Vector3(0, 11, -13), o + new Vector3(0, 0, 1)),
            SceneKit.Cam("Camera2", tt, o + new Vector3(0, 14, -17), o + new Vector3(0, 0, -1)),
        });
        // The shield camera sits 4 up and 2 in from the origin and looks forward and slightly
        // down, at (0, 3.5, 6.5).
        ShieldCamera = SceneKit.Cam("ShieldCamera", tt, o + new Vector3(0, 4, 2), o + new Vector3(0, 3.5f, 6.5f));
        Tavern.BribeCostOverrides = new ResourceSet[] { new ResourceSet(Currency.Review, 1) };
        Tavern.Sound_Bribe = SceneKit.Sound("Sound_Bribe", tt);

        // The technology is a child of Game, not of the tavern.
        var tech = SceneKit.Add<TechnologyTavern>("TavernTechnology", Game.transform);
        tech.DefaultUpgrades = new Upgrade[0];
        // Tiers unlock at 0, 3 and 6 bar purchases. Each Tier call advances its own copy of fileId
        // once per item, so the letters never overlap: tier 1 uses a and b, tier 2 c and d, tier 3
        // e and f.
        tech.Tiers = new TavernTier[]
        {
            Tier(tech, "Tier 1", 0, 'a', "Strong Ale", "Scrap income +10%", "StandardIncomeFactor*=1.1", "Soft Cushions", "Idle collection +10 min", "IdleCollectDuration+=10"),
            Tier(tech, "Tier 2", 3, 'c', "Golden Mugs", "Prestige gems +10%", "PrestigeDiamondFactor*=1.1", "Lucky Dice", "Crate gem chance +1%", "CrateDiamondChance+=0.01"),
            Tier(tech, "Tier 3", 6, 'e', "Bird Feeder", "Phoenix chance +5%", "PhoenixChance+=0.05", "Trade Deals", "Gem costs -5%", "PremiumCostFactor*=0.95"),
        };
        Tavern.Technology = tech;
    }

    /// <summary>
    /// A tavern tier with two items of five levels, paid in souls.
    /// </summary>
    static TavernTier Tier(TechnologyTavern tech, string name, int required, char fileId, params string[] items)
    {
        var tier = SceneKit.Add<TavernTier>(name, tech.transform);
        tier.TierName = name;
        tier.RequiredBarPurchases = required;
        // items comes in triples of name, description and effect. A length that is not a multiple
        // of three reads past the end and throws.
        for (int i = 0; i < items.Length; i += 3)
        {
            // fileId++ passes the current letter and then advances it for the next item. NewTech
            // is asked for five levels, which the loop below fills.
            var item = NewTech(tier.transform, items[i], fileId++, 0x100, 5, items[i], items[i + 1], items[i + 2]);
            for (int l = 0; l < 5; l++)
            {
                // Cost is 10 x (required + 1) x (level + 1) in Currency.Prestige. Example: tier 2,
                // with required 3, costs 40, 80, 120, 160 and 200 across its five levels.
                item.Levels[l].Cost = new ResourceSet(Currency.Prestige, 10 * (required + 1) * (l + 1));
            }
            // Default is the last of the five levels.
            item.Default = item.Levels[4];
        }
        return tier;
    }
}
