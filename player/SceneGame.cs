// Scene "Game": the managers, the prefabs, the world under the camera and the game's data.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public static partial class Scenes
{
    // What the parts of the scene refer to across each other.
    class Managers
    {
        /// <summary>
        /// Filled in steps: BuildManagers sets the manager components, BuildWorld adds Background,
        /// Payload and Battle, and BuildUI sets the fields below. WireManagers reads all of them,
        /// so it needs every step done first.
        /// </summary>
        public ProgressionManager Progression;
        public UpgradeManager Upgrade;
        public UIManager UI;
        public TransitionManager Transition;
        public HeartsManager Hearts;
        public RestartManager Restart;
        public AdManager Ad;
        public SocialManager Social;
        public GameAnalyticsManager Analytics;
        public AB_TestHolder AB;
        public BackgroundController Background;
        public PayloadController Payload;
        public BattleManager Battle;
        // Set by the UI
        public PanelManager Panels;
        public HeaderController Header;
        public TitleManager Title;
        /// <summary>
        /// WireManagers reads these through .gameObject and Find, so if one is still null that
        /// method throws.
        /// </summary>
        public RectTransform Cover, HeartsParent, HealthBar;
        public GameObject TutorialLong, TutorialShort, ProgressBar;
        public SettingsManager Settings;
    }

    /// <summary>
    /// Objects built once by BuildPrefabs and BuildPopupPrefabs and then passed as values to the
    /// components that use them.
    /// </summary>
    class Prefabs
    {
        public GameObject Blast, BlastShot, DeathEffect, Ice, Heart, Gem, Bomb, Rock, NemesisHazard, Nemesis;
        public GameObject HeartIcon, Nub, Popup, PopupBox, PopupText, PrivacyText;
    }

    // Managers first: the ProgressionManager's Awake starts the sound engine that others post to.
    static Managers BuildManagers()
    {
        var m = new Managers();
        // Every manager shares this one GameObject. The save, time scale, timer, text, pool and
        // bank managers are added here and are not stored in m.
        GameObject go = new GameObject("Managers");
        m.Progression = go.AddComponent<ProgressionManager>();
        go.AddComponent<ReadWriteSaveManager>();
        m.Upgrade = go.AddComponent<UpgradeManager>();
        go.AddComponent<TimeScaleManager>();
        go.AddComponent<TimerManager>();
        go.AddComponent<TextProcessorManager>();
        go.AddComponent<PoolManager>();
        m.Restart = go.AddComponent<RestartManager>();
        m.Ad = go.AddComponent<AdManager>();
        // The reward range, 5 to 10, is the bank's only setting, and the bank is not kept in m.
        Set(go.AddComponent<BankManager>(), "minCurrencyReward", 5, "maxCurrencyReward", 10);
        m.Social = go.AddComponent<SocialManager>();
        m.Analytics = go.AddComponent<GameAnalyticsManager>();
        m.AB = go.AddComponent<AB_TestHolder>();
        m.UI = go.AddComponent<UIManager>();
        m.Transition = go.AddComponent<TransitionManager>();
        m.Hearts = go.AddComponent<HeartsManager>();
        return m;
    }

    static Prefabs BuildPrefabs(Managers m)
    {
        var p = new Prefabs();
        // The two blasts differ only in their controller and lifetime. The plain one (0.5) is the
        // blast every hazard gets, and the longer one (1) is the boss's shot.
        p.Blast = Prefab(Blast<BlastControllerDefault>("Blast", 0.5f));
        p.BlastShot = Prefab(Blast<BlastControllerShot>("BlastShot", 1f));
        p.DeathEffect = Prefab(Obj("DeathEffect", null, 0, 0, "DeathEffect"));
        // The death effect is a bare particle system. WireManagers hands it to the battle manager
        // as austerDeathEffect.
        p.DeathEffect.AddComponent<ParticleSystem>();

        // All hazards come from one builder and differ only in controller type and collider
        // radius. Each gets the plain blast.
        p.Ice = Hazard<HazardControllerDefault>("Ice", 0.6f, p.Blast);
        p.Heart = Hazard<HazardControllerHeart>("Heart", 0.5f, p.Blast);
        p.Gem = Hazard<HazardControllerCurrency>("Gem", 0.4f, p.Blast);
        p.Bomb = Hazard<HazardControllerBomb>("Bomb", 0.5f, p.Blast);
        // The bomb gets extra settings: it pushes what lies within radius 3 under HazardMask with
        // force 10. These are set before the Prefab call below.
        Set(p.Bomb.GetComponent<HazardControllerBomb>(), "pushRadius", 3f, "pushForce", 10f, "hazardMask", HazardMask);
        p.Rock = Hazard<HazardControllerImmovable>("Rock", 0.8f, p.Blast);
        p.NemesisHazard = Hazard<HazardControllerDefault>("Icicle", 0.6f, p.Blast);
        // Prefab is applied to each hazard only after all of its components are set, the bomb's
        // included. p keeps the objects that Hazard returned.
        foreach (GameObject hazard in new[] { p.Ice, p.Heart, p.Gem, p.Bomb, p.Rock, p.NemesisHazard }) Prefab(hazard);

        // The boss: the animator with a trigger per attack, the body the melter burns, and a follower
        // for the health bar and flames.
        GameObject nemesis = Obj("Nemesis", null, 0, 0);
        // There is one trigger per name in NemesisTrigger, so a value added to that enum also adds
        // a trigger here.
        Anim(nemesis, Enum.GetNames(typeof(NemesisTrigger)));
        GameObject body = Obj("NemesisBody", nemesis.transform, 0, 0, "Nemesis");
        body.tag = "Nemesis";
        // A trigger circle of radius 1.5 on the child tagged Nemesis. This is the part of the boss
        // other objects touch.
        Add<CircleCollider2D>(body, 1.5f, true);
        GameObject follower = Obj("NemesisFollower", nemesis.transform, 0, 0);
        // The shot and the icicle come from p, so the blast and hazard prefabs above must exist
        // before this line.
        Set(nemesis.AddComponent<NemesisController>(), "body", body, "bodyFollower", follower, "followSpeed", 2f,
            "blastShot", p.BlastShot, "nemesisHazard", p.NemesisHazard, "deathEffectSpread", 1f, "timeBeforeDefeat", 1f);
        p.Nemesis = Prefab(nemesis);

        // Heart icons start on the full sprite. HeartsManager is also given the full and empty
        // sprites in WireManagers.
        p.HeartIcon = Prefab(Img(null, "HeartIcon", "HeartFull").gameObject);
        p.Nub = Prefab(Img(null, "Nub", "NubEmpty").gameObject);
        // The popup prefabs bind m.Analytics.OpenPrivacyPolicy, so m must already hold the
        // managers from BuildManagers.
        BuildPopupPrefabs(m, p);
        return p;
    }

    static GameObject Blast<T>(string name, float lifeTime) where T : BlastController
    {
        GameObject go = Obj(name, null, 0, 0, name);
        // The controller of type T receives the lifetime given, so a new blast kind only needs a
        // new controller type.
        Set(go.AddComponent<T>(), "lifeTime", lifeTime);
        return go;
    }

    // A hazard: a solid circle on the hazard layer with a body that the spawner's clusters set up.
    static GameObject Hazard<T>(string name, float radius, GameObject blast) where T : HazardController
    {
        GameObject go = Obj(name, null, 0, 0, name);
        // The Hazard tag and HazardLayer are how other parts tell hazards apart. The bomb, the
        // input manager and the spawner are all given HazardMask.
        go.tag = "Hazard";
        go.layer = HazardLayer;
        Body(go, RigidbodyType2D.Dynamic, 0);
        // A solid collider rather than a trigger, unlike those of the payload, the fear circle and
        // the melter.
        Add<CircleCollider2D>(go, radius, false);
        Set(go.AddComponent<T>(), "blast", blast);
        return go;
    }

    // The world under the camera: background, payload, reticles, spawner and the battle.
    static void BuildWorld(Managers m, Prefabs p)
    {
        GameObject background = Obj("Background", null, 0, 0);
        background.transform.position = new Vector3(0, 0, 10);
        Renderer<MeshRenderer>(background, "Background0");
        var clouds = new List<GameObject>();
        // A cloud rests off screen on the side its x scale points away from, and rolls in to the middle.
        foreach (int side in new[] { 1, -1 })
        {
            GameObject cloud = Obj(side > 0 ? "CloudLeft" : "CloudRight", background.transform, -side, 0);
            cloud.transform.localScale = new Vector3(side, 1, 1);
            Renderer<MeshRenderer>(cloud, "Clouds");
            clouds.Add(cloud);
        }
        var backgrounds = new List<Texture>();
        // Five textures, Background0 to Background4. The renderer above starts on the first.
        for (int i = 0; i < 5; i++) backgrounds.Add(Tex("Background" + i));
        m.Background = Set(background.AddComponent<BackgroundController>(), "backgrounds", backgrounds, "speedMultiplier", 0.01f,
            "clouds", clouds, "cloudSpeedMultiplier", 0.02f, "cloudEase", Ease.InOutSine, "cloudRollTime", 1f);

        // The payload: a trigger box that hazards hit, with a larger trigger around it that frightens it.
        GameObject payload = Obj("Payload", null, 0, -6, "Payload");
        payload.tag = "Payload";
        // The box is a trigger and the body is kinematic, so hazards reach the payload through
        // trigger contacts and forces never move it.
        Add<BoxCollider2D>(payload, 1.2f, true);
        Body(payload, RigidbodyType2D.Kinematic, 0);
        // The hit clip ends the payload's short invulnerability.
        Anim(payload, "Hit", "Fear", "Cheer", "Pickup", "Pickup Rare").events =
            new[] { new AnimationEvent { trigger = "Hit", time = 1f, functionName = "StartVulnerable" } };
        // Health starts at 3, the same as the effect of the free first tier of the health up
        // upgrade.
        m.Payload = Set(payload.AddComponent<PayloadController>(), "Health", new Health { Current = 3 },
            "secretPickupProbability", 5f, "moveTime", 1f, "blastSmoke", p.Blast);
        GameObject fear = Obj("Fear", payload.transform, 0, 0);
        // The fear circle has radius 3, wider than the payload's box, so a hazard enters it before
        // it reaches the payload.
        Add<CircleCollider2D>(fear, 3f, true);
        fear.AddComponent<FearController>();

        // Reticles: the leader goes where the finger is; the follower trails it on a body and carries the melter.
        GameObject leader = Obj("ReticleLeader", null, 0, 0);
        Add<CircleCollider2D>(leader, 1.2f, false);
        GameObject leaderSprite = Obj("LeaderSprite", leader.transform, 0, 0, "Reticle");
        ReticleController reticleLeader = Set(leader.AddComponent<ReticleControllerLeader>(), "main", leader, "sprite", leaderSprite);

        GameObject follower = Obj("ReticleFollower", null, 0, 0);
        Add<CircleCollider2D>(follower, 1.2f, false);
        Body(follower, RigidbodyType2D.Dynamic, 0);
        GameObject followerSprite = Obj("FollowerSprite", follower.transform, 0, 0, "Reticle");
        ReticleController reticleFollower = Set(follower.AddComponent<ReticleControllerFollower>(), "main", follower, "sprite", followerSprite,
            "TimeBetweenSameObstacleHitSounds", 0.5f);
        // The melter is a child of the follower, so it moves with it. Its Reticle tag and trigger
        // collider are what it is recognised by.
        GameObject melter = Obj("Melter", follower.transform, 0, 0);
        melter.tag = "Reticle";
        Add<CircleCollider2D>(melter, 1.2f, true);
        Anim(melter, "Show", "Hide");
        GameObject melt = Obj("Melt", melter.transform, 0, 0);
        melt.AddComponent<ParticleSystem>();
        GameObject fireBeam = Obj("FireBeam", melter.transform, 0, 0);
        // The beam starts at width 0, so it is not seen until its width multiplier is raised.
        Renderer<LineRenderer>(fireBeam, "FireBeam").widthMultiplier = 0;
        Set(melter.AddComponent<MelterController>(), "melt", melt, "fireBeam", fireBeam, "fireBeamTextureOffsetSpeed", 2f);

        GameObject input = Obj("Input", null, 0, 0);
        Renderer<LineRenderer>(input, "ReticleLine");
        // The input manager is the one part that gets both reticles, along with HazardMask.
        Set(input.AddComponent<InputManager>(), "reticleLeader", reticleLeader, "leaderPushForce", 60f,
            "reticleFollower", reticleFollower, "followerSizeSpeed", 0.05f, "followerMassMultiplier", 1f,
            "hazardMask", HazardMask, "sizeMax", 1f);

        // Spawner: the zone checker slides down with the travel; the despawner covers the screen.
        GameObject spawner = Obj("Spawner", null, 0, 0);
        GameObject zoneChecker = Obj("ZoneChecker", spawner.transform, 0, 0);
        Body(zoneChecker, RigidbodyType2D.Kinematic, 0);
        GameObject despawner = Obj("Despawner", spawner.transform, 0, 0);
        despawner.tag = "Despawner";
        Add<BoxCollider2D>(despawner, 1f, true);
        // The heart prefab is passed twice: as heartHazard and as one of the special spawns below.
        Set(spawner.AddComponent<SpawnerManager>(), "zoneChecker", zoneChecker, "despawner", despawner,
            "heartHazard", p.Heart, "TimeBeforeDespawnMax", 10f, "metersBetweenClustersMax", 6f, "metersBetweenClustersReduction", 0.5f,
            "HazardMassBase", 1f, "Clusters", Clusters(p), "hazardMask", HazardMask,
            "maxHazardsToClear", 10, "specialSpawnPadding", 0.2f, "spawnInfos", new List<SpawnerManager.SpawnInfo>
            {
                Special(p.Heart, "Middle", false, false, "heart chance up", 10, 10, 10, 10, 10, 10),
                Special(p.Gem, "Top", true, true, "gem chance up", 25, 25, 25, 25, 25, 25),
                Special(p.Bomb, "Bottom", false, true, "bomb chance down", 0, 10, 15, 20, 25, 30),
            });

        // The battle: the boss spawns at the battle manager, near the top of the screen.
        GameObject battle = Obj("BattleManager", null, 0, 6);
        m.Battle = battle.AddComponent<BattleManager>();

        GameObject bomb = Obj("BombEffect", null, 0, 0);
        // The explosion is made as a child of the bomb effect object and handed to its manager in
        // the same call.
        Set(bomb.AddComponent<BombEffectManager>(), "explosion", Obj("Explosion", bomb.transform, 0, 0).AddComponent<ParticleSystem>());
    }

    /// <summary>
    /// Every special spawn shares a range of 1 by 0.5. percent holds one chance per difficulty, and
    /// upgrade names the upgrade tag that shifts it. For example, bombs go 0, 10, 15, 20, 25, 30,
    /// and the bomb chance down tiers carry effects 0, -3, -6 and -9.
    /// </summary>
    static SpawnerManager.SpawnInfo Special(GameObject prefab, string sector, bool inBattle, bool atMaxHealth, string upgrade, params float[] percent) =>
        Set(new SpawnerManager.SpawnInfo(), "spawnPrefab", prefab, "spawnRangeX", 1f, "spawnRangeY", 0.5f, "spawnSector", sector,
            "isSpawnedDuringBattle", inBattle, "isSpawnedAtMaxHealth", atMaxHealth, "probabilityUpgrade", upgrade,
            "probabilityPerDifficulty", percent);

    // Three clusters per difficulty; harder ones add rows and, from Hard on, hazards that fall at once.
    static List<Cluster> Clusters(Prefabs p)
    {
        // Each shape: x, y and kind (0 ice, 1 rock) of its obstacles around the cluster's origin.
        var shapes = new (string Tag, float[] Xyk)[]
        {
            ("Line", new float[] { -3.5f, 0, 0, 0, 0, 0, 3.5f, 0, 0 }),
            ("Stagger", new float[] { -3.5f, 0, 0, -1.5f, 2, 0, 0.5f, 0, 0, 2.5f, 2, 0 }),
            ("Pillar", new float[] { -3f, 1, 1, 0, 0, 0, 3f, 1, 1 }),
        };
        // Enum.GetValues returns the difficulties in value order, and each gets all three shapes,
        // so the list holds three times as many clusters as Difficulty has values.
        var clusters = new List<Cluster>();
        foreach (Difficulty difficulty in Enum.GetValues(typeof(Difficulty)))
            foreach (var shape in shapes)
            {
                var cluster = new Cluster
                {
                    Tag = shape.Tag, Difficulty = difficulty, Obstacles = new List<Cluster.Obstacle>(),
                    CompatibleNemesisAttacks = new List<Cluster.NemesisAttack> { new Cluster.NemesisAttack { Difficulty = difficulty, NemesisTrigger = NemesisTrigger.Blizzard } }
                };
                // Rows run from 0 to (int)difficulty / 2, so values 0 and 1 make one row and 2 and
                // 3 make two. Each row repeats the shape 4 higher: Stagger's (-1.5, 2) in row 1
                // lands at (-1.5, 6).
                for (int row = 0; row <= (int)difficulty / 2; row++)
                    for (int i = 0; i < shape.Xyk.Length; i += 3)
                    {
                        // Kind 1 is a rock, with five times the mass and no gravity on hit. Any
                        // other kind is ice.
                        bool rock = shape.Xyk[i + 2] == 1;
                        // Rotation is 15 times the triple's start index, so Stagger's four
                        // obstacles get 0, 45, 90 and 135. Only ice above the first row falls at
                        // spawn, and only from Hard on.
                        cluster.Obstacles.Add(new Cluster.Obstacle
                        {
                            Prefab = rock ? p.Rock : p.Ice, Position = new Vector2(shape.Xyk[i], shape.Xyk[i + 1] + 4 * row),
                            Rotation = 15 * i, MassMultiplier = rock ? 5 : 1,
                            IsAffectedByGravityOnHit = !rock, IsFallingAtSpawn = !rock && difficulty >= Difficulty.Hard && row > 0,
                        });
                    }
                clusters.Add(cluster);
            }
        return clusters;
    }

    /// <summary>
    /// The ints come in cost and effect pairs, one tier per pair. Health up's 0, 3, 50, 4, 150, 5,
    /// 400, 6 gives four tiers, the first free with effect 3. An odd count throws on the last pair.
    /// </summary>
    static Upgrade Upgrade(string tag, string title, string description, params int[] costsAndEffects)
    {
        // The icon sprite is looked up as "Icon " plus the title, for example "Icon Health Up".
        var upgrade = new Upgrade { Tag = tag, Title = title, Description = description, Icon = Spr("Icon " + title), Tiers = new List<Upgrade.Tier>() };
        for (int i = 0; i < costsAndEffects.Length; i += 2)
            upgrade.Tiers.Add(new Upgrade.Tier { Cost = costsAndEffects[i], Effect = costsAndEffects[i + 1], Nub = Spr("NubFull") });
        return upgrade;
    }

    static TutorialInfo Hint(string key, string message) => new TutorialInfo { Key = key, Message = message };

    // The managers' inspector values, set once every part they refer to exists.
    static void WireManagers(Managers m, Prefabs p)
    {
        // At 5 meters a second, 100 meters between battles is 20 seconds of travel. TutorialLong
        // and TutorialShort are BuildUI's objects, so this line needs BuildUI to have run.
        Set(m.Progression, "metersBetweenBattles", 100f, "MetersPerSecond", 5f, "backgroundController", m.Background,
            "AB_Tester", m.AB.gameObject, "TutorialLong", m.TutorialLong, "TutorialShort", m.TutorialShort,
            "isAbleToRevive", true, "minimumPercentToGetAd", 50f, "minimumMetersToGetAd", 75f);
        // AB_TestHolder receives the same two tutorial objects, assigned directly rather than
        // through Set.
        m.AB.TutorialLong = m.TutorialLong;
        m.AB.TutorialShort = m.TutorialShort;

        // One upgrade for each tag the code reads; the first tier is the base level.
        m.Upgrade.UpgradeInfos = new List<UpgradeInfo>();
        // The three chance tags must match the upgrade strings that Special is given in
        // BuildWorld.
        foreach (Upgrade upgrade in new[]
        {
            Upgrade("health up", "Health Up", "More hearts to lose.", 0, 3, 50, 4, 150, 5, 400, 6),
            Upgrade("head start", "Head Start", "Start the run further up.", 0, 0, 100, 100, 250, 200, 500, 300),
            Upgrade("gem multiplier", "Gem Multiplier", "Each gem is worth more.", 0, 1, 100, 2, 300, 3, 600, 4),
            Upgrade("size up", "Size Up", "A bigger reticle.", 0, 100, 75, 115, 200, 130, 450, 150),
            Upgrade("heart chance up", "Heart Chance Up", "Hearts come more often.", 0, 0, 50, 5, 150, 10, 300, 15),
            Upgrade("gem chance up", "Gem Chance Up", "Gems come more often.", 0, 0, 50, 5, 150, 10, 300, 15),
            Upgrade("bomb chance down", "Bomb Chance Down", "Bombs come less often.", 0, 0, 75, -3, 200, -6, 400, -9),
        }) m.Upgrade.UpgradeInfos.Add(new UpgradeInfo { Upgrade = upgrade });

        // panelManager, headerController and titleManager are the components BuildUI made.
        Set(m.UI, "PanelTime", 0.3f, "popSize", 1.2f, "popTime", 0.1f, "panelManager", m.Panels, "headerController", m.Header, "titleManager", m.Title);
        // The cover is the hidden image that BuildUI adds last to the canvas.
        Set(m.Transition, "time", 0.4f, "ease", Ease.InOutSine, "cover", m.Cover);
        // Health up reaches 6 hearts at its last tier, one more than heartsPerRow.
        Set(m.Hearts, "heartsPerRow", 5, "parent", m.HeartsParent.gameObject, "heart", p.HeartIcon, "heartFull", Spr("HeartFull"), "heartEmpty", Spr("HeartEmpty"));
        Set(m.Analytics, "privacyPolicyPrompt", DataText("PrivacyPolicyPrompt.txt"), "privacyPolicyLink", "https://privacy.example/policy",
            "gdprDeclineRestartPrompt", DataText("GdprDeclineRestartPrompt.txt"));

        // The health bar's children are found by the names BuildUI gives them. If a name changes,
        // Find returns null and the .gameObject read throws.
        RectTransform healthBar = m.HealthBar;
        // Only an Easy boss is listed. Its 100 health against 40 damage per second means 2.5
        // seconds of burning.
        Set(m.Battle, "nemesisPrefab", p.Nemesis, "nemesisInfos", new List<NemesisInfo>
            {
                new NemesisInfo { Difficulty = Difficulty.Easy, Health = 100, TimeBetweenManeuvers = 5, TimeBetweenShots = 3 },
            },
            "damagePerSecond", 40, "healthBar", healthBar.gameObject, "healthBarInside", healthBar.Find("HealthBarInside").gameObject,
            "healthBarOutside", healthBar.Find("HealthBarOutside").gameObject, "healthBarOffset", new Vector3(0, 2, 0),
            "healthBarAlpha", 1f, "healthBarFadeTime", 0.3f, "flames", Flames(), "austerDeathEffect", p.DeathEffect,
            "progressBar", m.ProgressBar);
    }

    static GameObject Flames()
    {
        // The flames sit at y 20, well above the battle manager's y 6, with the same Show and Hide
        // triggers as the melter.
        GameObject flames = Obj("Flames", null, 0, 20);
        Anim(flames, "Show", "Hide");
        flames.AddComponent<ParticleSystem>();
        return flames;
    }
}
