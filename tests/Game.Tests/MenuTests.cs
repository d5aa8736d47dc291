/*
 * Drives the game's menu components through scripted Unity frames and checks what each one shows,
 * stores and broadcasts. Each test builds its scene from small helpers that create components on
 * inactive GameObjects, assign their serialized fields with Set, and only then activate them, so
 * Unity's enable-time setup sees a complete object. Events come in through Messenger broadcasts
 * and key presses, and frames advance with UnityPlayer.Step or StepUntil. Results are read back
 * from private fields with Get, from PlayerPrefs, or from the broadcasts list that Record fills.
 * Engine, GameServices and PlayerPrefs are static, so each test installs the services it needs
 * itself.
 */
using System.Collections.Generic;
using GALRANIA.Integration.Discord;
using GALRANIA.Messages;
using GALRANIA.Patreon;
using GALRANIA.SaveLoad;
using GALRANIA.Streaming;
using GALRANIA.UI;
using GALRANIA.UI.Components;
using GALRANIA.WorldGen;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menus around play: pausing, the game-over screen, credits and links with the version notice, patron offices,
/// and the modules and Discord presence that follow the game's load.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Names of the events caught by listeners that Record registers, in the order they fired. The
    /// pause and death tests compare the whole list, so any extra matching broadcast fails them.
    /// </summary>
    private readonly List<string> broadcasts = new List<string>();

    /// <summary>The boot scene's engine object, started and run until the menu is up.</summary>
    private static T NewUI<T>(string name, bool active = true) where T : Component
    {
        // With active false, Unity defers the new component's Awake and OnEnable until
        // SetActive(true). This lets callers assign fields first.
        var uiObject = new GameObject(name);
        uiObject.SetActive(active);
        return uiObject.AddComponent<T>();
    }

    /// <summary>
    /// Canvases start hidden, so a test can tell that a screen opened when its canvas becomes
    /// activeSelf.
    /// </summary>
    private static Canvas NewCanvas(string name) => NewUI<Canvas>(name, false);

    /// <summary>
    /// Each call adds one more listener, so recording the same message twice would log it twice per
    /// broadcast.
    /// </summary>
    private void Record(string message) => Messenger.AddListener(message, () => broadcasts.Add(message));

    // Job 10: pause and resume.

    /// <summary>The game scene's UI: the pause screen with its canvas, a closed PDA and a closed options menu.</summary>
    private Canvas StartPlayingWithPauseScreen()
    {
        BootEngine();
        var ui = NewUI<GameUI>("GameUI");
        // The PDA and the options menu are built closed, as in a game in play with no menu open.
        Set(ui, "_pdaController", NewUI<PDAController>("PDA", false));
        // The options menu is handed over as the argument of the OptionsUILoaded event rather than
        // assigned as a field. Set returns its target, so the call can be nested.
        Messenger.Broadcast(UIEvents.OptionsUILoaded, Set(NewUI<OptionsUI>("Options", false), "_thisCanvas", NewCanvas("OptionsCanvas")));
        Canvas pauseCanvas = NewCanvas("PauseCanvas");
        Set(NewUI<PauseScreen>("PauseScreen"), "_thisCanvas", pauseCanvas);
        // PlayerPressedStart followed by one frame puts the engine into GameState.active, which
        // the first pause test checks before pressing anything.
        Messenger.Broadcast(LoadEvents.PlayerPressedStart);
        UnityPlayer.Step();
        // Listeners are added only after startup, so the broadcasts list holds just pause and
        // resume events.
        Record(GameEvents.GamePaused);
        Record(GameEvents.GameUnpaused);
        return pauseCanvas;
    }

    [Fact]
    public void MenuTogglePausesTheGameAndTogglingAgainResumesIt()
    {
        Canvas pauseCanvas = StartPlayingWithPauseScreen();
        Assert.Equal(GameState.active, Engine.GameState);

        // After the first press the test expects Engine.GamePaused, a time scale of 0, which
        // freezes scaled time, and the pause canvas shown.
        Press("MenuToggle");
        Assert.True(Engine.GamePaused);
        Assert.Equal(0, Time.timeScale);
        Assert.True(pauseCanvas.gameObject.activeSelf);

        Press("MenuToggle");
        Assert.Equal(GameState.active, Engine.GameState);
        Assert.Equal(1, Time.timeScale);
        Assert.False(pauseCanvas.gameObject.activeSelf);
        // Exactly one event per toggle, with the pause before the resume.
        Assert.Equal(new[] { GameEvents.GamePaused, GameEvents.GameUnpaused }, broadcasts);
    }

    [Fact]
    public void PausingWhileAClusterStreamsResumesIntoTheStateBeforeStreaming()
    {
        StartPlayingWithPauseScreen();
        // A null cluster builder is enough to enter GameState.streaming here.
        Messenger.Broadcast<RadialGridClusterBuilder>(LoadEvents.ClusterLoadBegin, null);
        Assert.Equal(GameState.streaming, Engine.GameState);

        Press("MenuToggle");
        // Streaming finishes while the game is paused. The completion must neither resume the game
        // nor restore the time scale.
        Messenger.Broadcast(LoadEvents.ClusterLoadComplete);
        Assert.True(Engine.GamePaused);
        Assert.Equal(0, Time.timeScale);

        // Resuming lands in active, the state held before the cluster began streaming, not in
        // streaming.
        Press("MenuToggle");
        Assert.Equal(GameState.active, Engine.GameState);
        Assert.Equal(1, Time.timeScale);
    }

    // Job 14: death and the game-over screen.

    private GameOverScreen NewGameOverScreen(Canvas canvas)
    {
        var screen = NewUI<GameOverScreen>("GameOverScreen", false);
        Set(screen, "_thisCanvas", canvas);
        // Each text field gets its own TextMeshProUGUI object named after the field, so assertions
        // can read it back by field name.
        foreach (string field in new[] { "_deathMessage", "_quickSaveButtonText", "_playerNameText", "_difficultyText", "_saveNameText", "_mapSeedText" })
        {
            Set(screen, field, NewUI<TextMeshProUGUI>(field));
        }
        Set(screen, "_quickSaveButton", NewUI<Button>("QuickLoad"));
        Set(screen, "_quickSaveButtonImage", NewUI<Image>("QuickLoadImage"));
        Set(screen, "_quickSaverLocalizer", NewUI<Localize>("QuickLoadLabel"));
        // The default death screen supplies the cause shown when the death data carries none.
        Set(screen, "_defaultDeathScreen", NewDeathScreen("Unknown."));
        // Activated last, so the screen's enable-time code finds every field assigned.
        screen.gameObject.SetActive(true);
        return screen;
    }

    /// <summary>
    /// DeathScreen reads its cause from a TextAsset, so the text is wrapped in one.
    /// </summary>
    private static DeathScreen NewDeathScreen(string text) => Set(ScriptableObject.CreateInstance<DeathScreen>(), "_text", new TextAsset(text));

    private static GameParams StartGame(string playerName, string seed, bool loreFriendly = true)
    {
        var gameParams = new GameParams(playerName, seed, loreFriendly);
        // The World is stored in the static Engine.world, the place from which the game-over
        // screen is expected to show the player name and seed.
        Engine.world = Set(new GameObject("World").AddComponent<World>(), "_gameParams", gameParams);
        return gameParams;
    }

    [Fact]
    public void DeathShowsTheGameOverScreenWithItsCauseAndAQuickloadOfThisGame()
    {
        GameParams game = StartGame("Jones", "ABCD1234");
        GameServices.gameLoader = NewUI<GameLoader>("GameLoader");
        // Saves the world's own GameParams instance into the full quicksave file. The next test
        // saves a separate copy with the same name and seed and expects quickload to be off, so a
        // quicksave counts only when it matches in more than name and seed.
        ES3.Save("gameParams", game, GameSaver.FULL_QUICKSAVE_FILENAME);
        Canvas canvas = NewCanvas("GameOverCanvas");
        GameOverScreen screen = NewGameOverScreen(canvas);
        Record(UIEvents.GameOverScreenEnabled);
        // Death data with its death-screen flag set and its own DeathScreen; the two Set calls
        // chain because Set returns its target.
        var attacker = Set(Set(new AttackerData(), "_hasDeathScreen", true), "_deathScreen", NewDeathScreen("Neck snapped by SCP-173."));

        Messenger.Broadcast(GameEvents.PLAYER_DEAD, attacker);
        // Timing check: after 25 frames the canvas is still hidden, yet it must appear within 50
        // more. So the screen opens more than 25 and at most 75 frames after the death.
        UnityPlayer.Step(25);
        Assert.False(canvas.gameObject.activeSelf);
        Assert.True(UnityPlayer.StepUntil(() => canvas.gameObject.activeSelf, 50));

        // The cause is appended after a rich-text color tag and a 1em space, so only the tail of
        // the message is compared.
        Assert.EndsWith("CAUSE OF DEATH: <color=\"white\"><space=1em>Neck snapped by SCP-173.", ((TMP_Text)Get(screen, "_deathMessage")).text);
        Assert.Equal("Jones", ((TMP_Text)Get(screen, "_playerNameText")).text);
        Assert.Equal("ABCD1234", ((TMP_Text)Get(screen, "_mapSeedText")).text);
        // A matching quicksave makes the button usable and switches its localized label to the
        // load-game term.
        Assert.True(((Button)Get(screen, "_quickSaveButton")).interactable);
        Assert.Equal("GameOverScreen.LoadGameButton", ((Localize)Get(screen, "_quickSaverLocalizer")).Term);
        Assert.Equal(new[] { UIEvents.GameOverScreenEnabled }, broadcasts);
    }

    [Fact]
    public void WithoutAQuicksaveOfThisGameTheQuickloadIsOffAndTheDefaultCauseIsShown()
    {
        StartGame("Jones", "ABCD1234");
        GameServices.gameLoader = NewUI<GameLoader>("GameLoader");
        // A new GameParams with the same name and seed, not the instance the world holds.
        ES3.Save("gameParams", new GameParams("Jones", "ABCD1234"), GameSaver.FULL_QUICKSAVE_FILENAME);
        Canvas canvas = NewCanvas("GameOverCanvas");
        GameOverScreen screen = NewGameOverScreen(canvas);

        // Default death data has no death screen, so the default text "Unknown." must appear.
        Messenger.Broadcast(GameEvents.PLAYER_DEAD, new AttackerData());
        Assert.True(UnityPlayer.StepUntil(() => canvas.gameObject.activeSelf, 100));

        Assert.EndsWith("Unknown.", ((TMP_Text)Get(screen, "_deathMessage")).text);
        Assert.False(((Button)Get(screen, "_quickSaveButton")).interactable);
        Assert.Equal("NoQuicksavesExist", ((Localize)Get(screen, "_quickSaverLocalizer")).Term);
    }

    // Job 17: credits, license, links and the early-access notice.

    private static MainMenu NewMainMenu()
    {
        var menu = NewUI<MainMenu>("MainMenu", false);
        // Each screen is a bare GameObject. ShowCredits and ShowLicenseScreen are checked only
        // through these objects' activeSelf.
        menu.customGameScreen = new GameObject("CustomGame");
        menu.extrasScreen = new GameObject("Extras");
        menu.creditsScreen = new GameObject("Credits");
        menu.licenseScreen = new GameObject("License");
        Set(menu, "_initialLoadingScreen", new GameObject("InitialLoading"));
        Set(menu, "_thisCanvas", NewCanvas("MenuCanvas"));
        menu.gameObject.SetActive(true);
        return menu;
    }

    [Fact]
    public void CreditsShowTheirTextAssetsAndTheLinksOpenTheirPages()
    {
        MainMenu menu = NewMainMenu();
        var credits = menu.creditsScreen.AddComponent<CreditsText>();
        // Credit sections; each one needs a "_<part>Text" target and a source asset field.
        string[] parts = { "leadDev", "dev", "contributor", "translator", "tester", "va", "patron5", "patron15", "patron25", "patron35", "patron50", "specialThanks" };
        var texts = new TMP_Text[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            // Most parts get a plural asset field name: "tester" maps to "_testersAsset". "va",
            // every "patron" tier and "specialThanks" keep their name, so "patron15" maps to
            // "_patron15Asset".
            string asset = parts[i] == "va" || parts[i].StartsWith("patron") || parts[i] == "specialThanks" ? parts[i] : parts[i] + "s";
            Set(credits, "_" + parts[i] + "Text", texts[i] = NewUI<TextMeshProUGUI>(parts[i]));
            Set(credits, "_" + asset + "Asset", new TextAsset("Names of " + parts[i]));
        }
        // The link stays inactive until its click detector and address are set, so its enable step
        // sees both.
        var link = NewUI<LinkOpener>("TrelloLink", false);
        Set(Set(link, "_clickDetector", link.GetComponent<ClickDetector>()), "_url", "https://trello.com/b/board-id");
        link.gameObject.SetActive(true);

        menu.ShowCredits();
        menu.ShowLicenseScreen();
        // The opened addresses are read back from the captured log as "OpenURL: " lines.
        string log = CaptureLog(() =>
        {
            menu.LoadDiscord();
            // A null pointer event is enough for this click to open the link.
            link.GetComponent<ClickDetector>().OnPointerClick(null);
        });

        Assert.True(menu.creditsScreen.activeSelf);
        Assert.True(menu.licenseScreen.activeSelf);
        for (int i = 0; i < parts.Length; i++)
        {
            // Each text must show exactly its own asset's content, which checks how the text and
            // asset fields are paired.
            Assert.Equal("Names of " + parts[i], texts[i].text);
        }
        // LoadDiscord opens the Discord page under the game's website.
        Assert.Contains("OpenURL: http://www.game-website.example/discord/", log);
        Assert.Contains("OpenURL: https://trello.com/b/board-id", log);
    }

    private static GameObject StartMenuWithNotice(out TMP_Text version)
    {
        var blurb = NewUI<EarlyAccessBlurb>("EarlyAccessBlurb", false);
        var versionNumber = NewUI<VersionNumber>("Version", false);
        // VersionNumber writes into the text assigned to "textComponent". That text is returned to
        // the caller through version.
        Set(versionNumber, "textComponent", version = NewUI<TextMeshProUGUI>("VersionText"));
        var window = new GameObject("InfoWindow");
        Set(blurb, "_versionNumber", versionNumber);
        Set(blurb, "_infoWindow", window);
        Set(blurb, "_mainTextClickDetector", NewUI<ClickDetector>("MainText"));
        foreach (string section in new[] { "_earlyAccessSection", "_knownIssuesSection", "_changelogSection" })
        {
            Set(blurb, section, new GameObject(section));
        }
        versionNumber.gameObject.SetActive(true);
        blurb.gameObject.SetActive(true);
        // One frame lets the notice and the version number run their startup code.
        UnityPlayer.Step();
        return window;
    }

    [Fact]
    public void TheEarlyAccessNoticeOpensOnlyOnTheFirstStartOfAVersion()
    {
        GameObject window = StartMenuWithNotice(out TMP_Text version);
        Assert.Equal("Alpha Version " + Application.version, version.text);
        Assert.True(window.activeSelf);
        // The first start records the running version in PlayerPrefs under
        // LAST_VERSION_PLAYED_KEY.
        Assert.Equal(Application.version, PlayerPrefs.GetString(VersionNumber.LAST_VERSION_PLAYED_KEY));

        // The test relies on PlayerPrefs surviving the quit and reset. The second start then finds
        // this version already recorded and leaves the info window closed.
        Application.Quit();
        UnityPlayer.Reset();
        window = StartMenuWithNotice(out version);

        Assert.False(window.activeSelf);
    }

    // Job 18: patron offices.

    /// <summary>A patron as the patron database asset holds it.</summary>
    private static Patron NewPatron(string userId, string name, float pledge, string key)
    {
        // GetUninitializedObject builds a Patron without running any constructor or field
        // initializer, so only the fields set here hold values.
        var patron = (Patron)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Patron));
        Set(Set(Set(patron, "_userId", userId), "_name", name), "_officeKey", key);
        // The current and the highest pledge are set to the same amount.
        return Set(Set(patron, "_pledgeAmount", pledge), "_highestAmountPledged", pledge);
    }

    private static PatronOffice NewOffice(Patron patron, bool allowToSpawn, bool loreFriendly)
    {
        var office = new PatronOffice();
        // The office refers to its patron through a PatronReference built from the patron's id and
        // name.
        Set(office, "_patron", new GALRANIA.Inventory.PatronReference(patron.id, patron.name));
        Set(office, "_allowOfficeToSpawn", allowToSpawn);
        Set(office, "_isLoreFriendly", loreFriendly);
        // A new SerializedID and a new GameObjectReference fill the remaining fields.
        Set(office, "_id", new SerializedID());
        Set(office, "_prefabReference", new GameObjectReference());
        return office;
    }

    /// <summary>The patron database store as AssetCaches holds it once its bundles have loaded.</summary>
    private static PatronDatabaseStore LoadPatronStore(List<Patron> patrons, List<PatronOffice> offices)
    {
        var store = ScriptableObject.CreateInstance<PatronDatabaseStore>();
        Set(store, "_patreonDatabase", Set(ScriptableObject.CreateInstance<PatronDatabase>(), "_patrons", patrons));
        Set(store, "_officeDatabase", Set(ScriptableObject.CreateInstance<OfficeDatabase>(), "offices", offices));
        // Initialize runs on the filled store before it is handed to the caches.
        store.Initialize();
        var caches = NewUI<AssetCaches>("AssetCaches", false);
        // The caches object stays inactive. Its two properties are written through their backing
        // fields, and isInitialized is set to true.
        Set(caches, "<patronDatabaseStore>k__BackingField", store);
        Set(caches, "<isInitialized>k__BackingField", true);
        // Installed as the static GameServices.assetCaches, where the office code in these tests
        // finds it.
        GameServices.assetCaches = caches;
        return store;
    }

    private static OfficeKeySaver NewOfficeKeyField(out TMP_InputField input, out TMP_Text message)
    {
        var saver = NewUI<OfficeKeySaver>("OfficeKey", false);
        Set(saver, "_keyInput", input = NewUI<TMP_InputField>("KeyInput"));
        Set(saver, "_savedOfficeText", message = NewUI<TextMeshProUGUI>("SavedOffice"));
        saver.gameObject.SetActive(true);
        // Two frames let the key field load any stored key into the input and check it, which the
        // rejection test relies on.
        UnityPlayer.Step(2);
        return saver;
    }

    [Fact]
    public void AValidOfficeKeyIsStoredAndNamesItsPatron()
    {
        Patron ann = NewPatron("u1", "Ann", 25, "key-ann");
        LoadPatronStore(new List<Patron> { ann }, new List<PatronOffice> { NewOffice(ann, true, true) });
        OfficeKeySaver saver = NewOfficeKeyField(out TMP_InputField input, out TMP_Text message);

        input.text = "key-ann";
        // A key whose patron has an office is stored under officePrefsKey, and the message names
        // that patron.
        saver.CheckKey();

        Assert.Equal("Office will be loaded for: Ann", message.text);
        Assert.Equal("key-ann", PlayerPrefs.GetString(OfficeDatabase.officePrefsKey));
    }

    [Fact]
    public void AKeyWithoutAnOfficeOrWithoutAPatronIsRejectedAndForgotten()
    {
        Patron bob = NewPatron("u2", "Bob", 5, "key-bob");
        // A patron exists for this key, but no office does.
        LoadPatronStore(new List<Patron> { bob }, new List<PatronOffice>());
        PlayerPrefs.SetString(OfficeDatabase.officePrefsKey, "key-bob");
        OfficeKeySaver saver = NewOfficeKeyField(out TMP_InputField input, out TMP_Text message);

        Assert.Equal("key-bob", input.text);
        Assert.Equal("Warning, no valid office found for that key.", message.text);
        // On startup the stored key is shown in the input, judged invalid, and deleted from
        // PlayerPrefs.
        Assert.False(PlayerPrefs.HasKey(OfficeDatabase.officePrefsKey));

        // Storing the key again shows that a rejected entry also removes a previously saved key.
        PlayerPrefs.SetString(OfficeDatabase.officePrefsKey, "key-bob");
        input.text = "no-such-key";
        saver.CheckKey();

        Assert.Equal("Invalid key specified. Please try again.", message.text);
        Assert.Equal(Color.red, message.color);
        Assert.False(PlayerPrefs.HasKey(OfficeDatabase.officePrefsKey));
    }

    [Fact]
    public void ARoomGetsTheKeyedOfficeFirstThenLoreFriendlyOfficesThenBlanks()
    {
        Patron ann = NewPatron("u1", "Ann", 25, "key-ann"), bob = NewPatron("u2", "Bob", 50, "key-bob");
        Patron cat = NewPatron("u3", "Cat", 35, "key-cat"), dan = NewPatron("u4", "Dan", 35, "key-dan");
        PatronOffice annOffice = NewOffice(ann, true, true), bobOffice = NewOffice(bob, true, true);
        // The keyed office is listed last, so its first place in the result comes from the key and
        // not from list order.
        var offices = new List<PatronOffice> { bobOffice, NewOffice(cat, true, false), NewOffice(dan, false, true), annOffice };
        LoadPatronStore(new List<Patron> { ann, bob, cat, dan }, offices);
        PlayerPrefs.SetString(OfficeDatabase.officePrefsKey, "key-ann");
        // A lore-friendly game, which rules out the office not marked lore-friendly.
        StartGame("Jones", "ABCD1234", loreFriendly: true);
        // Office prefabs come from asset bundles, which are absent: the provider maps nothing.
        ScriptableObject.CreateInstance<AssetProvider>();
        GameServices.assetManager = NewUI<StreamingAssetsManager>("StreamingAssets");

        var service = new PatreonOfficeService();
        // The service is prepared with OnMapLoad before the room request; null is enough here.
        service.OnMapLoad(null);
        // The room has four office slots. The callback is ignored, and the result is read through
        // RoomHasLoaded after one frame.
        service.LoadOfficesForRoom("room-1", 4, loaded => { });
        UnityPlayer.Step();

        Assert.True(service.RoomHasLoaded("room-1", out LoadedOfficesMap chosen));
        // Trace for four slots: the office for the stored key comes first, then the other
        // spawnable lore-friendly office. The non-lore-friendly office and the one barred from
        // spawning are skipped, and the keyed office is not repeated. The two remaining slots get
        // blankPrefabId.
        Assert.Equal(new[] { annOffice.id, bobOffice.id, OfficeDatabase.blankPrefabId, OfficeDatabase.blankPrefabId }, chosen.officeIds);
    }

    // Job 47: game modules and Discord presence.

    [Fact]
    public void LoadingAGameInstantiatesTheModulesAndDiscordFollowsTheGame()
    {
        var assets = new GameObject("Assets");
        // The module template sits under an inactive parent, so it never runs itself, even though
        // its own activeSelf is true.
        assets.SetActive(false);
        var module = new GameObject("AchievementsModule");
        module.transform.SetParent(assets.transform);
        // BootEngine's callback adds the Discord application id and a module loader with the
        // single module to the engine object.
        BootEngine(engine =>
        {
            Set(engine.GetComponent<DiscordController>(), "_applicationId", "1234567890");
            Set(engine.AddComponent<GameModuleLoader>(), "_modules", new[] { module });
        });
        // The presence text follows the game: main menu, loading, in the facility, then dead.
        Assert.Equal("In the main menu", DiscordRpc.currentPresence.details);

        Messenger.Broadcast(LoadEvents.GameLoadBegin);
        UnityPlayer.Step();

        // The module is instantiated by cloning and found by Unity's "(Clone)" name suffix. The
        // clone is active in the hierarchy, so it was not placed under the inactive parent.
        GameObject clone = GameObject.Find("AchievementsModule(Clone)");
        Assert.NotNull(clone);
        Assert.True(clone.activeInHierarchy);
        Assert.Equal("Loading the facility", DiscordRpc.currentPresence.details);

        Messenger.Broadcast(LoadEvents.PlayerPressedStart);
        Assert.Equal("In the facility", DiscordRpc.currentPresence.details);
        // Entering the facility sets a positive start timestamp for the presence.
        Assert.True(DiscordRpc.currentPresence.startTimestamp > 0);
        // A death with default death data switches the presence to "Dead".
        Messenger.Broadcast(GameEvents.PLAYER_DEAD, new AttackerData());
        Assert.Equal("Dead", DiscordRpc.currentPresence.details);
    }
}
