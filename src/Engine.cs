/*
 * A persistent singleton that owns the global game state, the time scale, and static references to
 * the player, camera, input, settings and scene loader. Awake keeps the first instance and loads
 * either the main menu or the playground; then OnMenuLoaded registers messenger listeners and
 * activates the "Game" scene. Handlers move gameState between menu, loading, active, paused,
 * streaming, cutscene, disableInput and gameOver. prevGameState is what an unpause returns to, and
 * gameStateBeforeStreaming is what cluster streaming returns to. Restart, LoadGame and
 * UnloadMapViewer reload the main menu, which runs OnMenuLoaded again with its reset branch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using GALRANIA.WorldGen;
using GALRANIA.Settings;
using GALRANIA.Utils;
using MEC;
using GALRANIA.Integration.Discord;
using GALRANIA.Movement;

public class Engine : MonoBehaviour
{
    /// <summary>
    /// The surviving instance; static methods such as _Restart and OnReloadLoadGame reach instance
    /// members through it.
    /// </summary>
    private static Engine S;

    private static float defaultTimeScale = 1.0f;

    /// <summary>
    /// The state UnpauseGame returns to. PauseGame writes it only when it is not already paused,
    /// and OnClusterLoadComplete may replace it.
    /// </summary>
    private static GameState prevGameState;
    private static GameState gameState;
    public static GameState GameState { get { return gameState; } }

    public static bool GameInProgress
    {
        get
        {
            // True for every state other than loading, menu and gameOver, so paused, streaming and
            // cutscene all count as in progress.
            return (GameState != GameState.loading && GameState != GameState.menu && GameState != GameState.gameOver);
        }
    }

    public static bool GamePaused
    {
        get
        {
            return gameState == GameState.paused;
        }
    }

    /// <summary>
    /// True while the console is open; OnPlayerDeath reads it so it keeps the pre-console state in
    /// prevGameState.
    /// </summary>
    public static bool consoleActivated = false;
    /// <summary>
    /// Set when the console opened without pausing (the game was already paused or not in
    /// progress), so closing the console leaves the state alone.
    /// </summary>
    private bool pausedBeforeConsole = false;
    public static GameType gameType { get; private set; }

    public const int seedLength = 8;

    /// <summary>
    /// False until the first OnMenuLoaded; on later calls it makes OnMenuLoaded reset subsystems
    /// before listeners are added again.
    /// </summary>
    private bool initialized = false;

    public static Player player;
    public static Camera gameCamera;
    public static MainMenu mainMenu;
    public static World world;
    public static InputController playerInput;
    public static SettingsLoader settings;

    private static SceneLoader sceneLoader;

    [SerializeField]
    private DiscordController discordController;

    /// <summary>
    /// Set only when OnClusterLoadBegin froze a running game, so completion restores nothing for
    /// loads that started outside play.
    /// </summary>
    private bool pausedWhileStreaming;
    private GameState gameStateBeforeStreaming;

    void Awake()
    {

        Debug.Log("Engine loading");

        // The first Engine survives scene loads through DontDestroyOnLoad; a later copy destroys
        // its GameObject at once and returns before any setup.
        if (S == null)
        {
            Debug.Log("Singleton for engine is null, assigning to this engine.");
            S = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Debug.Log("Singleton for engine is not null, this engine is superfluous. Destroying.");
            DestroyImmediate(gameObject);
            return;
        }

        // Initialize must run before SetEngineState, which queries the sceneLoader that Initialize
        // creates.
        initialized = false;
        Initialize();
        SetEngineState();

        GameServices.Initialize(gameObject);

        // If the playground is already loaded, OnMenuLoaded is called directly; otherwise it runs
        // as the callback when the main menu finishes loading.
        if (sceneLoader.IsSceneLoaded("ThePlayground", false))
        {
            Debug.LogError("Playground scene loaded");
            sceneLoader.LoadPlayground();
            OnMenuLoaded();
        }
        else
        {
            sceneLoader.LoadMainMenu(OnMenuLoaded);
        }

    }

    private void Start()
    {
        Debug.Log("Start in engine");
    }

    private void OnMenuLoaded()
    {
        // Only on a reload: all MEC coroutines are killed, and input, settings, services, decals
        // and the Discord controller are reset.
        if (initialized)
        {
            Timing.KillCoroutines();
            SetEngineState();
            playerInput.Reset();
            settings.Reset();
            GameServices.Reset();

            LlockhamIndustries.Decals.DynamicDecals.System.Reset();
            
            discordController.CleanupAndReset();
        }

        initialized = true;
        // Listeners are added on every call; the reload paths also pass Cleanup, which clears the
        // messenger, to ReloadMainMenu.
        AddEventListeners();

        StartCoroutine(SetGameSceneActive());
    }

    private IEnumerator SetGameSceneActive()
    {
        // Waits for the end of this frame, then polls each frame, because SetActiveScene needs the
        // "Game" scene to be loaded.
        yield return new WaitForEndOfFrame();

        var gameScene = SceneManager.GetSceneByName("Game");

        while (!gameScene.isLoaded)
        {
            yield return null;
        }

        SceneManager.SetActiveScene(gameScene);
    }

    private void SetEngineState()
    {
        // Returns to the menu state at normal speed. gameType is playground when the playground
        // scene is loaded, and story otherwise.
        Time.timeScale = defaultTimeScale;
        gameState = GameState.menu;
        prevGameState = GameState.menu;

        if (sceneLoader.IsSceneLoaded("ThePlayground", false))
        {
            gameType = GameType.playground;
        }
        else
        {
            gameType = GameType.story;
        }

    }

    private void Initialize()
    {

        playerInput = GetComponentInChildren<InputController>();
        settings = Utilities.FindOrCreateComponent<SettingsLoader>(gameObject);
        sceneLoader = new SceneLoader();

    }

    private void AddEventListeners()
    {
        GALRANIA.Messages.Messenger.AddListener<Player>(GALRANIA.Messages.LoadEvents.PlayerInitialized, OnPlayerInitialized);
        GALRANIA.Messages.Messenger.AddListener(GALRANIA.Messages.LoadEvents.PlayerPressedStart, OnPlayerPressStart);
        GALRANIA.Messages.Messenger.AddListener(GALRANIA.Messages.LoadEvents.GameLoadBegin, OnGameLoadBegin);
        GALRANIA.Messages.Messenger.AddListener<AttackerData>(GALRANIA.Messages.GameEvents.PLAYER_DEAD, OnPlayerDeath);
        GALRANIA.Messages.Messenger.AddListener(GALRANIA.Messages.UIEvents.PauseMenuClosed, UnpauseGame);
        GALRANIA.Messages.Messenger.AddListener<bool>(GALRANIA.Messages.UIEvents.OnConsoleStateChange, HandleConsoleActivation);
        GALRANIA.Messages.Messenger.AddListener(GALRANIA.Messages.WorldEvents.BeginDimensionSwitch, OnDimensionSwitchBegin);
        GALRANIA.Messages.Messenger.AddListener(GALRANIA.Messages.WorldEvents.EndDimensionSwitch, OnDimensionSwitchEnd);
        GALRANIA.Messages.Messenger.AddListener(GALRANIA.Messages.GameEvents.OnCutsceneBegin, OnCutsceneBegin);
        GALRANIA.Messages.Messenger.AddListener(GALRANIA.Messages.GameEvents.OnCutsceneEnd, OnCutsceneEnd);
        GALRANIA.Messages.Messenger.AddListener<RadialGridClusterBuilder>(GALRANIA.Messages.LoadEvents.ClusterLoadBegin, OnClusterLoadBegin);
        GALRANIA.Messages.Messenger.AddListener(GALRANIA.Messages.LoadEvents.ClusterLoadComplete, OnClusterLoadComplete);
    }

    private void OnCutsceneBegin()
    {
        gameState = GameState.cutscene;
    }

    private void OnCutsceneEnd()
    {
        gameState = GameState.active;
    }

    private void OnClusterLoadBegin(RadialGridClusterBuilder clusterBuilder)
    {

        // Freezes only a running game: it saves the state, switches to streaming and stops time.
        // For example, active becomes streaming with timeScale 0.
        if (GameInProgress)
        {
            gameStateBeforeStreaming = gameState;
            gameState = GameState.streaming;
            Time.timeScale = 0.0f;
            pausedWhileStreaming = true;
            Debug.Log("Pausing while streaming");
        }

    }

    private void OnClusterLoadComplete()
    {
        // If the game is still streaming, the saved state and normal speed come back.
        if (pausedWhileStreaming)
        {            
            if (gameState == GameState.streaming)
            {
                Debug.Log("Setting game state to " + gameStateBeforeStreaming);

                gameState = gameStateBeforeStreaming;
                Time.timeScale = defaultTimeScale;
            }
            else if (gameState == GameState.paused)
            {
                // If the player paused during streaming, PauseGame stored streaming in
                // prevGameState. Replacing it here makes a later unpause return to, for example,
                // active instead of streaming.
                Debug.Log("Setting prevGameState to " + gameStateBeforeStreaming);
                prevGameState = gameStateBeforeStreaming;
            }

            pausedWhileStreaming = false;
            Debug.Log("Unpausing while streaming");
        }

    }

    public static void PauseGame()
    {
        if (gameState == GameState.paused)
        {
            Debug.LogError("Error, game already paused");
            return;
        }

        Time.timeScale = 0.0f;

        // Keeps paused from ever being stored as the state to return to.
        if (prevGameState != GameState.paused)
        {
            prevGameState = gameState;
        }

        gameState = GameState.paused;

        Debug.Log("Pausing game. Previous game state: " + prevGameState + ". Current game state: " + gameState);

        // DisableOnPause reacts to this broadcast by disabling the behaviours under its object.
        GALRANIA.Messages.Messenger.Broadcast(GALRANIA.Messages.GameEvents.GamePaused);
    }

    public static void UnpauseGame()
    {
        Debug.Log("Unpausing game. Resetting game state to: " + prevGameState);

        gameState = prevGameState;

        // Time resumes only for a playable state. A restored streaming state stays frozen until
        // OnClusterLoadComplete, for example after pausing during streaming and unpausing before
        // the load ends.
        if (gameState != GameState.paused && gameState != GameState.streaming)
        {
            Time.timeScale = defaultTimeScale;
        }

        if (gameState != GameState.paused)
        {
            GALRANIA.Messages.Messenger.Broadcast(GALRANIA.Messages.GameEvents.GameUnpaused);
        }
        
    }

    private static void OnPlayerInitialized(Player player)
    {
        Engine.player = player;
        gameCamera = player.PlayerCamera.camera;
    }

    private static void OnPlayerDeath(AttackerData attackerData)
    {
        // With the console open, the console has already paused the game, so prevGameState already
        // holds the state from before the console and is kept.
        if (!consoleActivated)
        {
            prevGameState = gameState;
        }

        gameState = GameState.gameOver;
    }

    private static void OnGameLoadBegin()
    {
        gameState = GameState.loading;
    }

    private static void OnPlayerPressStart()
    {
        // Play becomes active; story games unload the "Menu" scene, while playground games keep
        // it.
        gameState = GameState.active;

        if (gameType == GameType.story)
        {
            SceneManager.UnloadSceneAsync("Menu");
        }
    }

    public void HandleConsoleActivation(bool consoleEnabled)
    {

        // Opening the console pauses only a running, unpaused game; otherwise the flag makes the
        // later close do nothing. For example, a game paused from the menu stays paused after the
        // console opens and closes.
        if (consoleEnabled)
        {
            Debug.Log("Enable console and pause game.");

            if (GameInProgress && gameState != GameState.paused)
            {
                PauseGame();
            }
            else
            {
                pausedBeforeConsole = true;
            }

            consoleActivated = true;

        }
        else
        {
            Debug.Log("Disable console and unpause game.");

            if (!pausedBeforeConsole)
            {
                UnpauseGame();
            }
            else
            {
                pausedBeforeConsole = false;
            }

            consoleActivated = false;
        }

    }

    private void OnDimensionSwitchBegin()
    {
        // Dimension switching blocks input through the disableInput state. The end handler sets
        // active whatever the state was before.
        gameState = GameState.disableInput;
    }

    private void OnDimensionSwitchEnd()
    {
        gameState = GameState.active;
    }

    public static void Restart()
    {
        // Sets the menu state and kills every MEC coroutine. _Restart then waits one frame before
        // reloading the main menu with Cleanup and OnMenuLoaded.
        gameState = GameState.menu;
        Timing.KillCoroutines();
        Timing.RunCoroutine(_Restart());
    }

    private static IEnumerator<float> _Restart()
    {
        yield return float.NegativeInfinity;
        sceneLoader.ReloadMainMenu(S.Cleanup, S.OnMenuLoaded);
    }

    private void Cleanup()
    {
        GALRANIA.Messages.Messenger.Broadcast(GALRANIA.Messages.LoadEvents.GameCleanedUp);
        GALRANIA.Messages.Messenger.Cleanup();
    }

    public static void LoadGame()
    {

        // From the menu the game loads directly. Otherwise the state becomes gameOver, a one-shot
        // sceneLoaded handler is hooked, and Restart reloads the menu before the load.
        if (gameState != GameState.menu)
        {

            gameState = GameState.gameOver;
            SceneManager.sceneLoaded += OnReloadLoadGame;
            Restart();
        }
        else
        {
            GameServices.gameLoader.Load();
        }

    }

    private static void OnReloadLoadGame(Scene arg0, LoadSceneMode sceneMode)
    {
        Debug.LogWarning("OnReloadLoadGame in Engine");
        // Unsubscribes first, so only the first scene load after LoadGame starts a load; S runs
        // the coroutine because this method is static.
        SceneManager.sceneLoaded -= OnReloadLoadGame;
        S.StartCoroutine(WaitAndLoad());
    }

    private static IEnumerator WaitAndLoad()
    {
        // After the frame ends, ReloadBegin is broadcast and the load waits, polling each frame,
        // until the asset caches report that they are initialized.
        yield return new WaitForEndOfFrame();
        GALRANIA.Messages.Messenger.Broadcast(GALRANIA.Messages.LoadEvents.ReloadBegin);

        while (!GameServices.assetCaches.isInitialized)
        {
            yield return null;
        }

        GameServices.gameLoader.Load();
    }

    public static void LoadMapViewer()
    {
        sceneLoader.LoadMapViewer(null);
    }

    public static void UnloadMapViewer()
    {
        // Reloads the menu through the same Cleanup and OnMenuLoaded path as Restart, but without
        // Restart's state change or coroutine kill.
        SceneManager.UnloadSceneAsync("MapViewer");
        sceneLoader.ReloadMainMenu(S.Cleanup, S.OnMenuLoaded);
    }

}
