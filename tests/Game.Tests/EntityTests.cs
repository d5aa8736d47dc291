/*
 * Runs the game's creature code through whole play scenarios and checks what comes out. The
 * constructor builds a small running game: the player, engine services, a state database holding
 * SCP-650's flag, asset caches whose entity list the tests fill, an A* grid, and a map that places
 * the player in one room. It also records chase broadcasts. Each test builds a creature or spawner
 * by hand, pressing start, advancing frames with UnityPlayer.Step or StepUntil, and asserting on
 * behaviour names, positions, health, saved flags and the broadcast log. Components are added to
 * an inactive object, wired through Set, and activated last, so they start with their fields
 * already in place.
 */
using System.Collections.Generic;
using GALRANIA.AI;
using GALRANIA.Audio;
using GALRANIA.GameData;
using GALRANIA.Messages;
using GALRANIA.Timers;
using GALRANIA.WorldGen;
using GALRANIA.Streaming;
using GALRANIA.UI;
using Pathfinding;
using SickDev.DevConsole;
using UnityEngine;
using Xunit;

/// <summary>
/// The facility's creatures during play: roaming entities and their respawn timers, SCP-106's hunt, SCP-650,
/// SCP-1499 and SCP-178's beings, followers and the spawners that rooms and triggers hold.
/// </summary>
public class EntityTests : GameTest
{
    private readonly Player player;
    /// <summary>
    /// The map whose activeEntities list the tests read to find what has spawned.
    /// </summary>
    private readonly Map map;
    /// <summary>
    /// The grid the map's grid service hands out; tests resize it, rescan it or block its nodes to
    /// control where creatures can appear.
    /// </summary>
    private readonly GridGraph graph;
    private readonly Transform assets;
    /// <summary>
    /// The same list object is installed as the asset caches' entity list, so prefabs that
    /// EntityPrefab adds after construction are still found.
    /// </summary>
    private readonly List<GameObject> entities = new List<GameObject>();
    /// <summary>
    /// Holds chase-sequence broadcast names in order, plus "can see" and "can't see" layer messages
    /// once NewSCP178Controller has run; tests compare the whole list.
    /// </summary>
    private readonly List<string> broadcasts = new List<string>();

    /// <summary>
    /// A game in play: the player in a room of a loaded map whose A* grid covers 30 x 30 m around them, and the
    /// services the creatures use; entity prefabs go into the asset caches' entity list.
    /// </summary>
    public EntityTests()
    {
        // The game starts in the menu, and each test moves it to active itself, through PressStart
        // or SetGameState.
        SetGameState(GameState.menu);
        player = PlayerTests.NewPlayer();
        assets = new GameObject("Assets").transform; // prefabs live here, never in the scene
        assets.gameObject.SetActive(false);

        var engine = new GameObject("Engine");
        // Set returns the object it was given, which lets the calls chain; the saver's cached file
        // is a fresh ES3File that the spawner test later reads its saved flag from.
        GameServices.gameSaver = Set(engine.AddComponent<GameSaver>(), "<cachedFile>k__BackingField", new ES3File());
        GameServices.musicController = engine.AddComponent<MusicController>();
        GameServices.entityGenerator = engine.AddComponent<EntityGenerator>();
        GameServices.stateStore = engine.AddComponent<GameStateStore>();
        var variables = ScriptableObject.CreateInstance<GameStateVariableDatabase>();
        // SCP-650's flag starts false; the SCP-650 test waits for the state store to report it
        // true after the sighting.
        var flag = Set(Set(Set(new StateVariable<bool>(), "_id", new SerializedID()), "_name", SCP650.STATE_FLAG_NAME), "_value", false);
        // The database holds only this one bool, and the other three variable lists are set but
        // empty.
        Set(variables, "_boolVariables", new List<StateVariable<bool>> { flag });
        Set(variables, "_intVariables", new List<StateVariable<int>>());
        Set(variables, "_stringVariables", new List<StateVariable<string>>());
        Set(variables, "_floatVariables", new List<StateVariable<float>>());
        var caches = new GameObject("Caches");
        caches.SetActive(false); // the bundles it would load are replaced by these lists
        // Deactivated first, so the caches are wired before anything of theirs starts.
        GameServices.assetCaches = Set(caches.AddComponent<AssetCaches>(), "<entities>k__BackingField", entities);
        Set(GameServices.assetCaches, "<databaseStore>k__BackingField", Set(ScriptableObject.CreateInstance<DatabaseStore>(), "_gameStateDatabase", variables));
        // Announced only after the caches and their database store are installed, so listeners
        // waiting for loaded assets find them.
        Messenger.Broadcast(LoadEvents.AssetsLoaded);

        // A layered grid graph, used through its GridGraph base. SetDimensions(30, 30, 1f) gives
        // 30 by 30 nodes of 1 m each, and Scan builds them.
        graph = (GridGraph)new GameObject("A*").AddComponent<AstarPath>().data.AddGraph(typeof(LayerGridGraph));
        graph.SetDimensions(30, 30, 1f);
        graph.Scan();
        var roomObject = new GameObject("Room");
        roomObject.SetActive(false); // only its room data is read
        var room = roomObject.AddComponent<RoomPrefab>();
        // A room instance over an empty RoomData, the only room the location service reports.
        room.roomInstance = new RoomInstance(ScriptableObject.CreateInstance<RoomData>());
        var location = new RadialGridMapLocationService();
        Set(location, "<playerLocation>k__BackingField", room);
        // Creatures that search the map for ground look at this grid, so blocking or shrinking it
        // moves where they can appear.
        var grid = Set(new RadialGridMapGridService(), "<radialMapGraph>k__BackingField", graph);
        map = new Map();
        map.Initialize(null);
        // Runs after Initialize and replaces the map's service list with just these two services.
        Set(map, "_services", new List<IMapService> { location, grid });
        Engine.world = Set(new GameObject("World").AddComponent<World>(), "_currentMap", map);
        // The foreach variable is fresh on each pass, so each lambda records its own event name.
        foreach (string name in new[] { GameEvents.ChaseSequenceBegin, GameEvents.ChaseSequenceEnd })
        {
            Messenger.AddListener(name, () => broadcasts.Add(name));
        }
    }

