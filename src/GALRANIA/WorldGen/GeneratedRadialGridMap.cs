/*
 * Holds the generated floors of a radial grid map, places them and a connecting core room into the
 * scene, and answers lookups for rooms, floors, clusters and locations. PlacePrefabs must run
 * before any lookup that reads the core room or allRooms. It seeds one System.Random from the game
 * seed and lets each floor place its own prefabs. It then subscribes to every floor and cluster
 * enter and exit event, builds the core room from each floor's connectors, and collects every
 * cluster room. Lookups walk the floors in list order and return the first match, while the enter
 * callbacks track currentFloor and currentCluster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALRANIA.Messages;
using GALRANIA.Utils;
using GALRANIA.WorldGen.RadialGridMap;
using MEC;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    [Serializable]
    public class GeneratedRadialGridMap : GeneratedMap
    {
        /// <summary>
        /// Order matters: AddGeneratedFloor appends, and GetCoreRoomBounds takes the first entry as
        /// the bottom floor and the last entry as the top.
        /// </summary>
        public List<GeneratedRGFloor> floors = new List<GeneratedRGFloor>();
        public GameObject coreRoom;
        public RoomPrefabCreator prefabCreator;
        
        private CoreRoomData coreRoomData;
        private CoreRoomPrefab _coreRoomPrefab;
        public CoreRoomPrefab coreRoomPrefab
        {
            get { return _coreRoomPrefab; }
        }
        /// <summary>
        /// Created in PlacePrefabs and handed to each floor in turn, so each floor's draws depend
        /// on how many the floors before it used; the same seed and floor list give the same
        /// sequence.
        /// </summary>
        private System.Random random;

        /// <summary>
        /// Null until PlacePrefabs fills it; GetActiveLocations and GetLocation both read it.
        /// </summary>
        private List<RoomPrefab> _allRooms;
        public List<RoomPrefab> allRooms
        {
            get { return _allRooms; }
        }

        public GeneratedRGFloor currentFloor { get; private set; }
        public RadialGridClusterBuilder currentCluster { get; private set; }

        public ClusterChangedEvent onClusterChange;
        public FloorChangedEvent onFloorChange;

        private GridSizeData sizeData;
        
        public GeneratedRadialGridMap(RoomPrefabCreator prefabCreator, CoreRoomData coreRoomData, GridSizeData sizeData)
        {
            this.prefabCreator = prefabCreator;
            this.coreRoomData = coreRoomData;
            this.sizeData = sizeData;
        }

        public void AddGeneratedFloor(GeneratedRGFloor generatedFloor)
        {
            floors.Add(generatedFloor);
        }

        public override void PlacePrefabs(GameParams gameParams, Transform root = null)
        {
            random = new System.Random(gameParams.gameSeedHash);

            // 1: Place generated floors in scene, the individual floors handle placing their children
            for (int i = 0; i < floors.Count; i++)
            {
                floors[i].PlaceFloorPrefabs(prefabCreator, random, root);
                floors[i].onPlayerEnterFloor += OnPlayerEnterFloor;
                floors[i].onPlayerExitFloor += OnPlayerExitFloor;

                for (int j = 0; j < floors[i].clusters.Count; j++)
                {
                    floors[i].clusters[j].onEnterCluster += OnPlayerEnterCluster;
                    floors[i].clusters[j].onExitCluster += OnPlayerExitCluster;
                }
            }
            
            // 2: Place the core room that connects the floors
            PlaceCoreRoom(root);
            
            // Rebuilt on every call, in the floor, cluster and room order walked by _ForEachRoom.
            _allRooms = new List<RoomPrefab>();
            // 3: Assign the rooms
            _ForEachRoom((roomPrefab) =>
            {
                _allRooms.Add(roomPrefab);
            });
        }

        public override IEnumerator<float> _HandleStreamingContent()
        {
            // Waits at least one frame, then one frame at a time until the core room reports
            // isLoaded; coreRoomPrefab is only set once PlacePrefabs has run.
            yield return Timing.WaitForOneFrame;
            while (!coreRoomPrefab.isLoaded)
            {
                yield return Timing.WaitForOneFrame;
            }
        }

        /// <summary>
        /// Searches floors in list order and returns the first instance found, or null when no
        /// floor has one.
        /// </summary>
        public RoomPrefab GetFirstInstanceOfRoom(RoomData roomData)
        {
            RoomPrefab r = null;
            for (int i = 0; i < floors.Count; i++)
            {
                r = floors[i].GetFirstInstanceOfRoom(roomData);
                if (r != null)
                {
                    return r;
                }
            }

            return r;
        }

        public List<ILocation> GetNeighbors(RoomPrefab room)
        {
            // Find the floor, and the cluster
            
            List<ILocation> locations = new List<ILocation>();
            // Finds the room's floor, then its cluster on that floor, and returns that cluster's
            // neighbour prefabs of the room's instance as locations.
            return GetFloorContainingRoom(room).GetClusterContainingRoom(room).GetNeighborPrefabs(room.roomInstance).Cast<ILocation>().ToList();
        }

        /// <summary>
        /// A floor matches when it can resolve the room's seededId; when none can, an error is
        /// logged and null is returned.
        /// </summary>
        public GeneratedRGFloor GetFloorContainingRoom(RoomPrefab room)
        {
            for (int i = 0; i < floors.Count; i++)
            {
                if (floors[i].GetRoomByDeterministicId(room.roomInstance.seededId) != null)
                {
                    return floors[i];
                }
            }
            
            Debug.LogError("Could not find floor containing room");
            return null;
        }

        /// <summary>
        /// Concatenates each floor's matches in floor order; nothing matching gives an empty list.
        /// </summary>
        public List<RoomPrefab> GetInstancesOfRoomMatchingId(string serializedId)
        {
            List<RoomPrefab> rooms = new List<RoomPrefab>();
            
            for (int i = 0; i < floors.Count; i++)
            {
                rooms.AddRange(floors[i].GetInstancesOfRoomMatchingId(serializedId));
            }
            
            return rooms;
        }

        public List<RoomPrefab> GetInstancesOfRoomMatchingName(string roomName)
        {
            List<RoomPrefab> rooms = new List<RoomPrefab>();
            
            for (int i = 0; i < floors.Count; i++)
            {
                rooms.AddRange(floors[i].GetInstancesOfRoomMatchingName(roomName));
            }
            
            return rooms;
        }

        /// <summary>
        /// Returns null when no floor resolves the id.
        /// </summary>
        public RoomPrefab GetRoomByDeterministicID(string deterministicId)
        {
            RoomPrefab r = null;

            for (int i = 0; i < floors.Count; i++)
            {
                r = floors[i].GetRoomByDeterministicId(deterministicId);
                if (r != null)
                {
                    return r;
                }
            }

            return r;
        }
        
        public RoomPrefab GetRoomContainingTransform(Transform transform)
        {
            return GetFloorContainingTransform(transform).GetRoomContainingTransform(transform);
        }

        /// <summary>
        /// Rooms on the containing floor are tried first; the core room bounds are only tested when
        /// some floor contains the transform, and null is returned when neither matches.
        /// </summary>
        public ILocation GetLocationContainingTransform(Transform transform)
        {
            GeneratedRGFloor floor = GetFloorContainingTransform(transform);
            if (floor == null) return null;
            RoomPrefab room = floor.GetRoomContainingTransform(transform);
            // Uses Unity's object truth test, so a destroyed RoomPrefab also counts as no room.
            if (room)
            {
                return room;
            }

            if (_coreRoomPrefab.locationBounds.Contains(transform.position))
            {
                return _coreRoomPrefab;
            }

            return null;
        }

        /// <summary>
        /// Gets a location based on its deterministic id. If none are found, returns the core room.
        /// </summary>
        public ILocation GetLocationById(string deterministicId)
        {
            // An id that no floor resolves, including a wrong one, yields the core room rather
            // than null.
            ILocation location = GetRoomByDeterministicID(deterministicId);
            
            return
                location ??
                _coreRoomPrefab;
        }

        /// <summary>
        /// Does not count the core room, and returns false when no floor contains the
        /// transform.
        /// </summary>
        public bool IsTransformInMap(Transform transform)
        {
            GeneratedRGFloor floor = GetFloorContainingTransform(transform);
            return floor != null && floor.GetRoomContainingTransform(transform) != null;
        }

        /// <summary>
        /// The first floor whose ContainsTransform is true wins; every miss logs an error,
        /// including misses reached through GetLocationContainingTransform and IsTransformInMap.
        /// </summary>
        public GeneratedRGFloor GetFloorContainingTransform(Transform transform)
        {
            for (int i = 0; i < floors.Count; i++)
            {
                if (floors[i].ContainsTransform(transform))
                {
                    return floors[i];
                }
            }
            
            Debug.LogError("GeneratedRadialGridMap: Map does not contain transform");
            return null;
        }
        
        
        #region Private

        /// <summary>
        /// Creates a new CoreRoom GameObject, passes root to Initialize, and attaches each floor's
        /// core room connectors in floor order, so the floors must already be generated.
        /// </summary>
        private void PlaceCoreRoom(Transform root = null)
        {
            GameObject coreRoom = new GameObject("CoreRoom");
            _coreRoomPrefab = coreRoom.AddComponent<CoreRoomPrefab>();
            _coreRoomPrefab.Initialize(this.coreRoomData, this, root);

            for (int i = 0; i < floors.Count; i++)
            {
                _coreRoomPrefab.AddConnectors(floors[i].coreRoomConnectors);
            }
        }

        #endregion
        
        #region Location functions

        /// <summary>
        /// The core room always comes first, followed by each room in allRooms whose
        /// precombineEnabled is set; allRooms must already be built by PlacePrefabs.
        /// </summary>
        public override List<ILocation> GetActiveLocations()
        {
            List<ILocation> locations = new List<ILocation>();

            locations.Add(coreRoomPrefab);

            for (var i = 0; i < _allRooms.Count; i++)
            {
                if (_allRooms[i].precombineEnabled)
                {
                    locations.Add(_allRooms[i]);
                }
            }

            return locations;
        }
        
        
        #endregion

        #region Iteration stuff

        /// <summary>
        /// Visits rooms floor by floor and cluster by cluster in list order; a floor with no
        /// clusters contributes nothing.
        /// </summary>
        private void _ForEachRoom(Action<RoomPrefab> action)
        {
            for (int i = 0; i < floors.Count; i++)
            {
                var cells = floors[i].clusters;

                for (int j = 0; j < cells.Count; j++)
                {
                    for (int k = 0; k < cells[j].allClusterRooms.Count; k++)
                    {
                        action(cells[j].allClusterRooms[k]);
                    }
                }
            }
        }

        #endregion

        
        #region Callbacks

        /// <summary>
        /// Raises onFloorChange only on a real change, so entering the floor that is already
        /// current fires nothing.
        /// </summary>
        void OnPlayerEnterFloor(GeneratedRGFloor floor)
        {
            if (currentFloor != floor)
            {
                currentFloor = floor;
                
                if(onFloorChange != null)
                onFloorChange(floor);
            }
        }

        /// <summary>
        /// Clears only when the exited floor is the current one: entering floor B and then exiting
        /// floor A leaves currentFloor at B.
        /// </summary>
        void OnPlayerExitFloor(GeneratedRGFloor floor)
        {
            if (currentFloor == floor)
            {
                currentFloor = null;
            }
        }

        void OnPlayerEnterCluster(RadialGridClusterBuilder cluster)
        {
            if (currentCluster != cluster)
            {
                Debug.Log("Entering cluster " + cluster.clusterData.cluster.name);
                currentCluster = cluster;
                
                if(onClusterChange != null)
                onClusterChange(cluster);
            }
        }

        /// <summary>
        /// Unlike floor exit, this clears currentCluster whichever cluster is left, so if B's enter
        /// arrives before A's exit the result is null.
        /// </summary>
        void OnPlayerExitCluster(RadialGridClusterBuilder cluster)
        {
            Debug.Log("Exiting cluster");
            currentCluster = null;
        }

        #endregion

        /// <summary>
        /// Spans vertically from the first floor's floorHeight to the last floor's floorCeiling, so
        /// floors needs at least one entry.
        /// </summary>
        public Bounds GetCoreRoomBounds()
        {
            // Get the up and down bounds to encapsulate all floors
            float bottomHeight = floors[0].floorHeight;
            float topHeight = floors[floors.Count - 1].floorCeiling;
            
            return Utilities.GetCoreRoomBounds(coreRoomData.coreRoomSize, sizeData, bottomHeight, topHeight);
        }

        /// <summary>
        /// Compares by reference against each cluster's allClusterRooms, searching floors and
        /// clusters in order; logs and returns null when no cluster holds the room.
        /// </summary>
        public RadialGridClusterBuilder GetClusterContainingRoom(RoomPrefab roomPrefab)
        {
            for (int i = 0; i < floors.Count; i++)
            {
                for (int j = 0; j < floors[i].clusters.Count; j++)
                {
                    if (floors[i].clusters[j].allClusterRooms.FirstOrDefault((x) => x == roomPrefab) != null)
                    {
                        return floors[i].clusters[j];
                    }
                }
            }
            
            Debug.LogError("Could not find cluster containing room " + roomPrefab.name);
            return null;
        }

        /// <summary>
        /// A transform outside every location counts as not active; the active list is rebuilt on
        /// each call.
        /// </summary>
        public override bool EntityIsInActiveLocation(GameObject entity)
        {
            ILocation location = GetLocationContainingTransform(entity.transform);
            if (location == null) return false;
            
            var locations = GetActiveLocations();

            return locations.Contains(location);
        }

        /// <summary>
        /// True only for a room whose precombineEnabled is off; the core room and transforms
        /// outside the map give false.
        /// </summary>
        public override bool EntityIsInUnloadedLocation(GameObject entity)
        {
            ILocation location = GetLocationContainingTransform(entity.transform);
            if (location == null) return false;

            if (location is RoomPrefab && !(location as RoomPrefab).precombineEnabled)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null or empty id logs an error and returns null; otherwise the core room's id is
        /// checked before allRooms in list order, and null means no match.
        /// </summary>
        public override ILocation GetLocation(string locationId)
        {
            if (string.IsNullOrEmpty(locationId))
            {
                Debug.LogError("Location id passed to GetLocation is null");
                return null;
            }
            
            if (coreRoomPrefab.locationId.Equals(locationId))
            {
                return coreRoomPrefab;
            }

            for (int i = 0; i < allRooms.Count; i++)
            {
                if (allRooms[i].locationId.Equals(locationId))
                {
                    return allRooms[i];
                }
            }

            return null;
        }
    }
}
