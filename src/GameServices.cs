/*
 * Holds static references to the game's service components, all living on one engine GameObject.
 * Initialize must run first to fill them. Reset then resets some services, re-runs Initialize on
 * the same object, and resets the rest along with the UI.
 */
using GALRANIA.Audio;
using GALRANIA.Cutscenes;
using GALRANIA.GameData;
using GALRANIA.Items;
using GALRANIA.LookObjects;
using GALRANIA.SaveLoad;
using GALRANIA.Streaming;
using GALRANIA.Timers;
using GALRANIA.UI;
using GALRANIA.Utils;
using UnityEngine;

public static class GameServices
{
    private static GameObject servicesObject;

    public static AudioController audioController;
    public static MusicController musicController;
    public static SCPConsole console;
    public static PickupFactory pickupFactory;
    public static GameLoader gameLoader;
    public static LookObjectController lookObjectController;
    public static TimerController timerController;
    public static GameSaver gameSaver;
    public static EntityGenerator entityGenerator;
    public static AssetCaches assetCaches;
    public static GameStateStore stateStore;
    public static StreamingAssetsManager assetManager;
    public static CutsceneManager cutsceneManager;

    /// <summary>
    /// Not filled by Initialize; it reads GameUI.S each time it is used.
    /// </summary>
    public static GameUI ui => GameUI.S;


    /// <summary>
    /// Every reference is fetched with FindOrCreateComponent on the given object, which is
    /// remembered for Reset; calling Reset before Initialize would dereference null fields.
    /// </summary>
    public static void Initialize(GameObject engineObject)
    {
        Debug.Log("Loading game services");
        servicesObject = engineObject;
        audioController = servicesObject.FindOrCreateComponent<AudioController>();
        musicController = servicesObject.FindOrCreateComponent<MusicController>();
        pickupFactory = servicesObject.FindOrCreateComponent<PickupFactory>();
        console = servicesObject.FindOrCreateComponent<SCPConsole>();
        gameLoader = servicesObject.FindOrCreateComponent<GameLoader>();
        lookObjectController = servicesObject.FindOrCreateComponent<LookObjectController>();
        timerController = servicesObject.FindOrCreateComponent<TimerController>();
        gameSaver = servicesObject.FindOrCreateComponent<GameSaver>();
        entityGenerator = servicesObject.FindOrCreateComponent<EntityGenerator>();
        assetManager = servicesObject.FindOrCreateComponent<StreamingAssetsManager>();
        assetCaches = servicesObject.FindOrCreateComponent<AssetCaches>();
        cutsceneManager = servicesObject.FindOrCreateComponent<CutsceneManager>();
        stateStore = servicesObject.FindOrCreateComponent<GameStateStore>();
    }

    /// <summary>
    /// The audio, music and look-object controllers are reset through their current references
    /// before Initialize refreshes all fields. The remaining services are reset after it, and
    /// gameSaver.CleanupAndReset registers its message listeners again.
    /// </summary>
    public static void Reset()
    {
        audioController.CleanupAndReset();
        musicController.CleanupAndReset();
        lookObjectController.CleanupAndReset();
        Initialize(servicesObject);
        timerController.CleanupAndReset();
        gameLoader.CleanupAndReset();
        gameSaver.CleanupAndReset();
        // The UI is reinitialized in the middle of the sequence rather than through a
        // CleanupAndReset call.
        ui.Initialize();
        entityGenerator.CleanupAndReset();
        console.CleanupAndReset();
        assetManager.CleanupAndReset();
        assetCaches.CleanupAndReset();
        cutsceneManager.CleanupAndReset();
        stateStore.CleanupAndReset();
        
    }
}
