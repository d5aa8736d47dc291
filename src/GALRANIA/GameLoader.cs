/*
 * Runs game startup as a chain of MEC coroutines: external assets load first, then the player
 * spawns, then the World object is built. It does this either for a new game (CreateNewGame) or
 * for a save file (Load, which reads the file named by gameToLoad). Each stage raises
 * loaderProgress and rewrites loaderMessage so a loading screen can poll them. LoadEvents messages
 * mark the start, the completion and the player's confirming press. During world generation a side
 * coroutine maps the current map's load state onto the 40–64 band of progress, and the quicksave
 * helpers read the quicksave file through ES3 to describe it or match it to the running game.
 */
using System.Collections.Generic;

using UnityEngine;

using MEC;
using Sirenix.OdinInspector;
using GALRANIA.Messages;

namespace GALRANIA
{
	namespace SaveLoad
	{
		/// <summary>
		/// Summary of a quicksave for display; the constructor's placeholder values remain in any
		/// field GetQuicksaveInfo cannot read from the file.
		/// </summary>
		public class QuickSaveInfo
		{
			public string version;
			public string date;
			public string seed;
			public string playerName;
			public int playerHealth;
			public int playerMaxHealth;
			public string playerLocation;

			public QuickSaveInfo()
			{
				this.version = "Unknown";
				this.date = "Unknown";
				this.seed = "Unknown";
				this.playerName = "Unknown";
				this.playerHealth = 100;
				this.playerMaxHealth = 100;
				this.playerLocation = "Unknown";
			}
		}

		/// <summary>
		/// Scene component that owns the load sequence; progress runs from 0 to 100 and is written
		/// by its coroutines as each stage starts.
		/// </summary>
		public class GameLoader : MonoBehaviour
		{
			private const int LOADER_MIN = 0;
			private const int LOADER_MAX = 100;

			public GameParams GameParams
			{
				get { return gameParams; }
			}
			private GameParams gameParams;

			/// <summary>
			/// Created by _CreateWorld; the progress poller reads its currentMap every frame, and
			/// CleanupAndReset drops this reference.
			/// </summary>
			private GALRANIA.WorldGen.World generatedWorld;

			public int LoaderProgress
			{
				get { return loaderProgress; }
			}
			
			private int loaderProgress;

			public string loaderMessage { get; private set; }
			/// <summary>
			/// Both load paths set progress to 100 as their last progress value, after world
			/// generation has finished.
			/// </summary>
			public bool LoadingComplete { get { return loaderProgress >= LOADER_MAX;  } }

			/// <summary>
			/// Empty for a new game, or the full .sav path chosen by Load.
			/// </summary>
			public string currentSaveFile { get; private set; }
			/// <summary>
			/// Save name without folder or extension, set by LoadLatestQuicksave and turned into a
			/// path by Load.
			/// </summary>
			private string gameToLoad;
			public bool isNewGame { get; private set; }

			public bool assetsLoaded { get { return GameServices.assetCaches.assetsLoaded; } }

			/// <summary>
			/// Returns at once; the load runs over later frames, so callers watch LoadingComplete
			/// or the LoadEvents messages rather than this call.
			/// </summary>
			public void CreateNewGame(GameParams gameParams)
			{
				this.isNewGame = true;
				this.gameParams = gameParams;
				this.currentSaveFile = "";
				Debug.Log("creating game with seed: " + gameParams.gameSeed);
				Timing.RunCoroutine(this._CreateGame());
			}
			