    public override void Dispose()
    {
        // After the base cleanup, these clear the statics the tests set: the input controller from
        // the follower test and the singletons of SCP-650, its controller and SCP-178's
        // controller, which would otherwise carry into the next test.
        base.Dispose();
        Engine.playerInput = null;
        SCP650.Instance = null;
        SCP650Controller.S = null;
        SCP178EntityController.S = null;
    }

    /// <summary>The press on "Interact" that ends loading: the game is on.</summary>
    private static void PressStart()
    {
        // Listeners of PlayerPressedStart run while the earlier state still holds; the state turns
        // active only after them.
        Messenger.Broadcast(LoadEvents.PlayerPressedStart);
        SetGameState(GameState.active);
    }

    private static BetterTimer Timer(string name, float duration)
    {
        // Name and duration go into private fields; constant duration makes the timer last exactly
        // the given seconds.
        var timer = Set(Set(new BetterTimer(), "_timerName", name), "_duration", duration);
        return Set(timer, "_timerDurationType", TimerDurationType.constant);
    }

    /// <summary>A roamer as the creature prefabs carry it, with its respawn timer in a timer container (added to an inactive entity).</summary>
    private static RoamingEntity AddRoamer(GameObject entity, string name, float respawnTime)
    {
        // The roamer finds its respawn timer by container and name, so the container must hold one
        // called Respawn. The 40 s Despawn timer is the one NewSCP106 uses.
        var timers = Set(entity.AddComponent<BetterTimerContainer>(), "_timers", new List<BetterTimer> { Timer("Respawn", respawnTime), Timer("Despawn", 40f) });
        var roamer = Set(Set(entity.AddComponent<RoamingEntity>(), "_roamerName", name), "_roamerEnabled", true);
        return Set(roamer, "_respawnTimer", new BetterTimerReference { timerContainer = timers, timerName = "Respawn" });
    }

    private static RoamingEntity NewRoamer(string name, float respawnTime)
    {
        // Named as an instantiated prefab would be, with "(Clone)" appended.
        var entity = new GameObject(name + "(Clone)");
        entity.SetActive(false);
        RoamingEntity roamer = AddRoamer(entity, name, respawnTime);
        entity.SetActive(true);
        return roamer;
    }

    [Fact]
    public void ARoamerMaySpawnOnceItsRespawnTimeHasPassedSinceItDespawned()
    {
        RoamingEntity roamer = NewRoamer("SCP106", 5f);
        var events = new List<string>();
        roamer.onRoamerDespawn += () => events.Add("despawn");
        roamer.onRoamerSpawn += () => events.Add("spawn");
        roamer.Despawn();
        PressStart();
        // With a 5 s respawn, 245 frames after a despawn are too few and 255 are enough. That puts
        // the boundary near 250 frames, or 0.02 s per frame. The despawn made before start still
        // counts.
        UnityPlayer.Step(255);
        Assert.True(roamer.canSpawn);

        roamer.Spawn();
        // While spawned, the roamer reports it cannot spawn however long it has been out.
        UnityPlayer.Step(300);
        Assert.False(roamer.isDespawned);
        Assert.False(roamer.canSpawn);
        roamer.Despawn();
        UnityPlayer.Step(245);
        Assert.False(roamer.canSpawn);
        UnityPlayer.Step(10);

        Assert.True(roamer.canSpawn);
        // Each spawn and despawn fires its event once, in the order it happened.
        Assert.Equal(new[] { "despawn", "spawn", "despawn" }, events);
    }

