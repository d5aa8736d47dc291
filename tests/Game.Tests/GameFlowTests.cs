/*
 * Xunit tests that drive the game from the main menu through loading, play, quicksave, quickload,
 * the load-game screen, return to the menu and the playground, by stepping frames with
 * UnityPlayer.Step and StepUntil and asserting on Engine, GameServices, loaded scenes and
 * Messenger events. Boot builds the menu after BootEngine, a GameUI and a BundleContent that
 * refills AssetCaches each frame, and StartGame carries Boot on to active play by holding
 * Interact. The save tests read the quicksave file back through ES3. The nested types at the end
 * give a one-room map whose seed hash, spawn point and "Reception" location the assertions check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GALRANIA.GameData;
using GALRANIA.Items;
using GALRANIA.Messages;
using GALRANIA.Movement;
using GALRANIA.SaveLoad;
using GALRANIA.UI;
using GALRANIA.Streaming;
using GALRANIA.World;
using GALRANIA.WorldGen;
using GALRANIA.Animations;
using HighlightingSystem;
using InteractionHandler = GALRANIA.Interactables.InteractionHandler;
using TargetFinder = GALRANIA.Interactables.TargetFinder;
using Rewired;
using SickDev.DevConsole;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The game's flow around play: a new game (quick or custom) loads through GameLoader, World and Map to "press
/// Interact"; quicksave and quickload; the load-game screen; back to the menu and quit; the playground.
/// </summary>
public class GameFlowTests : GameTest
{
    [Fact]
    public void QuickGameLoadsTheWorldAndStartsPlayOnInteract()
    {
        MainMenu menu = Boot();
        // Listeners are registered before OnQuickGame so that GameLoadBegin, raised at the start
        // of loading, is recorded too.
        var order = new List<string>();
        // Each foreach iteration has its own copy of name, so each lambda appends its own event
        // name rather than the last one.
        foreach (string name in new[] { LoadEvents.GameLoadBegin, LoadEvents.MapLoadComplete, LoadEvents.GameLoadComplete, LoadEvents.PlayerPressedStart })
        {
            Messenger.AddListener(name, () => order.Add(name));
        }

        menu.OnQuickGame();
        // StepUntil returns whether the condition came true within the step limit, so a load that
        // stalls fails the assertion instead of hanging.
        Assert.True(UnityPlayer.StepUntil(() => GameServices.gameLoader.LoadingComplete, 1000));
        // Ten more frames with no input pass, and the next assertion shows the game still waits in
        // loading rather than starting on its own.
        UnityPlayer.Step(10);

        Assert.Equal(GameState.loading, Engine.GameState);
        // The quick game's default name has a dash; the blank-name default in the custom-game
        // test, "D9341", does not.
        Assert.Equal("D-9341", GameServices.gameLoader.GameParams.playerName);
        // (3, 0, 4) is the spawn given to the SpawnPlacer in Database(), so this checks that the
        // map's placer moved the player.
        Assert.Equal(new Vector3(3, 0, 4), Engine.player.transform.position);
        Assert.Same(Engine.player.PlayerCamera.camera, Engine.gameCamera);
        // Unity appends "(Clone)" to instantiated objects, so this finds the SCP106 roamer prefab
        // spawned from BundleContent.entities.
        Assert.NotNull(GameObject.Find("SCP106(Clone)"));
        // Two active entities, the same count as the two names in the map's _roamingEntities list.
        Assert.Equal(2, Engine.world.currentMap.activeEntities.Count);
        // Three of the four events so far; PlayerPressedStart is only raised once Interact is
        // pressed.
        Assert.Equal(3, order.Count);

        // The button stays held for the rest of this test; StartGame releases it.
        ReInput.players.GetPlayer(0).SetButton("Interact", true);
        Assert.True(UnityPlayer.StepUntil(() => Engine.GameState == GameState.active, 10));
        UnityPlayer.Step(2);
        Assert.Equal(new[] { LoadEvents.GameLoadBegin, LoadEvents.MapLoadComplete, LoadEvents.GameLoadComplete, LoadEvents.PlayerPressedStart }, order);
        // After play starts the menu scene is unloaded, whereas before Interact it is still
        // loaded.
        Assert.False(SceneManager.GetSceneByName(SceneLoader.MENU_SCENE).isLoaded);
        Assert.True(Engine.player.PlayerCamera.camera.enabled);
    }

    [Fact]
    public void CustomGameTakesTheTypedNameSeedAndLoreChoiceWithDefaultsForBlanks()
    {
        Boot();
        // The screen stays inactive while its fields are assigned, so the CustomGame component's
        // Awake and OnEnable only run at SetActive(true) with every reference in place.
        var screen = new GameObject("CustomGame");
        screen.SetActive(false);
        var custom = screen.AddComponent<CustomGame>();
        custom.playerNameInput = new GameObject("Name").AddComponent<TMP_InputField>();
        custom.mapSeedInput = new GameObject("Seed").AddComponent<TMP_InputField>();
        custom.loreFriendlyToggle = new GameObject("Lore").AddComponent<Toggle>();
        custom.loreFriendlyText = new GameObject("LoreText").AddComponent<TextMeshProUGUI>();
        // Writing m_IsOn sets the toggle's state without invoking onValueChanged; the isOn setter
        // used below does invoke it.
        Set(custom.loreFriendlyToggle, "m_IsOn", true);
        screen.SetActive(true);

        custom.playerNameInput.text = "Dr. Bright";
        custom.mapSeedInput.text = "Seed 42";
        custom.loreFriendlyToggle.isOn = false;
        custom.PlayButtonClicked();
        // GameParams is read at once after the click, before any step, so it already holds the
        // typed values.
        GameParams typed = GameServices.gameLoader.GameParams;
        Assert.True(UnityPlayer.StepUntil(() => GameServices.gameLoader.LoadingComplete, 1000));
        // The seed hash that reached OneRoomGenerator.Generate is the one stored in the GameParams
        // built from the typed seed.
        Assert.Equal(typed.gameSeedHash, ((OneRoomMap)Engine.world.currentMap.generatedMap).seedHash);
        // A name of only spaces and an empty seed both count as blank.
        custom.playerNameInput.text = "  ";
        custom.mapSeedInput.text = "";
        custom.PlayButtonClicked();
        GameParams blank = GameServices.gameLoader.GameParams;

        Assert.Equal(("Dr. Bright", "Seed 42", false), (typed.playerName, typed.gameSeed, typed.loreFriendly));
        Assert.True(custom.loreFriendlyText.gameObject.activeSelf);
        // A blank name falls back to "D9341".
        Assert.Equal("D9341", blank.playerName);
        // A blank seed is replaced by a generated seed of Engine.seedLength characters.
        Assert.Equal(Engine.seedLength, blank.gameSeed.Length);
        // Each play click gives a new gameId.
        Assert.NotEqual(typed.gameId, blank.gameId);
    }

    [Fact]
    public void QuickSaveKeyWritesTheGameToTheQuicksaveFile()
    {
        StartGame();
        // Moved away from the (3, 0, 4) spawn so the saved position can only come from this save.
        Engine.player.transform.position = new Vector3(7, 0, 8);
        var saveEvents = new List<string>();
        Messenger.AddListener(SaveEvents.GameSaveBegin, () => saveEvents.Add("begin"));
        Messenger.AddListener(SaveEvents.GameSaveEnd, () => saveEvents.Add("end"));

        // A quicksave file that cannot be written fails this save but not the next one.
        Directory.CreateDirectory(GameSaver.FULL_QUICKSAVE_FILENAME);
        Press("QuickSave");
        // Waits for the failed save to finish so isSaving is clear before the second attempt.
        Assert.True(UnityPlayer.StepUntil(() => !GameServices.gameSaver.isSaving, 200));
        Directory.Delete(GameSaver.FULL_QUICKSAVE_FILENAME);
        // Events from the failed attempt are dropped so the count below covers only the second
        // save.
        saveEvents.Clear();
        Press("QuickSave");
        // Both GameSaveBegin and GameSaveEnd must arrive for the second save.
        Assert.True(UnityPlayer.StepUntil(() => saveEvents.Count == 2, 200));

        Assert.True(File.Exists(GameSaver.FULL_QUICKSAVE_FILENAME));
        Assert.True(GameServices.gameLoader.GameParams.hasBeenSaved);
        // The file's keys are "gameParams", "player", "gameVersion" and "playerRoom"; the
        // load-game screen test writes the same keys.
        Assert.Equal(GameServices.gameLoader.GameParams.gameId, ES3.Load<GameParams>("gameParams", GameSaver.FULL_QUICKSAVE_FILENAME).gameId);
        Vector3 saved = ES3.Load<Player.PlayerData>("player", GameSaver.FULL_QUICKSAVE_FILENAME).position;
        Assert.Equal((7f, 8f), (saved.x, saved.z));
        Assert.Equal(Application.version, ES3.Load<string>("gameVersion", GameSaver.FULL_QUICKSAVE_FILENAME));
        // "playerRoom" is written by RoomLocations.SaveMapService from the Room placed at spawn.
        Assert.Equal("Reception", ES3.Load<PlayerLocationData>("playerRoom", GameSaver.FULL_QUICKSAVE_FILENAME).locationName);
    }

    [Fact]
    public void SavingIsRefusedDuringCutscenesChasesAndBlockingEvents()
    {
        StartGame();
        int refused = 0;
        Messenger.AddListener(SaveEvents.QuicksaveFailedEvent, () => refused++);
        GameSaver saver = GameServices.gameSaver;

        // StartGame ran DisableCutscenes, yet a broadcast OnCutsceneBegin still blocks saving
        // until OnCutsceneEnd.
        Messenger.Broadcast(GameEvents.OnCutsceneBegin);
        saver.CreateQuicksave();
        Messenger.Broadcast(GameEvents.OnCutsceneEnd);
        Messenger.Broadcast(GameEvents.ChaseSequenceBegin);
        saver.CreateQuicksave();
        Messenger.Broadcast(GameEvents.ChaseSequenceEnd);
        // Blocking events are counted per entry: after two adds and one remove, one "candy" is
        // left, so the third CreateQuicksave is refused as well, giving refused == 3.
        saver.AddSaveBlockingEventToList("candy");
        saver.AddSaveBlockingEventToList("candy");
        saver.RemoveSaveBlockingEventFromList("candy");
        saver.CreateQuicksave();
        // Five frames let any deferred save run, so the absent file below shows that no save
        // started.
        UnityPlayer.Step(5);

        Assert.Equal(3, refused);
        Assert.False(saver.isSaving);
        Assert.False(File.Exists(GameSaver.FULL_QUICKSAVE_FILENAME));
        // The second remove clears the last "candy", and CreateQuicksave then sets isSaving at
        // once, with no step between.
        saver.RemoveSaveBlockingEventFromList("candy");
        saver.CreateQuicksave();
        Assert.True(saver.isSaving);
    }

    [Fact]
    public void QuickLoadKeyRestartsAndRestoresTheQuicksaveEvenDuringAChase()
    {
        StartGame();
        string gameId = GameServices.gameLoader.GameParams.gameId;
        Engine.player.transform.position = new Vector3(7, 0, 8);
        GameServices.gameSaver.CreateQuicksave();
        // The quicksave holds position (7, 0, 8) and this game's gameId.
        Assert.True(UnityPlayer.StepUntil(() => !GameServices.gameSaver.isSaving, 200));
        // Moved far from the saved position so a restore is visible in x and z.
        Engine.player.transform.position = new Vector3(50, 0, 50);
        bool cleanedUp = false;
        Messenger.AddListener(LoadEvents.GameCleanedUp, () => cleanedUp = true);
        Messenger.Broadcast(GameEvents.ChaseSequenceBegin); // SCP-106 is chasing the player

        Press("QuickLoad");
        // Waiting on !isNewGame as well separates the load from the save from the earlier new
        // game, whose LoadingComplete is already true.
        Assert.True(UnityPlayer.StepUntil(() => GameServices.gameLoader.LoadingComplete && !GameServices.gameLoader.isNewGame, 2000));
        // A game restored from a quicksave also waits for Interact before play resumes.
        ReInput.players.GetPlayer(0).SetButton("Interact", true);
        Assert.True(UnityPlayer.StepUntil(() => Engine.GameState == GameState.active, 50));

        // GameCleanedUp shows the running game was torn down before the quicksave was loaded.
        Assert.True(cleanedUp);
        Assert.False(GameServices.gameLoader.isNewGame);
        Assert.Equal(gameId, Engine.world.gameParams.gameId);
        Assert.Equal((7f, 8f), (Engine.player.transform.position.x, Engine.player.transform.position.z));
        // Only one active Player remains, so the player from before the quickload is no longer
        // active.
        Assert.Single(Resources.FindObjectsOfTypeAll<Player>(), p => p.gameObject.activeInHierarchy);
        GameServices.gameSaver.CreateQuicksave(); // the chase ended with the game it was in
        Assert.True(GameServices.gameSaver.isSaving);
    }

    [Fact]
    public void QuickLoadBeforeThePlayerPressesStartReloadsTheScenes()
    {
        Boot().OnQuickGame();
        Assert.True(UnityPlayer.StepUntil(() => GameServices.gameLoader.LoadingComplete, 1000));
        // The menu scene is still loaded here, unlike after Interact in the first test.
        Assert.True(SceneManager.GetSceneByName(SceneLoader.MENU_SCENE).isLoaded); // start not pressed yet
        bool cleanedUp = false;
        Messenger.AddListener(LoadEvents.GameCleanedUp, () => cleanedUp = true);

        GameServices.gameLoader.LoadLatestQuicksave();

        // Quickloading at this point cleans up the game and loads the game scene again.
        Assert.True(UnityPlayer.StepUntil(() => cleanedUp && SceneManager.GetSceneByName(SceneLoader.GAME_SCENE).isLoaded, 200));
    }

    [Fact]
    public void QuickLoadIsRefusedWhileSavingAndForAnotherGamesQuicksave()
    {
        StartGame();
        Player player = Engine.player;
        bool reloading = false;
        Messenger.AddListener(LoadEvents.GameCleanedUp, () => reloading = true);

        GameServices.gameSaver.CreateQuicksave();
        // The first save completes, so the quicksave file holds this game's gameId.
        Assert.True(UnityPlayer.StepUntil(() => !GameServices.gameSaver.isSaving, 200));
        // The second save is still running when LoadLatestQuicksave is called, so that load is
        // refused.
        GameServices.gameSaver.CreateQuicksave();
        GameServices.gameLoader.LoadLatestQuicksave();
        Assert.True(UnityPlayer.StepUntil(() => !GameServices.gameSaver.isSaving, 200));
        // The file's gameParams is replaced with a new GameParams, whose gameId the test expects
        // to differ from the running game's, so the next load is refused as another game's save.
        ES3.Save("gameParams", new GameParams(), GameSaver.FULL_QUICKSAVE_FILENAME);
        GameServices.gameLoader.LoadLatestQuicksave();
        UnityPlayer.Step(20);

        // No cleanup happened, the game stays active and the Player object is the same instance.
        Assert.False(reloading);
        Assert.Equal(GameState.active, Engine.GameState);
        Assert.Same(player, Engine.player);
    }

    [Fact]
    public void LoadGameScreenShowsTheQuicksaveSummaryAndWarnsOnAnotherVersion()
    {
        // There is no Boot here: the screen is tested with only a GameLoader registered in
        // GameServices.
        GameServices.gameLoader = new GameObject("Engine").AddComponent<GameLoader>();
        string file = GameSaver.FULL_QUICKSAVE_FILENAME;
        // These five keys are what the screen reads for its summary.
        ES3.Save("gameVersion", "0.1-old", file);
        ES3.Save("gameSaveDate", "01/02/2020 03:04:05 PM", file);
        ES3.Save("gameParams", new GameParams("Ada", "ABCD1234"), file);
        ES3.Save("player", new Player.PlayerData { currentHealth = 42, maxPlayerHealth = 120 }, file);
        ES3.Save("playerRoom", new PlayerLocationData("Reception", "r1"), file);

        LoadGameScreen screen = LoadScreen();

        Assert.True(QuicksaveButton(screen).interactable);
        Assert.Equal("Load latest quicksave", Text(screen, "_quickSaveButtonText").text);
        // "0.1-old" differs from Application.version, so the version warning shows.
        Assert.True(Text(screen, "_mismatchWarning").gameObject.activeSelf);
        Assert.EndsWith("ABCD1234", Text(screen, "_gameSeed").text);
        // Player details combine the name from GameParams in bold with currentHealth and
        // maxPlayerHealth, giving "<b>Ada</b> 42 / 120".
        Assert.EndsWith("<b>Ada</b> 42 / 120", Text(screen, "_playerDetails").text);
        Assert.EndsWith("Reception", Text(screen, "_lastLocation").text);
        Assert.EndsWith("01/02/2020 03:04:05 PM", Text(screen, "_gameSavedOn").text);

        ES3.Save("gameVersion", Application.version, file);
        // Deactivating and reactivating makes the screen read the file again, which the assertion
        // after it relies on.
        screen.gameObject.SetActive(false);
        screen.gameObject.SetActive(true);
        Assert.False(Text(screen, "_mismatchWarning").gameObject.activeSelf);

        // With the file deleted the quicksave button is disabled, its label changes and the seed
        // text is switched off.
        File.Delete(file);
        screen.gameObject.SetActive(false);
        screen.gameObject.SetActive(true);
        Assert.False(QuicksaveButton(screen).interactable);
        Assert.Equal("No quicksaves exist", Text(screen, "_quickSaveButtonText").text);
        Assert.False(Text(screen, "_gameSeed").enabled);
    }

    [Fact]
    public void MainMenuButtonReturnsFromTheGameToAFreshMenu()
    {
        StartGame();
        bool cleanedUp = false;
        Messenger.AddListener(LoadEvents.GameCleanedUp, () => cleanedUp = true);
        // The pause screen stays inactive, so its Awake and OnEnable never run and only
        // MainMenuButton is tested.
        var pause = new GameObject("PauseScreen");
        pause.SetActive(false);

        pause.AddComponent<PauseScreen>().MainMenuButton();
        // The state changes to menu at once, before any frame is stepped.
        Assert.Equal(GameState.menu, Engine.GameState);
        // After cleanup the game scene is the active scene again, with the menu shown on top of
        // it.
        Assert.True(UnityPlayer.StepUntil(() => cleanedUp && SceneManager.GetActiveScene().name == SceneLoader.GAME_SCENE, 200));

        foreach (string scene in new[] { SceneLoader.MENU_SCENE, SceneLoader.GAME_SCENE, SceneLoader.OPTIONS_SCENE })
        {
            Assert.True(SceneManager.GetSceneByName(scene).isLoaded, scene);
        }
        Assert.Equal(GameState.menu, Engine.GameState);
        // The loader's generatedWorld field is cleared, so no map from the finished game is kept.
        Assert.Null(Get(GameServices.gameLoader, "generatedWorld"));
        // The time scale is back to 1 after leaving the game.
        Assert.Equal(1f, Time.timeScale);

        // A new MainMenu is built because the menu scene was loaded again; OnExit only sets
        // UnityPlayer.quitRequested here.
        MainMenu menu = Menu();
        menu.OnExit();
        Assert.True(UnityPlayer.quitRequested);
    }

    [Fact]
    public void PlaygroundLoadsThePlayerWithNoClipAndSpeed()
    {
        // The playground scene is loaded additively and given one step before the engine boots.
        SceneManager.LoadSceneAsync(SceneLoader.PLAYGROUND_SCENE, LoadSceneMode.Additive);
        UnityPlayer.Step();
        var prefabs = new GameObject("Prefabs");
        // The inactive Prefabs parent keeps the player prefab's components from running until it
        // is instantiated.
        prefabs.SetActive(false);
        var manager = new GameObject("PlaygroundManager").AddComponent<PlaygroundManager>();
        Set(manager, "_playerPrefab", PlayerPrefab(prefabs.transform));
        BootEngine();
        var pause = new GameObject("PauseScreen").AddComponent<PauseScreen>(); // the game scene's, unused here

        // Everything logged while the playground loads is captured, and no logged line may contain
        // "Exception".
        string log = CaptureLog(() => Assert.True(UnityPlayer.StepUntil(() => manager.isLoaded, 200)));
        Assert.DoesNotContain("Exception", log);
        // Unity's overloaded == treats a destroyed object as null, so this shows the pause screen
        // was destroyed; Assert.Null would still see the live C# reference.
        Assert.True(pause == null);

        Assert.Equal(GameType.playground, Engine.gameType);
        Assert.Equal(GameState.active, Engine.GameState);
        // Playground mode gives the player zero gravity, the NoClip layer and sanicMode.
        Assert.Equal(0f, Engine.player.Mover.gravity);
        Assert.Equal(LayerMask.NameToLayer("NoClip"), Engine.player.gameObject.layer);
        Assert.True(Engine.player.sanicMode);
    }

    private static TMP_Text Text(LoadGameScreen screen, string field)
    {
        // Get reads the private field by name; the cast throws if the field holds some other type.
        return (TMP_Text)Get(screen, field);
    }

    private static Button QuicksaveButton(LoadGameScreen screen)
    {
        return (Button)Get(screen, "_quickSaveButton");
    }

    private static LoadGameScreen LoadScreen()
    {
        // The root stays inactive while every serialized field is set, so the screen first runs at
        // root.SetActive(true) with all references present.
        var root = new GameObject("LoadGameScreen");
        root.SetActive(false);
        var screen = root.AddComponent<LoadGameScreen>();
        foreach (string field in new[] { "_quickSaveButtonText", "_mismatchWarning", "_gameSavedOn", "_gameSaveVersion", "_gameSeed", "_playerDetails", "_lastLocation" })
        {
            Set(screen, field, new GameObject(field).AddComponent<TextMeshProUGUI>());
        }
        Set(screen, "_quickSaveButton", new GameObject("Button").AddComponent<Button>());
        root.SetActive(true);
        return screen;
    }

    /// <summary>Boots the engine to the menu, as in StartTests, and starts a quick game to active play.</summary>
    private void StartGame()
    {
        Boot().OnQuickGame();
        Assert.True(UnityPlayer.StepUntil(() => GameServices.gameLoader.LoadingComplete, 1000));
        // Cutscenes are turned off through the dev console before Interact is pressed.
        DevConsole.singleton.ExecuteCommand("DisableCutscenes");
        ReInput.players.GetPlayer(0).SetButton("Interact", true);
        Assert.True(UnityPlayer.StepUntil(() => Engine.GameState == GameState.active, 50));
        // Releasing Interact keeps the held button from carrying into the rest of the test.
        ReInput.players.GetPlayer(0).SetButton("Interact", false);
        UnityPlayer.Step(2);
    }

    /// <summary>
    /// Boots to the menu, then fills the asset caches with what the bundles would bring: the database
    /// store with the starting map, and the entity prefabs (the player and the two roamers).
    /// </summary>
    private MainMenu Boot()
    {
        BootEngine();
        new GameObject("GameUI").AddComponent<GameUI>();
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        // Prefabs and Bundles survive scene loads, which the restart, quickload and return-to-menu
        // tests go through.
        UnityEngine.Object.DontDestroyOnLoad(prefabs);
        var bundles = new GameObject("Bundles").AddComponent<BundleContent>();
        UnityEngine.Object.DontDestroyOnLoad(bundles.gameObject);
        bundles.database = Database();
        // The player prefab comes first, then the roamers named after the map's _roamingEntities.
        bundles.entities = new List<GameObject> { PlayerPrefab(prefabs.transform), Roamer("SCP106", prefabs.transform), Roamer("SCP173", prefabs.transform) };
        // One step lets BundleContent.Update fill AssetCaches before the menu is built.
        UnityPlayer.Step();
        return Menu();
    }

    private static MainMenu Menu()
    {
        var root = new GameObject("MainMenu");
        // The menu is filled while inactive, so MainMenu's start-up code finds every screen
        // object.
        root.SetActive(false);
        var menu = root.AddComponent<MainMenu>();
        Set(menu, "_thisCanvas", root.AddComponent<Canvas>());
        // Each menu screen or section is a bare GameObject, enough for the menu to show and hide.
        foreach (string field in new[] { "customGameScreen", "loadGameScreen", "extrasScreen", "creditsScreen", "licenseScreen", "_initialLoadingScreen", "mainMenuLogo", "mainMenuButtons", "_patreonSection", "_supportDevelopmentButton" })
        {
            Set(menu, field, new GameObject(field));
        }
        root.SetActive(true);
        return menu;
    }

    /// <summary>The starting map: one room with a spawn point, saving allowed, SCP-106 and SCP-173 roaming.</summary>
    private static DatabaseStore Database()
    {
        var generator = ScriptableObject.CreateInstance<OneRoomGenerator>();
        // This spawn point is what the first test checks as the player position.
        generator.placer = new SpawnPlacer { spawn = new Vector3(3, 0, 4) };
        var map = ScriptableObject.CreateInstance<MapData>();
        Set(map, "_name", "Test facility");
        Set(map, "_id", new SerializedID());
        Set(map, "_mapGenerator", generator);
        Set(map, "_mapLighting", new MapLighting { mapFog = new MapFogSettings() });
        Set(map, "_allowSaving", true);
        Set(map, "_roamingEntities", new List<string> { "SCP106", "SCP173" });
        // Set returns the object it was given, so the setup calls can be chained.
        var maps = Set(ScriptableObject.CreateInstance<MapDatabase>(), "_startingMap", map);
        var variables = ScriptableObject.CreateInstance<GameStateVariableDatabase>();
        // The four state-variable lists start empty.
        Set(variables, "_boolVariables", new List<StateVariable<bool>>());
        Set(variables, "_stringVariables", new List<StateVariable<string>>());
        Set(variables, "_intVariables", new List<StateVariable<int>>());
        Set(variables, "_floatVariables", new List<StateVariable<float>>());
        var store = Set(ScriptableObject.CreateInstance<DatabaseStore>(), "_dimensionDatabase", maps);
        return Set(store, "_gameStateDatabase", variables);
    }

    private static GameObject Roamer(string name, Transform prefabs)
    {
        // Each roamer is a bare GameObject under the inactive Prefabs parent, named as the map
        // lists it.
        var roamer = new GameObject(name);
        roamer.transform.SetParent(prefabs);
        return roamer;
    }

    /// <summary>The player prefab: the player with its stats and inventories, camera rig, mover and interaction.</summary>
    private static GameObject PlayerPrefab(Transform prefabs)
    {
        var playerObject = new GameObject("Player");
        playerObject.transform.SetParent(prefabs);
        var player = playerObject.AddComponent<Player>();
        var stats = ScriptableObject.CreateInstance<PlayerStatDatabase>();
        // Base values: WalkSpeed 2, SprintSpeed 5, SprintRegenSpeed 1.
        Set(stats, "playerStats", new List<PlayerStat> { Stat("WalkSpeed", 2), Stat("SprintSpeed", 5), Stat("SprintRegenSpeed", 1) });
        // The inner Set returns the PlayerStats component with its database, and the outer Set
        // stores that component on the player.
        Set(player, "_playerStats", Set(playerObject.AddComponent<PlayerStats>(), "_statDatabase", stats));
        Set(player, "_items", playerObject.AddComponent<ItemInventory>());
        Set(player, "_equipment", playerObject.AddComponent<EquipmentInventory>());
        Set(player, "_playerComplexEffects", playerObject.AddComponent<PlayerComplexEffects>());
        playerObject.AddComponent<Codex>();
        playerObject.AddComponent<KeyInventory>();
        playerObject.AddComponent<CharacterController>();
        playerObject.AddComponent<CharacterMover>();

        var cameraObject = new GameObject("PlayerCamera");
        cameraObject.transform.SetParent(playerObject.transform);
        var camera = cameraObject.AddComponent<PlayerCamera>();
        Set(camera, "_camera", cameraObject.AddComponent<Camera>());
        Set(camera, "_audioListener", cameraObject.AddComponent<AudioListener>());
        Set(camera, "_cameraPostProcessLayer", cameraObject.AddComponent<PostProcessLayer>());
        var profile = ScriptableObject.CreateInstance<PostProcessProfile>();
        profile.settings.AddRange(new PostProcessEffectSettings[] { ScriptableObject.CreateInstance<AmbientOcclusion>(), ScriptableObject.CreateInstance<Bloom>(),
            ScriptableObject.CreateInstance<ColorGrading>(), ScriptableObject.CreateInstance<Grain>(), ScriptableObject.CreateInstance<MotionBlur>() });
        // The volume is added with a profile holding the five effects, then fetched again for the
        // camera's field.
        cameraObject.AddComponent<PostProcessVolume>().profile = profile;
        Set(camera, "_cameraPostProcessVolume", cameraObject.GetComponent<PostProcessVolume>());
        Set(camera, "_highlightingRenderer", cameraObject.AddComponent<HighlightingRenderer>());
        Set(camera, "_volumetricCamera", cameraObject.AddComponent<HxVolumetricCamera>());
        Set(camera, "_volumetricCameraEffect", cameraObject.AddComponent<HxVolumetricImageEffect>());
        cameraObject.AddComponent<SECTR_CullingCamera>();

        var rig = new GameObject("Rig");
        rig.transform.SetParent(playerObject.transform);
        var animator = playerObject.AddComponent<PlayerAnimator>();
        Set(animator, "_rigRoot", rig.transform);
        Set(animator, "_cameraBone", cameraObject.transform);
        // The camera animator and hands animator are the same Animator, since GetComponent returns
        // the one just added to the rig.
        Set(animator, "_cameraAnimator", rig.AddComponent<Animator>());
        Set(animator, "_handsAnimator", rig.GetComponent<Animator>());
        Set(animator, "_armsMesh", rig.AddComponent<SkinnedMeshRenderer>());
        Set(animator, "_playerCamera", camera);
        Set(player, "_playerAnimator", animator);

        // camera.camera is read after _camera was set above, so the finder targets the player's
        // Camera.
        var finder = Set(playerObject.AddComponent<TargetFinder>(), "_playerCamera", camera.camera);
        var interaction = Set(playerObject.AddComponent<InteractionHandler>(), "targetFinder", finder);
        interaction.playerCam = camera;
        Set(player, "_interactionHandler", interaction);
        return playerObject;
    }

    private static PlayerStat Stat(string name, float amount)
    {
        // The name is set first, then baseStat, on the same PlayerStat.
        return Set(Set(ScriptableObject.CreateInstance<PlayerStat>(), "_statName", name), "baseStat", amount);
    }

    /// <summary>
    /// Stands in for the absent asset bundles: whenever AssetCaches (re)initializes, at boot and after a
    /// restart, it receives what the bundles hold, and each game load hears "AssetsLoaded" as AssetCaches
    /// sends it once it has loaded them.
    /// </summary>
    public class BundleContent : MonoBehaviour
    {
        public DatabaseStore database;
        public List<GameObject> entities;
        private bool reported;

        /// <summary>
        /// Runs each frame: a new, empty AssetCaches created after a restart is filled on the next
        /// frame.
        /// </summary>
        private void Update()
        {
            AssetCaches caches = GameServices.assetCaches;
            if (caches.databaseStore == null)
            {
                // The four backing fields are written directly, and AssetCaches then reports
                // itself initialized with assets loaded.
                Set(caches, "<databaseStore>k__BackingField", database);
                Set(caches, "<entities>k__BackingField", entities);
                Set(caches, "<assetsLoaded>k__BackingField", true);
                Set(caches, "<isInitialized>k__BackingField", true);
            }
            // reported keeps the previous frame's loading state, so AssetsLoaded is sent once for
            // each entry into loading: frame 1 loading sends it and sets reported; frame 2 still
            // loading sends nothing; once play is active reported is false, so a later quickload
            // sends it again.
            if (Engine.GameState == GameState.loading && !reported)
            {
                Messenger.Broadcast(LoadEvents.AssetsLoaded);
            }
            reported = Engine.GameState == GameState.loading;
        }
    }

    /// <summary>A one-room layout that keeps the seed it is generated from.</summary>
    public class OneRoomGenerator : MapGenerator
    {
        public override void Generate(int seedHash)
        {
            // Keeping seedHash is what lets the custom-game test compare it with
            // GameParams.gameSeedHash; placer is the SpawnPlacer set in Database().
            generatedMap = new OneRoomMap { placer = placer, seedHash = seedHash };
        }

        public override List<IMapService> GetServiceInstances()
        {
            // Each call returns a new RoomLocations as the map's one service.
            return new List<IMapService> { new RoomLocations() };
        }
    }

    public class OneRoomMap : GeneratedMap
    {
        public int seedHash;

        public override IEnumerator<float> _HandleStreamingContent()
        {
            // There is no content to stream, so streaming ends at once.
            yield break;
        }

        public override List<ILocation> GetActiveLocations()
        {
            return new List<ILocation>();
        }

        /// <summary>
        /// Every entity counts as being in an active location and none in an unloaded one.
        /// </summary>
        public override bool EntityIsInActiveLocation(GameObject entity)
        {
            return true;
        }

        public override bool EntityIsInUnloadedLocation(GameObject entity)
        {
            return false;
        }

        public override ILocation GetLocation(string locationId)
        {
            // No id resolves to a location.
            return null;
        }
    }

    /// <summary>The map's location service: the player is always in the one room, "Reception".</summary>
    public class RoomLocations : PlayerLocationService
    {
        public override void OnPlayerPlaced()
        {
            // Placing the player puts it in a new Room, which reports "Reception".
            playerLocation = new Room();
        }

        public override void OnPlayerEnterLocation(ILocation location)
        {
            playerLocation = location;
        }

        public override List<ILocation> GetNeighbors()
        {
            return new List<ILocation>();
        }

        public override void SaveMapService(string fileName)
        {
            // Writes "playerRoom" with the room's name and id, "Reception" and "r1", into the save
            // file.
            ES3.Save("playerRoom", new PlayerLocationData(playerLocation.locationName, playerLocation.locationId), fileName);
        }

        public override void LoadMapService(string fileName)
        {
            // Loading ignores the file and puts the player back in a new Room.
            playerLocation = new Room();
        }
    }

    public class Room : ILocation
    {
        public string locationName => "Reception";
        /// <summary>
        /// Bounds centred on the origin with size 20 by 5 by 20, so x and z span -10 to 10.
        /// </summary>
        public Bounds locationBounds => new Bounds(Vector3.zero, new Vector3(20, 5, 20));
        public bool isSafe => false;
        public Transform root => null;
        public string locationId => "r1";
        /// <summary>
        /// Each read returns a new empty list.
        /// </summary>
        public List<ILocationConnector> connectors => new List<ILocationConnector>();
        public List<SpawnWall> spawnWalls => new List<SpawnWall>();
    }

    [Serializable]
    public class SpawnPlacer : PlayerPlacer
    {
        public Vector3 spawn;

        public override void Place(GeneratedMap map, Transform playerTransform)
        {
            // Ignores the map and moves the player straight to spawn.
            playerTransform.position = spawn;
        }
    }
}
