using System.Collections.Generic;
using System.Linq;
using System;
using MEC;
using UnityEngine;
using Sirenix.Utilities;
using GALRANIA.WorldGen;
using GALRANIA.Messages;

// Really this script isn't specific to R.G maps per se, but the room/cluster etc.
// Is somewhat different on an R.G map, so the h;anding isn;t general
// This is largely dependent on the placement of connectors and room entrance triggers
// which for now (due to time constraints) will need to be manually placed.

namespace GALRANIA.Streaming.RadialGridMap
{
    [Serializable]
	public class RoomStreamer: SimpleMapService
	{
        [Tooltip("How many rooms from the player room should be loaded at once")]
        [SerializeField, Range(1, 10)] protected int keepLoadedDistance = 2;

        [Tooltip("How long to wait before unloading a room (to prevent constantly loading / unloading")]
        [SerializeField] protected float unloadWaitInterval = 3f;

        [Tooltip("How many rooms can we stream at once")]
        [SerializeField] protected int maxRoomsToStream = 2;

        [Tooltip("Number of seconds to wait between room streaming attempts")]
        [SerializeField] protected float _checkBufferSeconds = 0.33f;

        // These are the PrecombineHandlers we are managing
        protected StreamedRoomMap _currentClusterMeshMap;

        // Currently enabled precombines
        protected List<PrecombineHandler> currentlyEnabledPrecombines;

        // Precombines we're going to enable next iteration
        protected List<PrecombineHandler> precombinesToEnable;

        // Precombines currently loading
        protected List<PrecombineHandler> activatingPrecombines;

        // Precombines to disable this iteration
        protected List<PrecombineHandler> precombinesToDisable;

        // Temp buffer while we're working on loading rooms
        protected List<PrecombineHandler> buffer;

        // Having a room that is disabled load up again soon after will cause a hitch, so we hold
        // It ready for a bit in case the player goes right back in.
        protected Dictionary<PrecombineHandler, CoroutineHandle> precombineUnloadRoutines;

        // We have to load it to determine which rooms are the closest and thereby force their load priority
        // So we cache the player room so we can check it when we switch clusters
        protected RoomPrefab currentRoom;

        // Coroutines
        protected CoroutineHandle profileRoutine = new CoroutineHandle();
        protected int records = 0;

        protected CoroutineHandle updateRoutine = new CoroutineHandle();

        private Loading loading;

        // Private Variables
        protected bool isInitialized = false;
        private GeneratedRadialGridMap generatedMap;
        private Dictionary<RadialGridClusterBuilder, StreamedRoomMap> allClustersMeshMap;
        private RadialGridClusterBuilder currentCluster;

        // Handles loading multiple rooms efficiently.
        private ClusterRoomLoader clusterRoomLoader = null;

        private RadialGridClusterBuilder clusterToPreload = null;

        // Properties
        public bool canStream { get { return Engine.GameInProgress && isInitialized && !loading.isLoading; } }

        public bool isStreamingRooms { get { return canStream && precombinesToEnable.Count > 0; } }

        #region SimpleMapService Implementation
        /// <summary>
        /// Runs once per map load. Lists are sized from the inspector values, but
        /// keepLoadedDistance is only taken from the video settings at the end, so the first
        /// capacities use the serialized value. Capacities are hints only; every list still grows
        /// as needed.
        /// </summary>
        public override void OnMapLoad(Map map)
        {
            currentlyEnabledPrecombines = new List<PrecombineHandler>(5);
            precombineUnloadRoutines = new Dictionary<PrecombineHandler, CoroutineHandle>(10);
            precombinesToEnable = new List<PrecombineHandler>(keepLoadedDistance * 4);
            precombinesToDisable = new List<PrecombineHandler>(keepLoadedDistance * 4);

            activatingPrecombines = new List<PrecombineHandler>(maxRoomsToStream);
            buffer = new List<PrecombineHandler>(maxRoomsToStream);

            loading = new Loading();

            // Handles starting the load on some rooms if they are not currently loading
            updateRoutine = Timing.RunCoroutineSingleton(_HandleStreamBuffer(), updateRoutine, Segment.RealtimeUpdate, SingletonBehavior.Overwrite);

            Messenger.AddListener<RoomPrefab>(GameEvents.PlayerRoomChanged, OnPlayerRoomChange);
            Messenger.AddListener<RadialGridClusterBuilder>(GameEvents.PlayerEnteredStreamedClusterTrigger, OnPlayerEnterStreamedClusterTrigger);
            Messenger.AddListener(SystemEvents.RoomStreamingOptionChanged, OnRoomStreamingOptionChanged);
            // This must be set before any cluster is baked, because _PreloadCluster passes
            // keepLoadedDistance to BakePrecombineHandlerMap. The Range(1, 10) attribute only
            // limits the inspector; the settings value is copied in as is.
            keepLoadedDistance = Engine.settings.videoSettings.roomStreamDistance;
        }

