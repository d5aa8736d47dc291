/*
 * Owns the lifetime of one loaded map. It creates root objects and event listeners, runs
 * generation, builds and populates the level, restores saved state, places the player and streams
 * content, then tracks items and entities while the map is live. _LoadMap drives this as a chain
 * of MEC coroutines; each stage is awaited before the next starts, and each sets mapLoadState
 * first. The IMapService list comes from the map's generator in _LoadMapData. Every later stage,
 * as well as save, load and unload, forwards to those services in list order, so none of these may
 * run before that stage. Spawned items are tracked through Messenger events and written to and
 * read from an ES3 save file.
 */
using System.Collections.Generic;
using GALRANIA.Items;
using GALRANIA.Messages;
using ES3Types;
using UnityEngine;
using Utils = GALRANIA.Utils.Utilities;
using GALRANIA.Utils;

using MEC;
using DG.Tweening;

namespace GALRANIA.WorldGen
{
	[System.Serializable]
	public class Map
	{
		public GALRANIA.World.MapData mapData;
		public GeneratedMap generatedMap;
		/// <summary>
		/// Advanced stage by stage during loading; it is set to loaded only after every stage and
		/// the MapLoadComplete broadcast.
		/// </summary>
		public MapLoadState mapLoadState { get; private set; }
		[SerializeField] private List<GameObject> _activeEntities;
		[SerializeField] private List<GameObject> _spawnedItems;
		public List<GameObject> activeEntities => _activeEntities;
		public List<GameObject> spawnedItems => _spawnedItems;
		protected GameObject root;
		protected GameObject pickupsObj;
		protected GameObject entitiesObj;
		/// <summary>
		/// Outside the editor this returns null, so in builds the pickup and entity objects stay
		/// unparented and PlacePrefabs receives a null parent.
		/// </summary>
		public Transform dimensionRoot {
			get
			{
				if (!Application.isEditor)
				{
					return null;
				}
				return root.transform;
			}
		}
		public Transform pickupTransform => pickupsObj.transform;
		public Transform entityTransform => entitiesObj.transform;
		/// <summary>
		/// True when the cached save file has no key made of SAVE_PREFIX and the map id, i.e.
		/// "Map_" followed by the id; the item data saved in _SaveAsync uses its own key, not this
		/// one.
		/// </summary>
		public bool firstTimeInMap => !GameServices.gameSaver.cachedFile.KeyExists(SAVE_PREFIX + mapData.id);
		private List<IMapService> _services;
		private GameParams gameParams;
		public const string SAVE_PREFIX = "Map_";
		