    [Fact]
    public void SafeAreasSequencesAndTheConsoleHoldTheRespawnTimer()
    {
        // A second roamer exists only so the entity generator's name list holds two.
        RoamingEntity roamer = NewRoamer("SCP106", 1f);
        NewRoamer("SCP173", 1f);
        Set(roamer, "_resetTimerOnCompletingObjective", true);
        var statuses = new List<(bool, bool)>();
        roamer.onStatusChange += (enabled, canSpawn) => statuses.Add((enabled, canSpawn));
        BindConsoleKey();
        GameServices.console = new GameObject("Console").AddComponent<SCPConsole>();
        // Two frames let the new console start before the game load is announced.
        UnityPlayer.Step(2);
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        PressStart();
        roamer.Despawn();

        Messenger.Broadcast(GameEvents.OnEnterSafeArea);
        // With a 1 s respawn, about 50 frames, these 60 frames in a safe area would be enough if
        // the timer ran.
        UnityPlayer.Step(60);
        Messenger.Broadcast(GameEvents.EventSequenceBegin);
        // The sequence begins before the safe area is left, so the timer stays held through the
        // next 60 frames.
        Messenger.Broadcast(GameEvents.OnLeaveSafeArea);
        UnityPlayer.Step(60);
        Assert.False(roamer.canSpawn);
        Messenger.Broadcast(GameEvents.EventSequenceEnd);
        // Only after the sequence ends does the timer run: 55 frames cover the 1 s.
        UnityPlayer.Step(55);
        Assert.True(roamer.canSpawn);

        // Disabling clears both the enabled flag and canSpawn. Re-enabling restores canSpawn at
        // once, since the respawn time has already passed.
        DevConsole.singleton.ExecuteCommand("DisableRoamer SCP106");
        Assert.False(roamer.roamerIsEnabled);
        Assert.False(roamer.canSpawn);
        DevConsole.singleton.ExecuteCommand("EnableRoamer SCP106");
        Assert.True(roamer.canSpawn);
        // With _resetTimerOnCompletingObjective set, a completed objective starts the respawn wait
        // over.
        Messenger.Broadcast(QuestEvents.ObjectiveCompleted, "ventRoom");
        Assert.False(roamer.canSpawn);
        // Brought in front of the player, and spawned there only when asked to.
        DevConsole.singleton.ExecuteCommand("SpawnRoamingEntityHere SCP106 false");
        Assert.True(roamer.isDespawned);
        // The roamer is placed about 1 m in front of the player, within 1.6 m of that point.
        Assert.True(Vector3.Distance(player.transform.position + player.transform.forward, roamer.transform.position) < 1.6f);
        DevConsole.singleton.ExecuteCommand("SpawnRoamingEntityHere SCP106 true");
        Assert.False(roamer.isDespawned);

        // Six status changes, ending with the re-enable; neither the objective's reset nor the
        // spawn commands add an entry.
        Assert.Equal(new[] { (true, false), (true, false), (true, false), (true, false), (false, false), (true, true) }, statuses);
        // Names come back in the order the roamers were created.
        Assert.Equal(new[] { "SCP106", "SCP173" }, GameServices.entityGenerator.GetEntityNames());
    }

    /// <summary>
    /// SCP-106's prefab: its roamer (respawning after 1 s), pathfinder, animations (a 1 s spawn clip), collider, attack
    /// point and corrosion printers.
    /// </summary>
    private static SCP106 NewSCP106()
    {
        var entity = new GameObject("SCP106(Clone)");
        entity.SetActive(false);
        RoamingEntity roamer = AddRoamer(entity, "SCP106", 1f);
        var scp106 = entity.AddComponent<SCP106>();
        var animancer = entity.AddComponent<Animancer.AnimancerComponent>();
        entity.AddComponent<Seeker>();
        var pathfinder = entity.AddComponent<AIPath>();
        var walker = Set(Set(entity.AddComponent<MovingUnitAnimator>(), "_animancer", animancer), "_pathfinder", pathfinder);
        Set(scp106, "_roamingEntity", roamer);
        Set(scp106, "_pathfinder", pathfinder);
        Set(scp106, "_animancer", animancer);
        Set(scp106, "_movingUnitAnimator", walker);
        Set(scp106, "_mainCollider", entity.AddComponent<CapsuleCollider>());
        // Each name becomes a field such as _attackAnimation, and every clip lasts 1 s.
        foreach (string clip in new[] { "_attack", "_wallTeleport", "_spawn", "_floorTeleport", "_despawn", "_despawnOnDeath", "_idle", "_fireCannon" })
        {
            Set(scp106, clip + "Animation", new Animancer.ClipState.Transition { Clip = new AnimationClip { length = 1f } });
        }
        scp106.attackPoint = new GameObject("AttackPoint").transform; // its hand, at the height of the player's centre
        scp106.attackPoint.SetParent(entity.transform);
        scp106.attackPoint.localPosition = Vector3.up;
        // Points at the 40 s Despawn timer that AddRoamer put in the same container.
        scp106.despawnTimer = new BetterTimerReference { timerContainer = entity.GetComponent<BetterTimerContainer>(), timerName = "Despawn" };
        scp106.spawnCorrosionPrinter = entity.AddComponent<LlockhamIndustries.Decals.Printer>();
        scp106.attackCorrosionPrinter = entity.AddComponent<LlockhamIndustries.Decals.Printer>();
        entity.SetActive(true);
        return scp106;
    }