        // Handles de-serializing the neighbor data from the map
        public override void OnMapGeometryCreated(GeneratedMap generatedMap)
        {
            this.generatedMap = generatedMap as GeneratedRadialGridMap;

            clusterRoomLoader = new ClusterRoomLoader();

            BakeMapNeighborData(this.generatedMap);
        }


        // Handles setting up the initial stream.
        public override IEnumerator<float> _OnStreamAssets()
        {
            // Yields one frame before touching the floors. The generated map is set in
            // OnMapGeometryCreated and has to exist before this loop runs.
            yield return Single.NegativeInfinity;

            // Make sure no connectors are active (they aren't actually added yet)
            for (var f = 0; f < generatedMap.floors.Count; f++)
            {
                for (var c = 0; c < generatedMap.floors[f].clusters.Count; c++) { generatedMap.floors[f].clusters[c].DisableAllConnectors(); }
            }

            // If there is a cluster we want to preload (when loading a game) we load it first
            if(clusterToPreload != null)
            {
                Debug.Log("Room streamer will preload a specified cluster");
                // Copy the field to a local and clear it first. A trigger firing during the
                // preload can then queue another cluster without being lost or applied twice.
                RadialGridClusterBuilder playerCluster = clusterToPreload;
                clusterToPreload = null;
                // Load the cluster synchronously
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(_PreloadCluster(playerCluster)));
                // Be sure to also load the entrance room (which won't be there when loaded)
                LoadClusterEntranceRoom(playerCluster);
            } else
            {
                // Attempt to find the player cluster (if there is a player spawned)
                Debug.Log("Room streamer will try to preload the player's cluster");
                RoomPrefab playerRoom = Engine.world.currentMap.GetPlayerLocationService().playerLocation as RoomPrefab;

                if (playerRoom != null)
                {
                    // This assumes the floor lookup never returns null for a room given by the
                    // location service. Only the cluster result is null-checked.
                    RadialGridClusterBuilder playerCluster = generatedMap.GetFloorContainingRoom(playerRoom).GetClusterContainingRoom(playerRoom);

                    if (playerCluster != null)
                    {
                        // Load the cluster synchronously
                        yield return Timing.WaitUntilDone(Timing.RunCoroutine(_PreloadCluster(playerCluster)));

                        // currentCluster was set inside _PreloadCluster through
                        // SwitchStreamedCluster, so GetPlayerRoom can now search it.
                        StreamPlayerRoom();

                        // To make sure that the first rooms actually load up, we'll be paranoid and loop until they are all loaded.
                        Debug.Log("Need to wait for " + precombinesToEnable.Count + " rooms to stream in during initial preload (Time: " + Time.time + ")");

                        // _HandleStreamBuffer keeps draining precombinesToEnable even though
                        // isInitialized is still false, because it only checks loading.isLoading.
                        // Without that, this wait would never end.
                        while (precombinesToEnable.Count > 0)
                        {
                            yield return Single.NegativeInfinity;
                        }

                        Debug.Log("All rooms preloaded (Time: " + Time.time);
                    }
                }
            }

            // Setup a listener so we can swap clusters when the player changes floors/clusters
            generatedMap.onClusterChange += OnClusterChange;

            // canStream stays false until here, so OnPlayerRoomChange ignores room events raised
            // during the initial stream.
            isInitialized = true;
        }

        private void StreamPlayerRoom()
        {
            RoomPrefab room = GetPlayerRoom();
            if (room != null)
            {
                StreamRoom(room);
            }
            else
            {
                Debug.LogError("Error, player is in a cluster but could not find a room for the player");
            }
        }