			/// <summary>
			/// Used when the player chooses to start a new game
			/// </summary>
			/// <returns></returns>
			private IEnumerator<float> _CreateGame(string filename = null)
			{
				// Stage order is assets, then player, then world, and progress goes 0, 5, 30, 40,
				// up to 64 from the map poller, then 100.
				loaderProgress = 0;
				
				Messenger.Broadcast(Messages.LoadEvents.GameLoadBegin);

					Debug.LogWarning("Loading external assets.");
					
					//show the assets loading progress
					loaderProgress = 5;
					loaderMessage = "Loading external assets...";
					
					//start loading the external assets
					CoroutineHandle loadExternalAssets = Timing.RunCoroutine(this._LoadExternalAssets());

					//pause execution until the assets are loaded
					yield return Timing.WaitUntilDone(loadExternalAssets);
				
				//place the player in the world
				Debug.LogWarning("Placing player in world.");

				// The asset stage leaves progress at 5, so this raises it to 30, without ever
				// lowering a value that is already higher.
				if (this.loaderProgress < 30) {
					this.loaderProgress = 30;
				}
				
				loaderMessage = "Placing player in world...";

				var loadPlayer = Timing.RunCoroutine(this._LoadPlayer());
				yield return Timing.WaitUntilDone(loadPlayer);
				
				//create the world
				Debug.LogWarning("Creating world.");
				// World generation owns the 40–64 band; _UpdateLoaderProgressBasedOnMapState
				// overwrites this value while it runs.
				loaderProgress = 40;
				loaderMessage = "Creating world... (initializing)";
				
				
				//start the world gen session
				var loadWorld = Timing.RunCoroutine(this._CreateWorld());
				
				//pause execution until world gen has completed
				yield return Timing.WaitUntilDone(loadWorld);

				// Set to 100 before GameLoadComplete is broadcast, so LoadingComplete already
				// reads true for listeners of that message.
				loaderProgress = 100;

				//update the loader so everyone knows it's game time
				Messenger.Broadcast(Messages.LoadEvents.GameLoadComplete);
				
				// Loading is finished here, but PlayerPressedStart is held back until the Interact
				// button is pressed.
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(this._WaitForPlayerInput()));
				Debug.Log("End of CreateGame");
				Messenger.Broadcast(Messages.LoadEvents.PlayerPressedStart);
			}

			/// <summary>
			/// Same stages as _CreateGame, but it reads gameParams and the state store from the
			/// file after assets load. It applies saved player data after the player spawns and
			/// passes the file path on to _CreateWorld.
			/// </summary>
			private IEnumerator<float> _CreateGameFromFile(string fileName)
			{
				loaderProgress = 0;
				
				Messenger.Broadcast(Messages.LoadEvents.GameLoadBegin);

					Debug.LogWarning("Loading external assets.");
					//show the assets loading progress
					loaderProgress = 5;
					loaderMessage = "Loading external assets...";
					
					//start loading the external assets
 					var loadExternalAssets = Timing.RunCoroutine(this._LoadExternalAssets());
					
					//pause execution until the assets are loaded
					yield return Timing.WaitUntilDone(loadExternalAssets);
				
				// Reads again the parameters that Load already took from this file, after assets
				// are in place and before the player and world stages use them.
				this.gameParams = ES3.Load<GameParams>("gameParams", fileName);
				GameServices.stateStore.Load(fileName);
				
				//place the player in the world
				Debug.LogWarning("Placing player in world.");	
				
				if (this.loaderProgress < 30) {
					this.loaderProgress = 30;
				}
				
				loaderMessage = "Placing player in world...";
				
				var loadPlayer = Timing.RunCoroutine(this._LoadPlayer());
				yield return Timing.WaitUntilDone(loadPlayer);

				// Ordered after _LoadPlayer, which spawns the player and broadcasts
				// PlayerInitialized, so there is a spawned player to receive the saved data.
				Engine.player.Load(fileName);
				
				//create the world
				Debug.LogWarning("Creating world.");
				loaderProgress = 40;
				loaderMessage = "Creating world... (initializing)";
				
				//start the world gen session
				var loadWorld = Timing.RunCoroutine(this._CreateWorld(fileName));
				
				//pause execution until world gen has completed
				yield return Timing.WaitUntilDone(loadWorld);	

				//update the loader so everyone knows it's game time
				Messenger.Broadcast(Messages.LoadEvents.GameLoadComplete);

				// On this path GameLoadComplete goes out before progress reaches 100, so
				// LoadingComplete is still false for listeners of that message.
				loaderProgress = 100;
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(this._WaitForPlayerInput()));
				Debug.Log("End of CreateGame");
				Messenger.Broadcast(Messages.LoadEvents.PlayerPressedStart);
			}
			
			/// <summary>
			/// Checks the asset cache once per frame and keeps the message showing the asset
			/// currently loading. Background loading priority is High only while it waits and is
			/// set back to Normal afterwards; if assets are already loaded the loop body never
			/// runs.
			/// </summary>
			private IEnumerator<float> _LoadExternalAssets()
			{
				//pause to allow the script to run
				yield return Timing.WaitForSeconds(0.2f);

				Application.backgroundLoadingPriority = ThreadPriority.High;
				while (this.assetsLoaded == false) {
					this.loaderMessage = "Loading external assets... (" + GameServices.assetCaches.currentLoadingAsset + ")";
					yield return Timing.WaitForOneFrame;
				}
				Application.backgroundLoadingPriority = ThreadPriority.Normal;

			}