    [Fact]
    public void SCP106RisesNearThePlayerOnceItMaySpawnHuntsThemDownAndStrikes()
    {
        SCP106 scp106 = NewSCP106();
        Assert.Equal("Despawn 106", scp106.currentBehavior.name);
        // Before its first spawn, SCP-106 waits despawned, parked at a height of 9999.
        Assert.Equal(9999f, scp106.transform.position.y);
        PressStart();

        // After the 1 s respawn (about 50 frames), it has 60 frames to start rising.
        Assert.True(UnityPlayer.StepUntil(() => scp106.currentBehavior.name == "Spawn 106", 60));
        // The reach of 6.5 m times 1.42, a little over √2, allows a spawn point at a corner of a
        // square reach rather than along an axis.
        Assert.True(Vector3.Distance(player.transform.position, scp106.transform.position) < 6.5f * 1.42f);
        Assert.True(UnityPlayer.StepUntil(() => scp106.currentBehavior.name == "106's Hunt", 60));
        Assert.True(UnityPlayer.StepUntil(() => scp106.currentBehavior.name == "106's Attack", 400)); // round the grid's nodes, walking its last 6 m
        scp106.gameObject.SendMessage("OnAttackAnimationDamageEvent"); // the attack clip's event

        // One strike leaves health between 65 and 75.
        Assert.InRange(player.health, 65f, 75f);
        Assert.False(scp106.GetComponent<RoamingEntity>().isDespawned);
        // The chase begins and has not ended while SCP-106 stays out.
        Assert.Equal(new[] { GameEvents.ChaseSequenceBegin }, broadcasts);
    }

    [Fact]
    public void SCP106SinksAwayWhenThePlayerDies()
    {
        SCP106 scp106 = NewSCP106();
        PressStart();
        Assert.True(UnityPlayer.StepUntil(() => scp106.currentBehavior.name == "106's Hunt", 150));

        // The kill takes effect within the same call: the very next lines see SCP-106 despawning
        // and disabled.
        player.InstaKill(new AttackerData());

        Assert.Equal("Despawn 106", scp106.currentBehavior.name);
        Assert.False(scp106.enabled);
        // It sinks back to the parking height of 9999 within 100 frames, and only then counts as
        // despawned.
        Assert.True(UnityPlayer.StepUntil(() => scp106.transform.position.y == 9999f, 100));
        Assert.True(scp106.GetComponent<RoamingEntity>().isDespawned);
        // Death ends the chase, so the log holds both the begin and the end.
        Assert.Equal(new[] { GameEvents.ChaseSequenceBegin, GameEvents.ChaseSequenceEnd }, broadcasts);
    }

    [Fact]
    public void SCP106YeetsAPlayerWhoStaysCloseButOutOfReachAndItsWaveKeepsToItsChance()
    {
        SCP106 scp106 = NewSCP106();
        Set(Set(scp106, "corrosionWaveChance", 0f), "corrosionWaveRechargeTime", 0f); // in range and recharged, the wave never fires
        // The player faces +x, so position plus forward is (7.5, 1, 6.5).
        player.transform.position = new Vector3(6.5f, 1f, 6.5f);
        player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        // Four walls 1 m from the player on each side, each 3.2 m long and 2 m high, boxing the
        // player into 2 by 2 m.
        foreach (var (center, size) in new[] { (new Vector3(5.5f, 1f, 6.5f), new Vector3(0.2f, 2f, 3.2f)), (new Vector3(7.5f, 1f, 6.5f), new Vector3(0.2f, 2f, 3.2f)),
            (new Vector3(6.5f, 1f, 5.5f), new Vector3(3.2f, 2f, 0.2f)), (new Vector3(6.5f, 1f, 7.5f), new Vector3(3.2f, 2f, 0.2f)) })
        {
            var wall = new GameObject("Wall") { layer = 8 }.AddComponent<BoxCollider>(); // walls all round the player
            wall.transform.position = center;
            wall.size = size;
        }
        // The rescan marks the nodes under layer-8 walls as blocked, so the grid offers no path to
        // the player.
        graph.collision.mask = 1 << 8;
        graph.Scan();
        var point = new GameObject("SpawnPoint").transform;
        // Outside the west wall, 3.5 m from the player.
        point.position = new Vector3(3f, 0f, 6.5f);
        PressStart();

        scp106.SpawnWithParams(Set(new EntitySpawnParams(), "_spawnLocation", point));
        Assert.True(UnityPlayer.StepUntil(() => player.IsDead, 300));

        // Although the player is out of reach, they die, and SCP-106 ends up exactly 1 m in front
        // of them.
        Assert.True(Vector3.Distance(player.transform.position + player.transform.forward, scp106.transform.position) < 0.01f);
        Assert.Equal("Despawn 106", scp106.currentBehavior.name);
    }

    /// <summary>A prefab of the given name in the asset caches' entity list.</summary>
    private GameObject EntityPrefab(string name)
    {
        var prefab = new GameObject(name);
        // Parented under the inactive assets object, so the prefab never takes part in play
        // itself.
        prefab.transform.SetParent(assets);
        entities.Add(prefab);
        return prefab;
    }

    /// <summary>A 2 m box trigger on the player's layers at the given place, streamed in with its room.</summary>
    internal static EventTrigger NewTrigger(Vector3 position)
    {
        var trigger = new GameObject("Trigger").AddComponent<EventTrigger>();
        trigger.transform.position = position;
        trigger.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
        // Puts the trigger on the player's layers so the player's collider sets it off.
        trigger.SetDefaultLayers();
        // Passing null makes the call as if the trigger's room had just streamed in.
        trigger.OnStreamableEnable(null);
        return trigger;
    }