        private RoomPrefab GetPlayerRoom()
        {
            // Uses the transform lookup first, because the location service may still report the
            // previous room right after a cluster switch. The service value is only a fallback.
            RoomPrefab room = currentCluster.GetRoomContainingTransform(Engine.player.transform);
            if (room == null) room = Engine.world.currentMap.GetPlayerLocationService().playerLocation as RoomPrefab;
            return room;
        }

        private void OnClusterChange(RadialGridClusterBuilder cluster)
        {
            TryToSwitchCluster(cluster, (RadialGridClusterBuilder loadedCluster) =>
            {
                // Force a reload of the player room
                StreamPlayerRoom();
            });
        }

        private void OnPlayerEnterStreamedClusterTrigger(RadialGridClusterBuilder cluster)
        {

            if (Engine.GameInProgress)
            {
                TryToSwitchCluster(cluster, (RadialGridClusterBuilder loadedCluster) =>
                {
                    LoadClusterEntranceRoom(loadedCluster);
                });
            }
            else if (Engine.GameState == GameState.loading)
            {
                // While the game is loading, only the most recent trigger is remembered.
                // _OnStreamAssets consumes it.
                clusterToPreload = cluster;
            }
        }

        // If we need to switch to load a new cluster, do so, after clearing the old
        private void TryToSwitchCluster(RadialGridClusterBuilder cluster, Action<RadialGridClusterBuilder> afterLoad)
        {
            // Requests made while any cluster is loading are dropped, not queued. A trigger fired
            // mid-load is ignored and must fire again later.
            if (cluster != currentCluster && !loading.isLoading)
            {
                Timing.RunCoroutine(_PreloadCluster(cluster, (RadialGridClusterBuilder newCluster) =>
                {
                    Messenger.Broadcast(WorldEvents.StreamedClusterChanged, newCluster);
                    // Passes the requested cluster to the callback, not newCluster. Both are the
                    // same object here, because _PreloadCluster calls onComplete with its own
                    // argument.
                    if (afterLoad != null) afterLoad(cluster);
                }), Segment.RealtimeUpdate);
            }
        }

        // Preload the cluster, we allow the use of a delegate function for when the work is all done.
        private IEnumerator<float> _PreloadCluster(RadialGridClusterBuilder cluster, Action<RadialGridClusterBuilder> onComplete = null)
        {
            Messenger.Broadcast(LoadEvents.ClusterLoadBegin, cluster);

            // Setting isLoading pauses _HandleStreamBuffer and makes canStream false for the whole
            // switch. This keeps room loads from starting against a map that is about to be
            // replaced.
            loading.StartLoading(cluster);

            // Make sure the connectors are enabled so we can load correctly
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(cluster._EnableAllConnectorsAsync(), Segment.RealtimeUpdate));

            // Make sure we are using the correct cluster for caching precombines.
            clusterRoomLoader.LoadCluster(SwitchStreamedCluster(cluster).streamedRoomSet);

            // Wait for the loader to stop loading the cluster.
            while (clusterRoomLoader.isLoading)
            {
                yield return Single.NegativeInfinity;
            }

            yield return Single.NegativeInfinity;

            // Begin actually loading the rooms we need due to the precombines being loaded for this cluster
            _currentClusterMeshMap.BakePrecombineHandlerMap(keepLoadedDistance);

            yield return Single.NegativeInfinity;

            // Invoke the callback (if there is one)
            if (onComplete != null) onComplete(cluster);

            loading.StopLoading();