		public IEnumerator<float> _LoadMap(GALRANIA.World.MapData mapData, GameParams gameParams, string saveFileName = null)
		{
			this.gameParams = gameParams;
			// In MEC, yielding float.NegativeInfinity waits one frame before the work starts.
			yield return float.NegativeInfinity;
			Initialize(mapData);
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(_LoadMapData()));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(_BuildEnvironment()));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(_PopulateEnvironment()));
			// Saved state is read only for games saved before, and only after building and
			// populating, so restored items and services load into an existing level.
			if (gameParams.hasBeenSaved)
			{
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(_LoadAsync(saveFileName)));
			}
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(_PlacePlayer())); //We do this BEFORE content streaming might start because otherwise the player would start streaming in a zone.
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(_StreamContent()));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(_PostStreamContent()));
			// Listeners hear MapLoadComplete before mapLoadState becomes loaded.
			Messenger.Broadcast(LoadEvents.MapLoadComplete);
			mapLoadState = MapLoadState.loaded;
		}

		public void Initialize(GALRANIA.World.MapData mapData)
		{
			this.mapData = mapData;
			// Each call creates new root objects and lists and registers the listeners again.
			root = new GameObject("MapRoot");
			pickupsObj = new GameObject("Pickups");
			entitiesObj = new GameObject("Entities");
			if (Application.isEditor)
			{
				// Parenting happens only in the editor because dimensionRoot is null elsewhere;
				// SetParent(null) keeps the root at the top level of the scene.
				dimensionRoot.SetParent(null);
				pickupTransform.SetParent(dimensionRoot);
				entityTransform.SetParent(dimensionRoot);
			}
			_activeEntities = new List<GameObject>();
			_spawnedItems = new List<GameObject>();
			// The item listeners stay registered until Unload, which runs when the game is cleaned
			// up; the player's death tells the services that the game is over.
			Messenger.AddListener<GameObject>(GameEvents.ItemSpawned, OnItemSpawn);
			Messenger.AddListener<ItemActor>(GameEvents.ItemPickedUp, OnItemPickup);
			Messenger.AddListener<GameObject>(SCPEvents.SCP914ItemConverted, OnItemConverted);
			Messenger.AddListener(LoadEvents.GameCleanedUp, Unload);
			// Player death is forwarded to every service as OnGameOver, in list order.
			Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, attackerData => _services.ForEach(s => s.OnGameOver()));
		}

		/// <summary>
		/// Generates the map data and hands it to the map services.
		/// </summary>
		private IEnumerator<float> _LoadMapData()
		{
			mapLoadState = MapLoadState.generatingData;
			yield return float.NegativeInfinity;
			// Generation starts with the game's seed hash, and completion is polled once per frame
			// through isGenerating, so a generator that finishes synchronously adds no wait.
			MapGenerator generatorInstance = mapData.GetMapGeneratorInstance();
			generatorInstance.Generate(gameParams.gameSeedHash);
			while (generatorInstance.isGenerating)
			{
				yield return float.NegativeInfinity;
			}
			generatedMap = generatorInstance.generatedMap;
			// The service list is taken from the generator, and each service gets OnMapLoad before
			// any geometry exists.
			_services = generatorInstance.GetServiceInstances();
			for (int i = 0; i < _services.Count; i++)
			{
				_services[i].OnMapLoad(this);
			}
		}

		private IEnumerator<float> _BuildEnvironment()
		{
			mapLoadState = MapLoadState.generatingEnvironment;
			yield return float.NegativeInfinity;
			Debug.Log(dimensionRoot);
			Debug.Log(generatedMap);
			// Services are told about the geometry only after all prefabs are placed; lighting
			// then switches to this map with a null argument.
			generatedMap.PlacePrefabs(gameParams, dimensionRoot);
			for (int i = 0; i < _services.Count; i++)
			{
				_services[i].OnMapGeometryCreated(generatedMap);
			}
			mapData.mapLighting.OnSwitchToMap(null);
		}

		private IEnumerator<float> _PopulateEnvironment()
		{
			mapLoadState = MapLoadState.populatingEnvironment;
			yield return float.NegativeInfinity;
			var generator = GameServices.entityGenerator;
			for (int i = 0; i < mapData.roamingEntities.Count; i++)
			{
				// Each roaming entity is generated at the world origin; where it ends up is left
				// to the entity generator.
				generator.GenerateEntity(mapData.roamingEntities[i], Vector3.zero, this);
			}
		}

		private IEnumerator<float> _PlacePlayer()
		{
			mapLoadState = MapLoadState.placingPlayer;
			yield return float.NegativeInfinity;
			// Services are notified even when PlacePlayer skips placement for a saved game.
			PlacePlayer(Engine.player.transform);
			for (int i = 0; i < _services.Count; i++)
			{
				_services[i].OnPlayerPlaced();
			}
		}

		private IEnumerator<float> _StreamContent()
		{
			mapLoadState = MapLoadState.streamingContent;
			yield return float.NegativeInfinity;
			// The generated map's own streaming finishes first; after one more frame, each service
			// streams its assets one after another, never in parallel.
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(generatedMap._HandleStreamingContent()));
			yield return float.NegativeInfinity;
			for (int i = 0; i < _services.Count; i++)
			{
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(_services[i]._OnStreamAssets()));
			}
		}
		
		private IEnumerator<float> _PostStreamContent()
		{
			yield return float.NegativeInfinity;
			// Runs each service's post-stream step in list order, waiting for each to finish
			// before starting the next.
			for (int i = 0; i < _services.Count; i++)
			{
				yield return Timing.WaitUntilDone(Timing.RunCoroutine(_services[i]._PostStreamContent()));
			}
		}

		/// <summary>
		/// Removes the item listeners added in Initialize, tells the services and hands lighting
		/// back; the root objects are not destroyed here.
		/// </summary>
		public void Unload()
		{
			// Services are told first; then the listeners are removed and the map's lighting is
			// switched away.
			_services.ForEach(s => s.OnMapUnload());
			Messenger.RemoveListener<GameObject>(GameEvents.ItemSpawned, OnItemSpawn);
			Messenger.RemoveListener<ItemActor>(GameEvents.ItemPickedUp, OnItemPickup);
			Messenger.RemoveListener<GameObject>(SCPEvents.SCP914ItemConverted, OnItemConverted);
			mapData.mapLighting.OnSwitchFromMap();
		}
		
		/// <summary>
		/// Enable an area skybox, if the area has one. You don't need to check if it has one before calling this.
		/// </summary>
		public void EnableAreaSkybox(AreaSkyboxTrigger trigger)
		{
			// Each override is checked on its own, so a trigger may change any mix of skybox,
			// camera distance and fog.
			if (trigger.overrideSkybox)
			{
				RenderSettings.skybox = trigger.skyboxMaterial;
			}
			if (trigger.adjustCameraDistance)
			{
				Engine.player.PlayerCamera.SetViewDistance(trigger.cameraViewDistance);
			}
			if (trigger.overrideFog)
			{
				trigger.mapFogSettings.SetFogTo();
			}
		}
		
		/// <summary>
		/// Disable an area skybox, restoring the map's own skybox and fog.
		/// </summary>
		public void DisableAreaSkybox()
		{
			// Restores the map's skybox and fog; the camera view distance set by EnableAreaSkybox
			// is not changed here.
			RenderSettings.skybox = mapData.mapLighting.skybox;
			mapData.mapLighting.SetMapFog();
		}

		public void OnItemSpawn(GameObject item)
		{
			// Only the world's current map records the item, so a Map that is not current ignores
			// the event.
			if (Engine.world.currentMap == this)
			{
				Debug.Log("Adding item to current map " + mapData.mapName);
				AddSpawnedItem(item);
			}
		}
		
		private void AddSpawnedItem(GameObject item)
		{
			// Duplicates are refused with a warning, so each item appears at most once.
			if (!_spawnedItems.Contains(item))
			{
				_spawnedItems.Add(item);
			}
			else
			{
				Debug.LogWarning("Trying to add a spawned item to the list of spawned items twice!");
			}
		}

		public void OnItemPickup(ItemActor item)
		{
			// Items not in the list, such as ones spawned while another map was current, are
			// ignored.
			if (_spawnedItems.Contains(item.gameObject))
			{
				_spawnedItems.Remove(item.gameObject);
			}
		}

		private void OnItemConverted(GameObject item)
		{
			if (_spawnedItems.Contains(item))
			{
				_spawnedItems.Remove(item);
			}
		}

		public void OnEntitySpawn(GameObject entity)
		{
			// There is no duplicate check here, unlike for items, and Remove in OnEntityDespawn
			// drops only the first match.
			_activeEntities.Add(entity);
		}

		public void OnEntityDespawn(GameObject entity)
		{
			_activeEntities.Remove(entity);
		}

		public void PlacePlayer(Transform playerTransform)
		{
			// Placement runs only for games never saved; otherwise the transform is left as it is.
			if (!gameParams.hasBeenSaved)
			{
				generatedMap.placer.Place(this.generatedMap, playerTransform);
			}
		}

		public T GetMapService<T>() where T : class, IMapService
		{
			// Returns the first service of type T in list order; when none matches it logs an
			// error and returns null, so callers must handle null.
			for (int i = 0; i < _services.Count; i++)
			{
				if (_services[i] is T)
				{
					return _services[i] as T;
				}
			}
			Debug.LogError($"{nameof(Map)}: Could not find MapService named {typeof(T).FullName}");
			return default;
		}

		public IPlayerLocationService GetPlayerLocationService()
		{
			for (int i = 0; i < _services.Count; i++)
			{
				// Matches by runtime type, so any service implementing IPlayerLocationService
				// qualifies, and the first in list order wins.
				if (typeof(IPlayerLocationService).IsAssignableFrom(_services[i].GetType()))
				{
					return _services[i] as IPlayerLocationService;
				}
			}
			Debug.LogError($"{nameof(Map)}: Could not find PlayerRoomService");
			return null;
		}

		public List<ILocation> GetActiveLocations()
		{
			// Location queries delegate straight to generatedMap, so they need _LoadMapData to
			// have run.
			return generatedMap.GetActiveLocations();
		}

		public bool EntityIsInActiveLocation(GameObject entity)
		{
			return generatedMap.EntityIsInActiveLocation(entity);
		}
		
		public bool EntityIsInUnloadedLocation(GameObject entity)
		{
			return generatedMap.EntityIsInUnloadedLocation(entity);
		}
		
		public IEnumerator<float> _SaveAsync(string saveFile)
		{
			yield return float.NegativeInfinity;
			// Each spawned item is wrapped with this map as owner, and the whole list is saved
			// under "map_" + id + "_items" in the given file; each service then saves to the same
			// file.
			List<SavedItemActor> itemsToSave = new List<SavedItemActor>(_spawnedItems.Count);
			for (int i = 0; i < _spawnedItems.Count; i++)
			{
				SavedItemActor savedItem = new SavedItemActor(_spawnedItems[i], this);
				itemsToSave.Add(savedItem);
			}
			ES3.Save("map_" + mapData.id + "_items", itemsToSave, saveFile);
			for (int i = 0; i < _services.Count; i++)
			{
				_services[i].SaveMapService(saveFile);
			}
		}

		public IEnumerator<float> _LoadAsync(string saveFile)
		{
			yield return float.NegativeInfinity;
			// A missing key yields the empty default list, so a map with no saved items restores
			// none.
			var itemsToLoad = ES3.Load("map_" + mapData.id + "_items", saveFile, new List<SavedItemActor>());
			for (int i = 0; i < itemsToLoad.Count; i++)
			{
				// Only entries owned by this map's id are recreated.
				if (itemsToLoad[i].owningDimensionId.Equals(mapData.id))
				{
					var itemData = itemsToLoad[i].itemData.CreateInstance();
					itemData.OnLoad();
					GameObject obj = GameServices.pickupFactory.CreateActor(itemData, itemsToLoad[i].itemEventId);
					obj.transform.position = itemsToLoad[i].position;
					obj.transform.rotation = itemsToLoad[i].rotation;
					// Restored pickups get their saved position and rotation and are then frozen
					// in place.
					obj.GetComponent<ItemActor>().Freeze();
				}
			}
			for (int i = 0; i < _services.Count; i++)
			{
				_services[i].LoadMapService(saveFile);
			}
		}
	}
}