    /// <summary>The player walks into the trigger at the given place and back out.</summary>
    private void WalkThrough(Vector3 position)
    {
        Vector3 start = player.transform.position;
        player.transform.position = position;
        // Two frames inside and two back at the start, enough for the trigger to notice both the
        // entry and the exit.
        UnityPlayer.Step(2);
        player.transform.position = start;
        UnityPlayer.Step(2);
    }

    [Fact]
    public void ARoomSpawnerBringsItsEntityOutOnceWhenThePlayerStepsIntoItsTrigger()
    {
        EntityPrefab("SCP-1499-1");
        var point = new GameObject("SpawnPoint").transform;
        point.position = new Vector3(5f, 0f, 5f);
        point.rotation = Quaternion.Euler(0f, 90f, 0f);
        var spawnerObject = new GameObject("EntitySpawner");
        spawnerObject.SetActive(false);
        var spawner = spawnerObject.AddComponent<EntitySpawner>();
        // The id component is read from the object; the saved flag's key is built from it.
        Set(spawner, "_id", spawnerObject.GetComponent<SerializedIDComponent>());
        Set(spawner, "entityName", "SCP-1499-1");
        Set(spawner, "spawnTransform", point);
        Set(spawner, "spawnOnTrigger", NewTrigger(new Vector3(0f, 1f, 5f)));
        Set(spawner, "_saveSpawnedState", true);
        // No linked effects act on the spawned entity.
        Set(spawner, "_spawnedEntityEffects", new ISpawnedEntityLinker[0]);
        spawnerObject.SetActive(true);
        // Activation alone does not arm the spawner; it also needs its room's stream-in call.
        spawner.OnStreamableEnable(null);
        UnityPlayer.Step(2);

        WalkThrough(new Vector3(0f, 1f, 5f));
        // The second pass spawns nothing, leaving a single entity.
        WalkThrough(new Vector3(0f, 1f, 5f));

        GameObject spawned = Assert.Single(map.activeEntities);
        Assert.Equal("SCP-1499-1(Clone)", spawned.name);
        Assert.Equal(point.position, spawned.transform.position);
        Assert.Equal(point.rotation, spawned.transform.rotation);
        // The key has the form EntitySpawner_<id>_hasSpawned, and its saved value is true once the
        // spawner has fired.
        Assert.True(GameServices.gameSaver.cachedFile.Load<bool>($"EntitySpawner_{spawnerObject.GetComponent<SerializedIDComponent>().id}_hasSpawned"));

        // The room streams in again from the saved game: the spawner stays spent.
        var reloaded = Object.Instantiate(spawnerObject).GetComponent<EntitySpawner>();
        reloaded.OnStreamableEnable(null);
        // The copy fires nothing, and the map still holds only the first entity.
        WalkThrough(new Vector3(0f, 1f, 5f));
        Assert.Single(map.activeEntities);
    }

    [Fact]
    public void ATriggeredSpawnerBringsSCP106ToItsSpawnPointAndIsSpentAfterwards()
    {
        SCP106 scp106 = NewSCP106();
        NewRoamer("SCP173", 1f);
        // Announces the game loaded, with both roamers already in place for the generator to look
        // up.
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        var point = new GameObject("SpawnWall").transform;
        point.position = new Vector3(-4f, 0f, 2f);
        var spawnerObject = new GameObject("TriggeredEntitySpawner");
        spawnerObject.SetActive(false);
        var spawner = spawnerObject.AddComponent<TriggeredEntitySpawner>();
        Set(spawner, "_entityName", "SCP106");
        Set(spawner, "_params", Set(new EntitySpawnParams(), "_spawnLocation", point));
        Set(spawner, "_trigger", NewTrigger(new Vector3(0f, 1f, 5f)));
        spawnerObject.SetActive(true);
        SetGameState(GameState.active);
        UnityPlayer.Step(2);

        WalkThrough(new Vector3(0f, 1f, 5f));

        // Right after the trigger, SCP-106 is rising at the spawn point, not at a place of its own
        // choosing.
        Assert.Equal("Spawn 106", scp106.currentBehavior.name);
        Assert.Equal(point.position, scp106.transform.position);
        Assert.Equal(new[] { GameEvents.ChaseSequenceBegin }, broadcasts);
        scp106.Despawn();
        // Once despawned, a second walk through the trigger brings nothing: SCP-106 stays in
        // Despawn 106.
        WalkThrough(new Vector3(0f, 1f, 5f));
        Assert.Equal("Despawn 106", scp106.currentBehavior.name);
    }