            Messenger.Broadcast(LoadEvents.ClusterLoadComplete);
        }

        // Handles translating the neighbor data from the map to something we can manage efficiently
        public void BakeMapNeighborData(GeneratedRadialGridMap generatedMap)
        {
            // Create the new map
            allClustersMeshMap = new Dictionary<RadialGridClusterBuilder, StreamedRoomMap>();

            for (var f = 0; f < generatedMap.floors.Count; f++)
            {
                GeneratedRGFloor floor = generatedMap.floors[f];
                for (var c = 0; c < floor.clusters.Count; c++)
                {
                    RadialGridClusterBuilder cluster = floor.clusters[c];

                    // A HashSet, because a room that neighbours several rooms would otherwise be
                    // added once for each of them. Only rooms that appear as someone's neighbour
                    // end up in the set.
                    HashSet<PrecombineLoader> streamedRooms = new HashSet<PrecombineLoader>();

                    List<RoomPrefab> allRooms = cluster.allClusterRooms;
                    Dictionary<RoomPrefab, List<RoomPrefab>> roomNeighborMap = new Dictionary<RoomPrefab, List<RoomPrefab>>();
                    for (var r = 0; r < allRooms.Count; r++)
                    {
                        List<RoomPrefab> neighbors = new List<RoomPrefab>();
                        List<RoomInstance> roomNeighbors = cluster.GetNeighbors(allRooms[r].roomInstance);

                        for (var rr = 0; rr < roomNeighbors.Count; rr++)
                        {
                            RoomPrefab neighborRoom = cluster.GetRoomPrefab(roomNeighbors[rr]);
                            streamedRooms.Add(neighborRoom.precombineLoader);
                            neighbors.Add(neighborRoom);
                        }

                        // Dictionary.Add throws if allClusterRooms contains the same room twice.
                        roomNeighborMap.Add(allRooms[r], neighbors);
                    }

                    StreamedRoomMap clusterMap = new StreamedRoomMap(roomNeighborMap, streamedRooms);

                    // Throws if two floors share the same cluster builder instance.
                    allClustersMeshMap.Add(cluster, clusterMap);
                }
            }
        }

        // Load up all possible rooms for the current cluster
        private void LoadAllClusterRooms()
        {
            for(var i = 0; i < _currentClusterMeshMap.streamedRoomSet.Count; i++)
            {
                StreamRoom(_currentClusterMeshMap.streamedRoomSet.ElementAt<PrecombineLoader>(i).thisRoom);
            }
        }

        // Change the cluster for the streamer
        private StreamedRoomMap SwitchStreamedCluster(RadialGridClusterBuilder playerCluster)
        {
            if (_currentClusterMeshMap != null)
            {
                // Disable any currently enabled rooms
                UnloadAllRooms();

                // Remove any rooms that haven't been processed yet (from loading)
                for (var r = 0; r < _currentClusterMeshMap.streamedRoomSet.Count; r++)
                {
                    PrecombineLoader loader = _currentClusterMeshMap.streamedRoomSet.ElementAt<PrecombineLoader>(r);
                    // Handles loaders in every state. A loader that is neither loaded nor loading
                    // is left alone.
                    if (loader.isLoaded)
                    {
                        loader.Unload();
                    }
                    else if (loader.isLoading)
                    {
                        loader.CancelLoading();
                    }
                }

                // currentCluster is non-null here, because _currentClusterMeshMap and
                // currentCluster are always assigned together below.
                currentCluster.DisableAllConnectors();
            }

            currentCluster = playerCluster;
            // Throws KeyNotFoundException if the cluster was not present when BakeMapNeighborData
            // ran.
            _currentClusterMeshMap = allClustersMeshMap[playerCluster];

            return _currentClusterMeshMap;
        }
        #endregion

        #region MonoBehaviour
        public override void OnMapUnload()
        {
            Messenger.RemoveListener<RoomPrefab>(GameEvents.PlayerRoomChanged, OnPlayerRoomChange);
            Messenger.RemoveListener<RadialGridClusterBuilder>(GameEvents.PlayerEnteredStreamedClusterTrigger, OnPlayerEnterStreamedClusterTrigger);
            Messenger.RemoveListener(SystemEvents.RoomStreamingOptionChanged, OnRoomStreamingOptionChanged);

            // Stops the buffer loop. Pending unload coroutines in precombineUnloadRoutines are not
            // killed here.
            updateRoutine.IsRunning = false;
        }

        #endregion

        #region External Room Streaming Operations

        [Serializable]
        private class Loading
        {
            public RadialGridClusterBuilder cluster { get; private set; }
            public bool isLoading { get; private set; }

            public Loading()
            {
                cluster = null;
                isLoading = false;
            }

            public void StartLoading(RadialGridClusterBuilder cluster)
            {
                this.cluster = cluster;
                isLoading = true;
            }

            public void StopLoading()
            {
                cluster = null;
                isLoading = false;
            }
        }

        // Pushes the entrance room to be streamed
        private void LoadClusterEntranceRoom(RadialGridClusterBuilder cluster)
        {
            StreamRoom(cluster.clusterEntranceHallway);
        }

        // Determine the appropriate action when the player moves to a new room
        private void OnPlayerRoomChange(RoomPrefab room)
        {
            if (!canStream || room == currentRoom) return;
               
            // Make sure we can find the room we just got to... if not wtf is happening?
            if(_currentClusterMeshMap == null || !_currentClusterMeshMap.ContainsRoom(room))
            {
                Debug.LogWarning("Room not in current cluster; cannot stream");
                return;
            }

            StreamRoom(room);
        }

        // Unload all rooms
        public void UnloadAllRooms()
        {
            UnloadRooms(currentlyEnabledPrecombines, true);
        }

        private IEnumerator<float> _HandleStreamBuffer()
        {
            while (true)
            {
                // With maxRoomsToStream = 2, one room activating and five queued gives numToLoad =
                // 1, leaving four for later passes.
                if (!loading.isLoading && precombinesToEnable.Count > 0)
                {
                    // Only do new rooms if we haven;t already started enough loading
                    if (activatingPrecombines.Count < maxRoomsToStream)
                    {
                        // Only load as many as is safe
                        int numToLoad = maxRoomsToStream - activatingPrecombines.Count;
                        // Clamp, so that AddRoomsToBuffer never indexes past the end of the queue.
                        if (numToLoad > precombinesToEnable.Count) numToLoad = precombinesToEnable.Count;

                        Debug.Log("RoomStreamer: Loading " + numToLoad + " rooms, " + (precombinesToEnable.Count - numToLoad) + " remain to load.");
                        // Start loading the closest rooms in the buffer
                        AddRoomsToBuffer(numToLoad);
                        LoadRoomsInBuffer();
                    }
                    else
                    {
                        Debug.Log("RoomStreamer: Can only load x rooms at once, waiting for buffer to clear");
                    }
                }

                // With the default 0.33 s and 2 rooms per pass, 10 queued rooms take at least five
                // passes, about 1.3 s, plus load time.
                yield return Timing.WaitForSeconds(_checkBufferSeconds);
            }
        }

        // The main point of entry for the room streamer from the world
        protected void StreamRoom(RoomPrefab room, bool loadNeighbors = true)
        {

            Debug.Log("Streaming room " + room.name);
            // Set the current room
            currentRoom = room;

            // Get all the precombines we need
            List<PrecombineHandler> neighbors = _currentClusterMeshMap.precombineHandlerMap[room];

            // precombineHandlerMap[room] throws if the room was not baked for the current cluster.
            // OnPlayerRoomChange checks ContainsRoom first; the other callers do not.
            Debug.LogWarning("Neighbors found: " + neighbors.Count);

            // Reset the todo lists
            precombinesToEnable.Clear();
            precombinesToDisable.Clear();

            // Every pending delayed unload is killed, not just the ones for rooms coming back into
            // range. Rooms that are still out of range are handed back to UnloadRooms below, which
            // restarts their wait.
            ClearAllUnloadRoutines();

            // Figure out if the room is already loaded or is loading
            PrecombineHandler roomPrecombine = room.GetComponent<PrecombineLoader>().precombineHandler;

            // Disable any that should no longer be loaded
            for (var i = 0; i < currentlyEnabledPrecombines.Count; i++)
            {
                // The player's own room is kept even when it is not in its neighbour list.
                if (!neighbors.Contains(currentlyEnabledPrecombines[i]) && currentlyEnabledPrecombines[i] != roomPrecombine)
                {
                    precombinesToDisable.Add(currentlyEnabledPrecombines[i]);
                }
            }

            // Go ahead and cancel any currently activating precombines that we no longer need.
            for (var i = activatingPrecombines.Count - 1; i >= 0; i--)
            {
                if (!neighbors.Contains(activatingPrecombines[i]) && activatingPrecombines[i] != roomPrecombine)
                {
                    // Unload the precombine instantly
                    precombinesToDisable.Add(activatingPrecombines[i]);
                    // Removed now rather than in a callback. DisablePrecombine deliberately leaves
                    // activatingPrecombines untouched.
                    activatingPrecombines.RemoveAt(i);
                }
            }

            // Figure out all the rooms we should be loading
            for (var i = 0; i < neighbors.Count; i++)
            {
                // Skips handlers that are already enabled, activating or queued, so a handler is
                // never enabled twice.
                if (!(currentlyEnabledPrecombines.Contains(neighbors[i]) || activatingPrecombines.Contains(neighbors[i])) && !precombinesToEnable.Contains(neighbors[i]))
                {
                    precombinesToEnable.Add(neighbors[i]);
                }
            }

            // Sort the rooms by distance from the player
            precombinesToEnable.Sort((a, b) => {
                // Sorting by distance to the current room makes the buffer load the closest rooms
                // first. Handlers with the same distance keep no particular order, because
                // List.Sort is not stable.
                return Vector3.Distance(a.transform.position, currentRoom.transform.position).CompareTo(Vector3.Distance(b.transform.position, currentRoom.transform.position));
            });


            // Add the player room to the front of the list
            if (!currentlyEnabledPrecombines.Contains(roomPrecombine) && !precombinesToEnable.Contains(roomPrecombine))
            {
                // Inserted after the sort, so the player's room is always first in the queue no
                // matter how far its handler is from the room transform.
                precombinesToEnable.Insert(0, roomPrecombine);
            }

            // Unload the old rooms we no longer need
            UnloadRooms(precombinesToDisable);
        }

        // Cancels all unload waits
        private void ClearAllUnloadRoutines()
        {
            for(var c = 0; c < precombineUnloadRoutines.Count; c++)
            {
                // ElementAt over a dictionary is O(n) per call. It is used because the dictionary
                // is only cleared after this loop, not changed during it.
                Timing.KillCoroutines(precombineUnloadRoutines.ElementAt<KeyValuePair<PrecombineHandler, CoroutineHandle>>(c).Value);
            }

            precombineUnloadRoutines.Clear();
        }

		// Unload rooms that are currently loaded
		private void UnloadRooms(List<PrecombineHandler> roomsToUnload, bool forceInstantUnload = false)
		{
            Debug.Log("Unloading " + roomsToUnload.Count + " rooms.");
            // Iterate the list backwards coz when doInstant is true the room will wipe itself from the list
            for (int i = roomsToUnload.Count - 1; i >= 0; i--) PrepAndUnload(roomsToUnload[i], forceInstantUnload);
		}

        // Move items from the precombinesToEnable to the buffer
        private void AddRoomsToBuffer(int maxCount)
        {
            for(var i = 0; i < maxCount; i++)
            {
                // Assumes maxCount <= precombinesToEnable.Count. _HandleStreamBuffer guarantees
                // this through the clamp.
                buffer.Add(precombinesToEnable[i]);
            }

            precombinesToEnable.RemoveRange(0, maxCount);
        }

        // Iterate through the buffer and make sure all rooms are loaded or loading
        private void LoadRoomsInBuffer()
        {
            for(var r = 0; r < buffer.Count; r++) { LoadRoom(buffer[r]); }
            // The buffer is cleared after every pass, so it never holds more than maxRoomsToStream
            // entries.
            buffer.Clear();
        }

        // Load an individual precombine
        private void LoadRoom(PrecombineHandler precombineHandler)
        {
            if (precombineHandler == null)
            {
                Debug.LogError("Cannot load a null room");
                return;
            }

            // If there is an unload process running we cancel it as we need to keep it loaded.
            if (precombineUnloadRoutines.Keys.Contains(precombineHandler))
            {
                Timing.KillCoroutines(precombineUnloadRoutines[precombineHandler]);
                precombineUnloadRoutines.Remove(precombineHandler);
            }

            // Handlers that are already enabled or enabling are not added to
            // activatingPrecombines. A second enable request is therefore a no-op.
            if (precombineHandler.currentState == LoadedPrecombineState.disabled)
            {
                Debug.Log("Loading: " + precombineHandler.transform.name);
                activatingPrecombines.Add(precombineHandler);
                // Subscribed once per enable and removed in OnPrecombineEnabled or on cancel, so
                // the handler is never counted twice.
                precombineHandler.onPrecombineEnabled += OnPrecombineEnabled;
                precombineHandler.Enable();
            }
        }

        // Move the precombine from the activating list to the active list
        private void OnPrecombineEnabled(PrecombineHandler precombineHandler)
        {
            activatingPrecombines.Remove(precombineHandler);
            currentlyEnabledPrecombines.Add(precombineHandler);

            // Stop listening to this one so we don;t get double handling.
            precombineHandler.onPrecombineEnabled -= OnPrecombineEnabled;

            Messenger.Broadcast(LoadEvents.ActiveLocationsChanged);
        }

        // Prepares the precombine to be unloaded
        private void PrepAndUnload(PrecombineHandler precombineHandler, bool forceInstantUnload = false)
        {
            // Cancel any active unloads
            if (precombineUnloadRoutines.Keys.Contains(precombineHandler))
            {
                Timing.KillCoroutines(precombineUnloadRoutines[precombineHandler]);
                precombineUnloadRoutines.Remove(precombineHandler);
            }

            Debug.Log("Unloading: " + precombineHandler.transform.name);

            // The instant path still sees the key as absent, so DisablePrecombine relies on
            // forceInstantUnload to pass its check.
            if (forceInstantUnload) DisablePrecombine(precombineHandler, true);
            else
            {
                // The handle is stored so that LoadRoom or StreamRoom can kill the wait if the
                // room is wanted again before it runs out.
                precombineUnloadRoutines.Add(precombineHandler, Timing.RunCoroutine(_WaitAndDisablePrecombine(precombineHandler), Segment.RealtimeUpdate));
            }
        }

        // Waits the appropriate amount and then unloads the room
		private IEnumerator<float> _WaitAndDisablePrecombine(PrecombineHandler room)
        {
            yield return Timing.WaitForSeconds(unloadWaitInterval);

            // If the routine was killed, this line never runs. The entry is removed by whoever
            // killed it.
            DisablePrecombine(room);
        }

        // Disable a precombine
        private void DisablePrecombine(PrecombineHandler precombine, bool forceInstantUnload = false)
        {
            // Check for the routine so in the event of a forced unload we don;t throw an error for not being in the collection
            if (precombineUnloadRoutines.Keys.Contains(precombine) | forceInstantUnload)
            {
                if (precombine.currentState == LoadedPrecombineState.enabled)
                {
                    precombine.Disable();
                }
                else if (precombine.currentState == LoadedPrecombineState.enabling)
                {
                    Debug.LogError("Cancelling precombine load");
                    // Cancel the loadings
                    precombine.Cancel();
                    // Remove our event that would add it to currently enabled.
                    precombine.onPrecombineEnabled -= OnPrecombineEnabled;
                }
                else
                {
                    Debug.LogError("RoomStreamer: precombine to unload is neither loading nor loaded, wtf is happening.");
                }

                // Removing is safe even when the handler was only activating, because List.Remove
                // on a missing item returns false.
                currentlyEnabledPrecombines.Remove(precombine);

                // Don;t remove from activatingPrecombines as this is handled at the callback or forced
                if (precombineUnloadRoutines.Keys.Contains(precombine))
                {
                    precombineUnloadRoutines.Remove(precombine);
                }

            }

            // Broadcast even when nothing was disabled.
            Messenger.Broadcast(LoadEvents.ActiveLocationsChanged);
        }

        #endregion

        public override void OnGameOver()
        {
        }

        public List<RoomPrefab> GetAllStreamedRooms()
        {
            List<RoomPrefab> rooms = new List<RoomPrefab>();

            _currentClusterMeshMap.streamedRoomSet.ForEach((loader) =>
            {
                // Compares handlers by reference, so each call is O(n·m) over the streamed set and
                // the enabled list.
                if(currentlyEnabledPrecombines.FirstOrDefault(handler => handler == loader.precombineHandler) != null)
                    rooms.Add(loader.thisRoom);
            });

            return rooms;
        }

        private void OnRoomStreamingOptionChanged()
        {
            // Returns early when nothing changed, so the map is not re-baked and the streams are
            // not reset.
            if (keepLoadedDistance == Engine.settings.videoSettings.roomStreamDistance) return;

            keepLoadedDistance = Engine.settings.videoSettings.roomStreamDistance;
            if (_currentClusterMeshMap != null)
            {
                _currentClusterMeshMap.BakePrecombineHandlerMap(keepLoadedDistance);
                // currentRoom is null until some room has been streamed, so StreamRoom(null) would
                // fail. _currentClusterMeshMap is only non-null after a cluster switch, which in
                // the normal flow streams a room.
                StreamRoom(currentRoom);
            }
        }

        private void OnKeepLoadedDistanceChange()
        {
            if (_currentClusterMeshMap != null)
            {
                _currentClusterMeshMap.BakePrecombineHandlerMap(keepLoadedDistance);
                StreamRoom(currentRoom);
            }
        }

    }

}