			/// <summary>
			/// saveFile stays null on the new-game path and is the save path when loading from a
			/// file; it is passed straight to _GenerateWorld.
			/// </summary>
			private IEnumerator<float> _CreateWorld(string saveFile = null)
			{
				yield return Timing.WaitForSeconds(0.2f);

				// Destroys any leftover GameObject named World so only the new one exists;
				// CleanupAndReset does not destroy it, only forgets it.
				var findOldWorld = GameObject.Find("World");
				if (findOldWorld != null) {
					Debug.LogError("World object not disposed of correctly, deleting.");
					Destroy(findOldWorld);
				}
				
				var worldObject = new GameObject();
				worldObject.name = "World";
				this.generatedWorld = worldObject.AddComponent<WorldGen.World>();
				
				// The poller starts before generation because it reads the map state while
				// _GenerateWorld runs; clearing IsRunning on its handle afterwards ends its
				// otherwise endless loop.
				CoroutineHandle updateProgressRoutine = Timing.RunCoroutine(this._UpdateLoaderProgressBasedOnMapState());
				//start generating the world
				
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.generatedWorld._GenerateWorld(this, gameParams, saveFile)));

				updateProgressRoutine.IsRunning = false;

				Debug.LogWarning("End of Create World, all Grids initialized");
				
			}

			/// <summary>
			/// Does nothing until the world has a current map; states not listed in the switch
			/// leave the last progress value unchanged.
			/// </summary>
			private IEnumerator<float> _UpdateLoaderProgressBasedOnMapState() {
				while (true) {
					if (this.generatedWorld.currentMap != null) {
						//this is a bit of a hack, but I don't have time to architect the loader properly
						switch (generatedWorld.currentMap.mapLoadState)
						{
							case WorldGen.MapLoadState.generatingData:
								SetLoaderProgressWhileCreatingMap("generating map data", 10);
								break;
							case WorldGen.MapLoadState.generatingEnvironment:
								SetLoaderProgressWhileCreatingMap("generating map assets", 20);
								break;
							case WorldGen.MapLoadState.populatingEnvironment:
								SetLoaderProgressWhileCreatingMap("populating map", 40);
								break;
							case WorldGen.MapLoadState.placingPlayer:
								SetLoaderProgressWhileCreatingMap("placing player", 50);
								break;
							case WorldGen.MapLoadState.streamingContent:
								SetLoaderProgressWhileCreatingMap("streaming content", 60);
								break;
						}
					}
					yield return Timing.WaitForOneFrame;
			}
			}

			/// <summary>
			/// Maps a map stage score of 10–60 onto 40 + score / 2.5, truncated by the int cast,
			/// e.g. 10 gives 44, 20 gives 48, 40 gives 56 and 60 gives 64.
			/// </summary>
			private void SetLoaderProgressWhileCreatingMap(string message, int mapProgress) {
				this.loaderProgress = 40 + (int)(mapProgress / 2.5f);//this equates to a percentage, needs no further conversion
				this.loaderMessage = string.Format("Creating world... ({0})", message);

			}

			/// <summary>
			/// Only the reference is cleared; the World GameObject is left in the scene until the
			/// next _CreateWorld finds it by name and destroys it.
			/// </summary>
			public void CleanupAndReset()
			{
				this.generatedWorld = null;

			}

			private IEnumerator<float> _LoadPlayer()
			{
				yield return Timing.WaitForSeconds(0.2f);
				
				// Looks up the cached entity whose name is exactly Player; in both load paths this
				// runs after the asset stage. The spawned copy's Player component is sent with
				// PlayerInitialized.
				var player = GameServices.assetCaches.entities.Find(x => x.name.Equals("Player"));
				Debug.Log("Player loaded: " + player);
				var playerSpawned = Object.Instantiate(player);
				
				Messenger.Broadcast(Messages.LoadEvents.PlayerInitialized, playerSpawned.GetComponent<Player>());
				yield return Timing.WaitForOneFrame;
			}

			/// <summary>
			/// Skips one frame, then checks the rewired player's Interact button every frame and
			/// finishes on the first frame it reads as held.
			/// </summary>
			private IEnumerator<float> _WaitForPlayerInput()
			{
				yield return Timing.WaitForOneFrame;
				Debug.Log("Waiting for player input.");
				while (Engine.playerInput.rewiredPlayer.GetButton("Interact") == false)
				{
					yield return Timing.WaitForOneFrame;
				}
			}

			/// <summary>
			/// Does nothing while a save is being written. During a running game it only goes on if
			/// the quicksave's gameId matches the current world's, while outside a game it goes on
			/// without checking the file. It then records the quicksave name for Load and hands off
			/// to Engine.LoadGame.
			/// </summary>
			public void LoadLatestQuicksave() {
				if (GameServices.gameSaver.isSaving) {
					return;
				}

				if (Engine.GameInProgress) {
					if (!HasQuicksaveForThisGame()) {
						Debug.LogWarning("Cannot load latest quicksave - no quicksaves matching the currently running game id exist");
						return;
					}
				}
				Debug.LogWarning("Loading latest quicksave");
				this.gameToLoad = GameSaver.QUICKSAVE_FILENAME;
				
				Engine.LoadGame();
			}

			public bool HasQuicksave() {
				return ES3.FileExists(GameSaver.FULL_QUICKSAVE_FILENAME);
			}

			/// <summary>
			/// Returns null when no quicksave file exists. Otherwise it reads each section
			/// separately, and a section missing from the file leaves the placeholders, e.g. no
			/// player data keeps health at 100 of 100.
			/// </summary>
			public QuickSaveInfo GetQuicksaveInfo() {
				if (!this.HasQuicksave()) {
					return null;
				}

				var quicksaveInfo = new QuickSaveInfo();
				quicksaveInfo.version = ES3.Load<string>("gameVersion", GameSaver.FULL_QUICKSAVE_FILENAME);
				quicksaveInfo.date = ES3.Load<string>("gameSaveDate", GameSaver.FULL_QUICKSAVE_FILENAME, "Unknown");

				var gameParams = ES3.Load<GameParams>("gameParams", GameSaver.FULL_QUICKSAVE_FILENAME, null);
				if (gameParams != null) {
					quicksaveInfo.playerName = gameParams.playerName;
					quicksaveInfo.seed = gameParams.gameSeed;
				}

				var playerData = ES3.Load<Player.PlayerData>("player", GameSaver.FULL_QUICKSAVE_FILENAME, null);
				if (playerData != null) {
					// Health values are cast to int for display.
					quicksaveInfo.playerHealth = (int)playerData.currentHealth;
					quicksaveInfo.playerMaxHealth = (int)playerData.maxPlayerHealth;
				}

				var playerLocData = ES3.Load<WorldGen.PlayerLocationData>("playerRoom", GameSaver.FULL_QUICKSAVE_FILENAME, null);
				if (playerLocData != null) {
					quicksaveInfo.playerLocation = playerLocData.locationName;
				}

				return quicksaveInfo;
			}

			/// <summary>
			/// False when there is no file or the file holds no gameParams; otherwise it compares
			/// the saved gameId with the running world's, so Engine.world must be set.
			/// </summary>
			public bool HasQuicksaveForThisGame() {
				if (!this.HasQuicksave()) {
					return false;
				}

				var gameParams = ES3.Load<GameParams>("gameParams", GameSaver.FULL_QUICKSAVE_FILENAME, null);

				if (gameParams == null) {
					return false;
				}

				return Engine.world.gameParams.gameId.Equals(gameParams.gameId);
			}

			public void LoadSave(string fileName)
			{

			}
			
			/// <summary>
			/// Builds the path as save folder + gameToLoad + ".sav". If that file is missing it
			/// only logs a warning, so no coroutine starts and no LoadEvents are broadcast.
			/// </summary>
			public void Load()
			{
				string path = GameSaver.SAVE_FOLDER + gameToLoad + ".sav";
				
				
				if (ES3.FileExists(path))
				{
					// Parameters and currentSaveFile are set before the coroutine starts;
					// currentSaveFile holds the full path.
					var gameParams = ES3.Load<GameParams>("gameParams", path);
					isNewGame = false;
					this.gameParams = gameParams;
					currentSaveFile = path;
					
					Timing.RunCoroutine(this._CreateGameFromFile(path));
				}
				else
				{
					Debug.LogWarning("Warning, file: " + path + " does not exist, cannot load game.");
				}
			}
		}
	}
}