    [Fact]
    public void AFollowerJoinsThePlayerAndHoldingTheDismissKeySendsItAway()
    {
        var ui = new GameObject("GameUI");
        ui.SetActive(false);
        var hintField = new GameObject("HintText").AddComponent<TMPro.TextMeshProUGUI>();
        var hints = Set(ui.AddComponent<HintMessageDisplay>(), "_displayField", hintField);
        Set(hints, "_displayIcon", new GameObject("HintIcon").AddComponent<UnityEngine.UI.Image>());
        Set(hints, "_hintContainer", new GameObject("HintBox").AddComponent<UnityEngine.UI.Image>());
        var hud = Set(ui.AddComponent<PlayerHUD>(), "_hintDisplay", hints);
        // GameUI reaches the HUD, the HUD reaches the hint display, and the hint display reaches
        // its text field, which the asserts read.
        Set(ui.AddComponent<GameUI>(), "_hud", Set(hud, "_thisCanvas", new GameObject("HUD").AddComponent<Canvas>()));
        var iconPrefab = new GameObject("FollowerIcon");
        iconPrefab.transform.SetParent(assets);
        // The icon prefab sits under the inactive assets object; its image is a BetterImage, which
        // is a UI Image.
        var icon = Set(iconPrefab.AddComponent<GALRANIA.Entities.Followers.FollowerIcon>(), "image", iconPrefab.AddComponent<TheraBytes.BetterUi.BetterImage>());
        Set(icon, "_mask", new GameObject("Mask").AddComponent<RectTransform>());
        // The mask action is named after the Rewired action the test holds down.
        var mask = Set(ui.AddComponent<UIMaskAction>(), "actionName", "Dismiss Follower");
        Set(Set(ui.AddComponent<GALRANIA.Entities.Followers.PlayerFollowersUI>(), "iconPrefab", iconPrefab), "maskAction", mask);
        ui.SetActive(true);
        Set(player, "_playerFollowers", player.gameObject.AddComponent<GALRANIA.Entities.Followers.PlayerFollowers>());
        (Engine.playerInput = new GameObject("InputController").AddComponent<GALRANIA.Movement.InputController>()).mouseLook = new GALRANIA.Movement.MouseLook();
        var follower = Set(new GameObject("SCP-131-A").AddComponent<GALRANIA.Entities.Followers.PlayerFollower>(), "_followerData",
            new GALRANIA.Entities.Followers.FollowerData { followerName = "SCP-131-A" });
        var stops = new List<bool>();
        follower.onStopFollowing += dismissed => stops.Add(dismissed);
        NewRoamer("SCP106", 1f); // the roamers the entity generator looks up once the game has loaded
        NewRoamer("SCP173", 1f);
        Messenger.Broadcast(LoadEvents.GameLoadComplete);
        SetGameState(GameState.active);
        UnityPlayer.Step();

        follower.StartFollowing();
        UnityPlayer.Step(2);
        Assert.True(follower.isFollowing);
        Assert.Equal(new[] { follower }, player.playerFollowers.currentFollowers);
        // The hint names the follower and the dismiss key.
        Assert.Equal("SCP-131-A has started following you. Hold G to dismiss", hintField.text);

        // The button is held for 70 frames, then released.
        Rewired.ReInput.players.GetPlayer(0).SetButton("Dismiss Follower", true);
        UnityPlayer.Step(70);
        Rewired.ReInput.players.GetPlayer(0).SetButton("Dismiss Follower", false);

        Assert.False(follower.isFollowing);
        Assert.False(player.playerFollowers.hasFollowers);
        // The stop event passes true because the follower was dismissed, not lost some other way.
        Assert.Equal(new[] { true }, stops);
        // The stop hint appears only later, within 400 frames.
        Assert.True(UnityPlayer.StepUntil(() => hintField.text == "SCP-131-A has stopped following you.", 400));

        // Two follow; dismissing the first leaves the second's icon shown and selected.
        var first = Set(new GameObject("SCP-131-B").AddComponent<GALRANIA.Entities.Followers.PlayerFollower>(), "_followerData",
            new GALRANIA.Entities.Followers.FollowerData { followerName = "SCP-131-B" });
        var second = Set(new GameObject("SCP-131-C").AddComponent<GALRANIA.Entities.Followers.PlayerFollower>(), "_followerData",
            new GALRANIA.Entities.Followers.FollowerData { followerName = "SCP-131-C" });
        int started = 0;
        second.onStartFollowing += () => started++;
        first.StartFollowing();
        // Started without a hint, the follower still raises its start event once.
        second.StartFollowing(false); // as SCP-131 loaded in follower mode: no hint, but its start
        UnityPlayer.Step(2);
        Assert.Equal(1, started);
        Rewired.ReInput.players.GetPlayer(0).SetButton("Dismiss Follower", true);
        // A single hold dismisses only one follower, the first.
        Assert.True(UnityPlayer.StepUntil(() => player.playerFollowers.currentFollowers.Count == 1, 70));
        Rewired.ReInput.players.GetPlayer(0).SetButton("Dismiss Follower", false);
        UnityPlayer.Step(2);
        Assert.Equal(new[] { second }, player.playerFollowers.currentFollowers);
        var shown = ui.GetComponentsInChildren<GALRANIA.Entities.Followers.FollowerIcon>();
        // The one remaining icon carries the second follower's data.
        Assert.Same(second.followerData, Get(Assert.Single(shown), "data"));
    }

