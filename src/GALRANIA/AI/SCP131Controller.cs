/*
 * Holds the SCP 131 group's state and offers actions and checks that apply to all its instances.
 * Spawning runs as MEC coroutines: in the unique containment room, in a room next to the player,
 * or straight into follower mode. Each spawn uses a fresh SCP131Spawner on the shared entity pool,
 * then gives bounds or orders to every SCP131Instance it returns. While the group is watching, the
 * controller keeps a WatchedEntity, which the SCP173 controls and visibility checks read. State,
 * location and despawn timer are saved with the game and restored before the FSM is started.
 */
using GALRANIA.Audio;
using GALRANIA.Entities.Followers;
using GALRANIA.Interactables;
using GALRANIA.LookObjects;
using GALRANIA.Messages;
using GALRANIA.Timers;
using GALRANIA.Utils;
using GALRANIA.WorldGen;
using MEC;
using NodeCanvas.StateMachines;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.AI
{
    /// <summary>
	/// Controls how SCP 131 will behave in the level, despawning, spawning, etc
	/// States: not_spawned -> containing -> watching sc173 -> following
	/// States: not_spawned -> random spawn -> following
	/// </summary>
	public class SCP131Controller : MonoBehaviour, ISerializeOnGameSave
    {
        /// <summary>
        /// Saved with the game, and LoadData sets it back before the FSM starts; a saved
        /// watchingEntity comes back as despawned.
        /// </summary>
        [SerializeField]
        private SCP131State _currentState;

        public SCP131State currentState { get { return _currentState; } }

        [SerializeField]
        private FSMOwner _fsmOwner;

        [SerializeField]
        private GALRANIA.Streaming.StreamedEntityCollection entityPool;

        [SerializeField]
        private RoomIdReference _containmentChamberRef;

        public RoomIdReference containmentChamberRef { get { return _containmentChamberRef; } }

        [SerializeField]
        private Vector2 _boundsSize = new Vector2(8f, 8f);

        [SerializeField]
        private PlayerFollower _playerFollower;

        /// <summary>
        /// Its ticked time and duration go into the save data and are set back onto the timer on
        /// load.
        /// </summary>
        [SerializeField]
        private BetterTimerReference _waitDespawnedTimer;

        [System.Serializable]
        public class SCP131SaveData
        {
            public SCP131State state;
            public string currentLocationId;
            public float despawnTimerTick;
            public float despawnTimerDuration;

            /// <summary>
            /// Takes a snapshot of the live controller; currentLocationId is null when no location
            /// is active, for example after StartFollowing has cleared it.
            /// </summary>
            public static SCP131SaveData GetData(SCP131Controller controller)
            {
                return new SCP131SaveData()
                {
                    state = controller.currentState,
                    currentLocationId = controller.currentActiveLocation != null ? controller.currentActiveLocation.locationId : null,
                    despawnTimerDuration = controller._waitDespawnedTimer.timer.duration,
                    despawnTimerTick = controller._waitDespawnedTimer.timer.timeTicked
                };
            }
        }

        [SerializeField]
        private EntitySpawnData _spawnData;

        public EntitySpawnData spawnData { get { return _spawnData; } }

        /// <summary>
        /// Null until a spawn coroutine finishes, so the methods that loop over it need a spawn to
        /// have completed first. A failed random or follower spawn leaves the previous list in
        /// place.
        /// </summary>
        private List<SCP131Instance> _instances;

        public List<SCP131Instance> instances { get { return _instances; } }

        private SCP131Event eventController;

        public InteractableArea interactableArea { get; private set; }

        private Bounds containmentBounds;

        /// <summary>
        /// Set by StartWatchingEntity and read by the SCP173 controls and the visibility checks;
        /// null when nothing is watched.
        /// </summary>
        private WatchedEntity watchedEntity;

        private string SCP173LookObjectLabel = "SCP173";

        private const string SAVE_KEY = "SCP131SaveData";

        /// <summary>
        /// The location the group currently occupies. Each spawn and
        /// ReturnToLastLocationAfterFollowing set it, and StartFollowing clears it; its id is what
        /// gets saved.
        /// </summary>
        private ILocation currentActiveLocation;

        /// <summary>
        /// A saved location waiting to be used, once, by GetSpawnLocation on the next random spawn.
        /// </summary>
        private ILocation targetLocationToSpawnIn;

        /// <summary>
        /// True while a spawn coroutine runs; InitializeContainmentArea checks it so that it
        /// doesn't start a second run.
        /// </summary>
        public bool isInitializing { get; private set; }

        private void Start()
        {
            GameServices.gameSaver.AddObjectToSerialize(this);
            Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
        }

        private void OnGameLoadComplete()
        {
            // ES3 returns the given default, null, when nothing has been saved under SAVE_KEY.
            var data = GameServices.gameSaver.cachedFile.Load<SCP131SaveData>(SAVE_KEY, null);
            if (data != null)
            {
                LoadData(data);
            }
            // The FSM starts only after any saved data is applied, so it begins with the restored
            // state, location and timer; it also starts when there was no save data.
            _fsmOwner.StartBehaviour();
        }

        public void InitializeContainmentArea()
        {
            if (isInitializing) return;

            Timing.RunCoroutine(_InitializeContainmentArea());
        }

        private IEnumerator<float> _InitializeContainmentArea()
        {
            isInitializing = true;
            // GetContainmentRoom returns null on a failed lookup, in which case initialisation
            // stops.
            var room = GetContainmentRoom();
            if (room == null)
            {
                isInitializing = false;
                yield break;
            }
            currentActiveLocation = room;
            var containmentObject = room.gameObject;
            // The room must contain an SCP131Event child; its spawn bounds become the area the
            // instances are placed in and wander inside.
            eventController = containmentObject.GetComponentInChildren<SCP131Event>();
            containmentBounds = eventController.GetSpawnBounds();

            // Spawn sets spawning before it returns, so the wait below can't pass before spawning
            // has begun.
            var spawner = new SCP131Spawner();
            spawner.Spawn(entityPool, containmentBounds);

            while (spawner.spawning) yield return float.NegativeInfinity;

            // The list is taken even if the spawner failed; in that case it is empty and nothing
            // starts wandering.
            _instances = spawner.instances;
            for (int i = 0; i < _instances.Count; i++)
            {
                _instances[i].StartWanderingInContainment(containmentBounds);
            }
            isInitializing = false;
        }

        public void StartWanderingInContainmentChamber()
        {
            for (int i = 0; i < _instances.Count; i++)
            {
                _instances[i].StartWanderingInContainment(containmentBounds);
            }
        }

        public void EnableUserInteraction()
        {
            for (int i = 0; i < _instances.Count; i++)
            {
                _instances[i].EnableInteraction();
            }
        }

        public void DisableUserInteraction()
        {
            for (int i = 0; i < _instances.Count; i++)
            {
                _instances[i].DisableInteraction();
            }
        }

        public void StartFollowing()
        {
            // With the location cleared, a save made while following stores no location id.
            currentActiveLocation = null;
            _currentState = SCP131State.following;

            for (int i = 0; i < _instances.Count; i++)
            {
                _instances[i].StartFollowing();
            }
            _playerFollower.StartFollowing(true);
        }

        public void StopFollowing()
        {
            _playerFollower.StopFollowing();
        }

        public void ReturnToLastLocationAfterFollowing()
        {
            // Uses the last valid player location, so the group settles in the room the player was
            // last properly in.
            currentActiveLocation = Engine.world.currentMap.GetPlayerLocationService().lastValidPlayerLocation;
            // Shrinks the room to 90% around its centre, so a 20 by 4 by 20 room gives 18 by 3.6
            // by 18, keeping the wander area inside the room's edges.
            var wanderBounds = new Bounds(currentActiveLocation.locationBounds.center, currentActiveLocation.locationBounds.size * 0.9f);
            for (int i = 0; i < _instances.Count; i++)
            {
                _instances[i].StartWanderingInRandomArea(wanderBounds);
            }
        }

        public void StartWatchingSCP173()
        {
            // Looks the entity up by the generator id SCP173; the LookObject child of the object
            // found becomes what the instances watch.
            var spawned = GameServices.entityGenerator.GetEntity("SCP173");
            var go = spawned.gameObject;
            if (go != null)
            {
                var lookObject = go.GetComponentInChildren<LookObject>();
                StartWatchingEntity(go, lookObject);
            }
            else
            {
                Debug.LogError("Couldn't find SCP173....");
            }
        }

        public void StartWatchingEntity(GameObject entity, LookObject entityLookObject)
        {
            _currentState = SCP131State.watchingEntity;

            for (int i = 0; i < _instances.Count; i++)
            {
                _instances[i].StartWatchingEntity(entity, entityLookObject);
            }
            // Every instance gets the same target; the WatchedEntity kept here is what
            // EntitySpottedByPlayer, WatchedEntityInActiveLocation and the SCP173 controls read.
            watchedEntity = new WatchedEntity(entity);
        }

        private RoomPrefab GetContainmentRoom()
        {
            // Only a radial grid map can be searched; any other map type logs an error and returns
            // null.
            var currentGrid = Engine.world.currentMap.generatedMap as GeneratedRadialGridMap;
            if (currentGrid == null)
            {
                Debug.LogError("GetRoom only supports GeneratedRadialGridMap");
                return null;
            }
            // The containment chamber must be unique: zero matches and several matches both log an
            // error and return null, and the null stops initialisation.
            var results = currentGrid.GetInstancesOfRoomMatchingId(_containmentChamberRef.serializedRoomId);
            if (results.Count > 1)
            {
                Debug.LogError("Error, more than one instance of a room was returned - are you sure that this is a unique room?");
                return null;
            }
            if (results.Count == 0)
            {
                Debug.LogError("Error, could not find a matching room");
                return null;
            }
            return results[0];
        }

        public void StopWatchingEntity()
        {
            watchedEntity = null;
        }

        public void UnloadEntityPool()
        {
            entityPool.DisableCollection();
        }

        public bool AnyInstancesSee173()
        {
            for (int i = 0; i < _instances.Count; i++)
            {
                // Compares against each seen object's label, so a match needs SCP 173's LookObject
                // to carry exactly this label.
                if (_instances[i].SeesEntityWithLabel(SCP173LookObjectLabel)) return true;
            }
            return false;
        }

        #region Watched Enemy Controls

        public void Enable173EventMode()
        {
            // These three controls need a watched entity that has an SCP173StateController; each
            // one only switches that controller's state.
            var scp173Controller = watchedEntity.entity.GetComponent<SCP173StateController>();
            scp173Controller.SwitchState(SCP173State.eventMode);
        }

        public void Disable173EventMode()
        {
            var scp173Controller = watchedEntity.entity.GetComponent<SCP173StateController>();
            scp173Controller.SwitchState(SCP173State.wandering);
        }

        public void DespawnSCP173()
        {
            var scp173Controller = watchedEntity.entity.GetComponent<SCP173StateController>();
            scp173Controller.SwitchState(SCP173State.despawned);
        }

        #endregion Watched Enemy Controls

        public bool AreAnyInstancesVisible()
        {
            for (int i = 0; i < _instances.Count; i++)
            {
                if (_instances[i].PlayerSeesInstance()) return true;
            }
            return false;
        }

        public bool EntitySpottedByPlayer()
        {
            // False when nothing is watched; otherwise true as soon as the player's camera sees
            // any of the entity's look objects.
            return watchedEntity != null && watchedEntity.IsSpottedByPlayer();
        }

        public bool ShouldDespawnWatchedEntity()
        {
            // Also true when nothing is being watched, since WatchedEntityInActiveLocation returns
            // false for a null watched entity.
            if (!WatchedEntityInActiveLocation())
            {
                return true;
            }
            return false;
        }

        public bool IsContainingRoomDespawned()
        {
            // The result is true as soon as any single instance is in an unloaded location: with
            // three instances and one unloaded, it returns true.
            bool allInActiveRoom = true;
            for (int i = 0; i < instances.Count; i++)
            {
                if (instances[i].IsInUnloadedLocation())
                {
                    allInActiveRoom = false;
                }
            }
            return !allInActiveRoom;
        }

        public bool WatchedEntityInActiveLocation()
        {
            if (watchedEntity == null) return false;
            return !Engine.world.currentMap.EntityIsInUnloadedLocation(watchedEntity.entity);
        }

        public void SetState(SCP131State state)
        {
            this._currentState = state;
        }

        public void Save(ES3File cachedFile)
        {
            // Written under SAVE_KEY, the same key OnGameLoadComplete reads back.
            cachedFile.Save(SAVE_KEY, SCP131SaveData.GetData(this));
        }

        private void LoadData(SCP131SaveData saveData)
        {
            _currentState = saveData.state;
            // The save data holds no watched entity, so a save taken while watching comes back as
            // despawned instead of a watching state with nothing to watch.
            if (_currentState == SCP131State.watchingEntity)
            {
                _currentState = SCP131State.despawned;
            }
            if (saveData.currentLocationId != null)
            {
                // The id is only resolved into a location here; the next random spawn uses that
                // location.
                targetLocationToSpawnIn = Engine.world.currentMap.generatedMap.GetLocation(saveData.currentLocationId);
            }
            _waitDespawnedTimer.timer.ManuallySetTimer(saveData.despawnTimerTick, saveData.despawnTimerDuration);
        }

        public void SpawnInstancesInRoom()
        {
            Timing.RunCoroutine(_SpawnEntitiesInARandomLocation());
        }

        private IEnumerator<float> _SpawnEntitiesInARandomLocation()
        {
            Debug.Log("SCP131: Spawning entities in a random location");
            isInitializing = true;
            // Every path after OnSpawnBegin reports either success or failure, stamped with the
            // current time.
            _spawnData.OnSpawnBegin();

            var randomLocation = GetSpawnLocation();
            if (randomLocation == null)
            {
                Debug.Log("SCP131: Can't find a location to spawn in");
                _spawnData.OnSpawnFailure(Time.time);
                isInitializing = false;
                yield break;
            }
            currentActiveLocation = randomLocation;
            // The 90% bounds are used both to pick spawn nodes and as the wander area, so the
            // instances start inside the area they wander.
            var wanderBounds = new Bounds(randomLocation.locationBounds.center, randomLocation.locationBounds.size * 0.9f);

            var spawner = new SCP131Spawner();
            spawner.Spawn(entityPool, wanderBounds);

            while (spawner.spawning) yield return float.NegativeInfinity;

            // On failure, _instances keeps whatever it held before.
            if (spawner.success)
            {
                _instances = spawner.instances;
                for (int i = 0; i < _instances.Count; i++)
                {
                    _instances[i].StartWanderingInRandomArea(wanderBounds);
                }
                _spawnData.OnSpawnSuccess(Time.time);
            }
            else
            {
                _spawnData.OnSpawnFailure(Time.time);
            }
            isInitializing = false;
        }

        public void SpawnInstancesInFollowerMode()
        {
            Timing.RunCoroutine(_SpawnInstancesInFollowerMode());
        }

        private IEnumerator<float> _SpawnInstancesInFollowerMode()
        {
            isInitializing = true;
            _spawnData.OnSpawnBegin();

            // Spawns in the player's current room, so the group appears there already following.
            var currentLocation = Engine.world.currentMap.GetPlayerLocationService().playerLocation;
            currentActiveLocation = currentLocation;
            var bounds = new Bounds(currentLocation.locationBounds.center, currentLocation.locationBounds.size * 0.9f);
            var spawner = new SCP131Spawner();
            spawner.Spawn(entityPool, bounds);

            while (spawner.spawning) yield return float.NegativeInfinity;

            if (spawner.success)
            {
                _instances = spawner.instances;
                for (int i = 0; i < _instances.Count; i++)
                {
                    _instances[i].StartFollowing();
                }
                _playerFollower.StartFollowing(false);
                _spawnData.OnSpawnSuccess(Time.time);
            }
            else
            {
                _spawnData.OnSpawnFailure(Time.time);
            }
            isInitializing = false;
        }

        /// <summary>
        /// Gets a random location in a room that is a neighbor of the player's current room
        /// </summary>
        private ILocation GetSpawnLocation()
        {
            // A location restored from a save takes priority over a random pick; it is used once
            // and then cleared.
            if (targetLocationToSpawnIn != null)
            {
                Debug.Log("Using target location to spawn in");
                var target = targetLocationToSpawnIn;
                targetLocationToSpawnIn = null;
                return target;
            }
            Debug.Log("Choosing a random player room neighbor");
            var matchingLocations = Engine.world.currentMap.GetPlayerLocationService().GetNeighbors();
            if (matchingLocations.Count == 0)
            {
                Debug.Log("No player room neighbors found");
                return null;
            }
            // The int overload of Random.Range excludes the upper bound, so the index picked runs
            // from 0 to Count-1.
            return matchingLocations[UnityEngine.Random.Range(0, matchingLocations.Count)];
        }

        public float GetDistanceToPlayer()
        {
            // With no instances the result stays float.MaxValue, so DistanceToPlayerLessThan
            // returns false and DistanceToPlayerGreaterThan returns true for any finite value.
            float currentBestDist = float.MaxValue;
            for (int i = 0; i < _instances.Count; i++)
            {
                // Keeps the nearest instance: instances 3 and 7 units away give 3.
                var distance = Vector3.Distance(_instances[i].transform.position, Engine.player.transform.position);
                if (distance < currentBestDist)
                {
                    currentBestDist = distance;
                }
            }
            return currentBestDist;
        }

        public bool DistanceToPlayerLessThan(float value)
        {
            return GetDistanceToPlayer() < value;
        }

        public bool DistanceToPlayerGreaterThan(float value)
        {
            return GetDistanceToPlayer() > value;
        }
    }
}