    [Fact]
    public void SCP650SpawnsOnEntryAndOnceSeenAppearsBehindThePlayerWhoLooksAway()
    {
        var head = new GameObject("PlayerCamera"); // the player's eyes, looking along +z
        head.transform.position = new Vector3(0f, 1.6f, 0f);
        var camera = head.AddComponent<Camera>();
        camera.farClipPlane = 50f;
        // Only the Default layer blocks the camera's view of SCP-650.
        Set(head.AddComponent<GALRANIA.LookObjects.PlayerLookCamera>(), "cam", camera).obstacleLayer = LayerMask.GetMask("Default");
        GameObject prefab = EntityPrefab("SCP650");
        var body = prefab.AddComponent<BoxCollider>();
        // A 0.6 by 2 by 0.6 m body standing on the ground, which the look check tests as a single
        // piece.
        body.size = new Vector3(0.6f, 2f, 0.6f);
        body.center = new Vector3(0f, 1f, 0f);
        var look = prefab.AddComponent<GALRANIA.LookObjects.LookObject>();
        look.lookColliders = new List<GALRANIA.LookObjects.LookCollider> { new GALRANIA.LookObjects.LookCollider { collider = body, subdivisions = 1 } };
        var mesh = new GameObject("Mesh");
        mesh.transform.SetParent(prefab.transform);
        var statue = Set(Set(prefab.AddComponent<SCP650>(), "lookObject", look), "mesh650", mesh);
        Set(Set(statue, "collider650", body), "animationController", prefab.AddComponent<Animancer.AnimancerComponent>());
        Set(statue, "_poses", new[] { new AnimationClip() });
        new GameObject("SCP650Controller").AddComponent<SCP650Controller>();
        var point = new GameObject("SpawnPoint").transform;
        // Placed 8 m ahead of the player's gaze; the trigger at z = 4 lies between them.
        point.position = new Vector3(0f, 0f, 8f);
        var spawnerObject = new GameObject("SCP650Spawner");
        spawnerObject.SetActive(false);
        var spawner = Set(spawnerObject.AddComponent<SCP650Spawner>(), "spawnTransform", point);
        Set(spawner, "spawnTrigger", NewTrigger(new Vector3(0f, 1f, 4f)));
        spawnerObject.SetActive(true);
        spawner.OnStreamableEnable(null);
        PressStart();

        WalkThrough(new Vector3(0f, 1f, 4f));
        SCP650 scp650 = Assert.Single(map.activeEntities).GetComponent<SCP650>();
        Assert.Equal(point.position, scp650.transform.position);
        // The trigger spawned it within sight, and within 5 frames the sighting sets the state
        // flag.
        Assert.True(UnityPlayer.StepUntil(() => GameServices.stateStore.GetBool(SCP650.STATE_FLAG_NAME).Get(), 5));
        Assert.Same(player.transform, scp650.target);

        // Turning to +x leaves SCP-650 out of view.
        head.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Assert.True(UnityPlayer.StepUntil(() => scp650.transform.position.z < 0f, 400));

        // It moves to about 2 m behind the player, within 1 m of (0, 0, -2).
        Assert.True(Vector3.Distance(new Vector3(0f, 0f, -2f), scp650.transform.position) < 1f);
        Vector3 toPlayer = player.transform.position - scp650.transform.position;
        toPlayer.y = 0f;
        Assert.True(Vector3.Dot(scp650.transform.forward, toPlayer.normalized) > 0.999f); // posed upright, facing them
        WalkThrough(new Vector3(0f, 1f, 4f));
        // A second walk through the trigger does not add another SCP-650.
        Assert.Single(map.activeEntities);

        // Its high activity ends 60 s after the sighting; after 240 to 359 s of low activity a high phase of 30 to 59 s follows.
        Assert.True(UnityPlayer.StepUntil(() => !(bool)Get(scp650, "highActivity"), 3000));
        // At 0.02 s per frame, 3000 frames cover the 60 s after the sighting, and 18000 frames
        // cover 360 s, just over the longest 359 s low phase.
        Assert.True(UnityPlayer.StepUntil(() => (bool)Get(scp650, "highActivity"), 18000));
        float highSince = Time.time;
        Assert.True(UnityPlayer.StepUntil(() => !(bool)Get(scp650, "highActivity"), 3000));
        // The high phase lasts 30 to 59 s, so the 3000-frame wait fits it.
        Assert.InRange(Time.time - highSince, 30f, 60f);
    }

    /// <summary>SCP-178's being: pathfinder, animations, its body collider and the trigger that notices a touch.</summary>
    private SCP178EntityController NewSCP178Controller()
    {
        GameObject prefab = EntityPrefab("SCP178-1");
        var being = prefab.AddComponent<SCP178Entity>();
        var animancer = prefab.AddComponent<Animancer.AnimancerComponent>();
        var pathfinder = prefab.AddComponent<AIPath>();
        Set(Set(being, "_pathfinder", pathfinder), "_animator", animancer);
        Set(being, "_movingUnitAnimator", Set(Set(prefab.AddComponent<MovingUnitAnimator>(), "_animancer", animancer), "_pathfinder", pathfinder));
        foreach (string clip in new[] { "_staticIdle", "_fidgetIdle", "_walk", "_horizontalAttack", "_verticalAttack" })
        {
            Set(being, clip, new AnimationClip());
        }
        // Both hands are set to the body's own transform.
        Set(Set(being, "_collider", prefab.AddComponent<CapsuleCollider>()), "leftHandTransform", prefab.transform);
        var notifier = new GameObject("IrritationNotifier");
        notifier.transform.SetParent(prefab.transform);
        Set(Set(being, "irritationNotifier", notifier.AddComponent<InstanceEventTrigger>()), "rightHandTransform", prefab.transform);
        // Listeners added here log layer visibility into the same broadcast list as the chase
        // events.
        Messenger.AddListener<string>(GameEvents.PlayerCanSeeLayer, layer => broadcasts.Add("can see " + layer));
        Messenger.AddListener<string>(GameEvents.PlayerCantSeeLayer, layer => broadcasts.Add("can't see " + layer));
        // Created last, after its being's prefab is in the entity list.
        return new GameObject("SCP178EntityController").AddComponent<SCP178EntityController>();
    }

    [Fact]
    public void SCP178BeingsShowAroundThePlayerWithTheGlassesOnAndLeaveAfterTheyComeOff()
    {
        SCP178EntityController controller = NewSCP178Controller();
        PressStart();

        controller.GlassesPutOn();
        List<GameObject> beings = new List<GameObject>(map.activeEntities);
        // One or two beings appear with the default settings.
        Assert.InRange(beings.Count, 1, 2);
        foreach (GameObject being in beings)
        {
            // A random point on a 1 m node whose centre is 5 to 15 m away.
            Assert.InRange(Vector3.Distance(player.transform.position, being.transform.position), 5f - 0.71f, 15f + 0.71f);
            Assert.Equal("178 idle", being.GetComponent<SCP178Entity>().currentBehavior.name);
        }
        controller.GlassesTakenOff();
        UnityPlayer.Step(395);
        // The test for each being relies on Unity's object-to-bool conversion, which turns false
        // once the object is destroyed. After 395 frames all the beings still exist.
        Assert.All(beings, being => Assert.True(being));
        UnityPlayer.Step(10);

        // By 405 frames, about 8 s at 0.02 s per frame, every being is gone.
        Assert.All(beings, being => Assert.False(being));
        // Putting the glasses on reveals layer 178, and taking them off hides it again.
        Assert.Equal(new[] { "can see 178", "can't see 178" }, broadcasts);

        // In a corridor with only two nodes 5 to 15 m away, three beings are asked for: the two places are taken.
        graph.SetDimensions(12, 1, 1f);
        graph.Scan();
        // Asks for at least 3 beings, more than the two free places.
        Set(Set(controller, "minActiveEntities", 3), "maxActiveEntities", 4);
        controller.GlassesPutOn();
        // Only live entries are counted; beings destroyed earlier may still be in the list.
        Assert.Equal(2, map.activeEntities.FindAll(being => being).Count);
    }

    [Fact]
    public void AggravatedSCP178BeingsStayWithoutTheGlassesAndHuntThePlayerDown()
    {
        SCP178EntityController controller = NewSCP178Controller();
        PressStart();
        controller.GlassesPutOn();
        SCP178Entity being = map.activeEntities[0].GetComponent<SCP178Entity>();

        controller.SetEntitiesHostile();
        controller.GlassesTakenOff();
        // A hostile being switches straight to attacking when the glasses come off, instead of
        // leaving.
        Assert.Equal("178 attack", being.currentBehavior.name);
        Assert.True(UnityPlayer.StepUntil(() => Vector3.Distance(player.transform.position, being.transform.position) <= 2f, 500)); // from up to 15 m, along the grid
        being.gameObject.SendMessage("DoVerticalAttack"); // the attack clip's event
        // After 450 frames the being is still there; hostility keeps it past the time non-hostile
        // beings need to leave.
        UnityPlayer.Step(450);

        Assert.True(being);
        // One vertical attack leaves health between 71 and 80.
        Assert.InRange(player.health, 71f, 80f);
    }

    /// <summary>The A* grid's nodes within the given distance of the player are blocked, the others open.</summary>
    private void BlockGroundAround(float distance)
    {
        // A 100 m box around the origin reaches every node of the grid.
        foreach (GraphNode node in graph.GetNodesInRegion(new Bounds(Vector3.zero, Vector3.one * 100f)))
        {
            // A node is open only when it lies farther from the player than the given distance.
            node.Walkable = Vector3.Distance((Vector3)node.position, player.transform.position) > distance;
        }
    }

    [Fact]
    public void CreaturesRiseAsFarFromThePlayerAsTheirSearchesReach()
    {
        // SCP-106 searches 6 m each way: with the ground blocked to 4.5 m, it rises beyond that.
        BlockGroundAround(4.5f);
        SCP106 scp106 = NewSCP106();
        PressStart();
        Assert.True(UnityPlayer.StepUntil(() => scp106.currentBehavior.name == "Spawn 106", 60));
        // The lower bound is the blocked radius less 0.71 m for the node's diagonal; the upper
        // bound is the same square reach as in the hunt test.
        Assert.InRange(Vector3.Distance(player.transform.position, scp106.transform.position), 4.5f - 0.71f, 6.5f * 1.42f);

        // SCP-178's beings search 15 m: with the ground blocked to 11 m, they show beyond that.
        BlockGroundAround(11f);
        NewSCP178Controller().GlassesPutOn();
        // Only entities with SCP178Entity are kept, so SCP-106 is left out.
        List<GameObject> beings = map.activeEntities.FindAll(e => e.GetComponent<SCP178Entity>());
        Assert.NotEmpty(beings);
        Assert.All(beings, being => Assert.InRange(Vector3.Distance(player.transform.position, being.transform.position), 11f - 0.71f, 15f + 0.71f));
    }
}
