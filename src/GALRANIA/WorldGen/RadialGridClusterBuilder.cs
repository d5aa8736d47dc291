using System.Collections.Generic;
using System.Linq;
using GALRANIA.Utils;
using MEC;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// Turns one generated cluster into scene content: a room prefab for every inserted room and
    /// hallway tile, a connector on every pair of connected tiles and a cap on every open exit.
    /// Afterwards it answers the room, neighbour and bounds queries of the streamer and the signs.
    /// </summary>
    public class RadialGridClusterBuilder : IRoomPrefabService
    {
        /// <summary>
        /// How many connectors _EnableAllConnectorsAsync switches on per frame.
        /// </summary>
        private const int CONNECTORS_ENABLED_PER_FRAME = 10;

        #region Exposed
        public GeneratedRadialGridCluster clusterData { get; private set; }
        public ClusterBounds clusterBounds { get; private set; }
        public List<RoomPrefab> allClusterRooms { get; private set; }

        /// <summary>
        /// The hallway on the cluster's edge that the core room airlock opens onto.
        /// </summary>
        public RoomPrefab clusterEntranceHallway { get; private set; }
        public RoomDirectionsMap directionsMap { get; private set; }

        public PlayerEnteredCluster onEnterCluster;
        public PlayerExitedCluster onExitCluster;
        #endregion

        #region Placement values
        private GridSizeData gridSize;
        private float floorHeight;
        private Transform clusterRoot;

        private Dictionary<RoomInstance, RoomPrefab> roomPrefabs;

        /// <summary>
        /// One entry per connector of the room: its grid direction and the room it leads to.
        /// </summary>
        private Dictionary<RoomPrefab, List<KeyValuePair<GridDirection, RoomPrefab>>> roomExits;
        private Dictionary<VectorXZ, HallwaySpawnData> hallwaysAtTiles;
        private List<GameObject> placedConnectors;

        /// <summary>
        /// The number of cluster triggers the player is inside; the cluster is entered when it
        /// rises from 0 and left when it falls back to 0.
        /// </summary>
        private int playerTriggerCount;
        #endregion

        public RadialGridClusterBuilder(GeneratedRadialGridCluster clusterData)
        {
            this.clusterData = clusterData;
            gridSize = clusterData.cluster.gridSize;
            allClusterRooms = new List<RoomPrefab>();
            roomPrefabs = new Dictionary<RoomInstance, RoomPrefab>();
            roomExits = new Dictionary<RoomPrefab, List<KeyValuePair<GridDirection, RoomPrefab>>>();
            hallwaysAtTiles = new Dictionary<VectorXZ, HallwaySpawnData>();
            placedConnectors = new List<GameObject>();
        }

        #region Placement
        /// <summary>
        /// Places the cluster on a floor. Order matters: rooms first, because connectors join the
        /// placed rooms; the directions map last, because it walks the connector graph.
        /// Hallway, connector and cap choices draw only from random, so a seed gives one layout.
        /// </summary>
        public void PlaceClusterPrefabs(RoomPrefabCreator prefabCreator, System.Random random, Transform root,
            float floorHeight, float floorCeiling, AdditionalFloorBounds additionalBounds)
        {
            this.floorHeight = floorHeight;
            clusterRoot = new GameObject("Cluster " + clusterData.cluster.name).transform;
            clusterRoot.SetParent(root, false);

            for (int i = 0; i < clusterData.rooms.Count; i++)
            {
                InsertedRoom room = clusterData.rooms[i];
                // The prefab's origin sits on its pivot cell, which the prefab offset points back to.
                VectorXZ pivotCell = room.insertAt - room.placedTiles.prefabOffset;
                PlaceRoom(prefabCreator, room.room, room.angle, pivotCell);
            }

            PlaceHallways(prefabCreator, random);
            PlaceConnectors(random);
            PlaceCaps(random);

            clusterBounds = new ClusterBounds();
            clusterBounds.Generate(clusterData, floorHeight, floorCeiling, additionalBounds);
            for (int i = 0; i < allClusterRooms.Count; i++)
            {
                foreach (Bounds b in allClusterRooms[i].additionalBounds)
                {
                    clusterBounds.AddAreaBounds(b);
                }
            }
            AddClusterTriggers();

            directionsMap = new RoomDirectionsMap(this);

            for (int i = 0; i < allClusterRooms.Count; i++)
            {
                allClusterRooms[i].OnPlacementComplete();
            }
        }

        private RoomPrefab PlaceRoom(RoomPrefabCreator prefabCreator, RoomInstance roomInstance, RotateAngle angle, VectorXZ cell)
        {
            GameObject roomObject = prefabCreator.InstantiateRoomPrefab(roomInstance, angle, this, clusterRoot);
            Vector3 position = GetTileWorldPosition(cell, clusterData, floorHeight);
            roomObject.transform.position = position;

            RoomPrefab room = roomObject.GetComponent<RoomPrefab>();
            RoomData roomData = roomInstance.roomData;

            // The trigger spans the room's sector footprint and the room data's height offsets.
            Bounds triggerBounds = Utilities.RotateAndPlaceBounds(position, angle, roomData.roomSectorBounds);
            TriggerBoundsOffset offset = roomData.triggerBoundsOffset;
            Vector3 center = triggerBounds.center;
            Vector3 size = triggerBounds.size;
            center.y = position.y + (offset.heightAboveFloor - offset.heightBelowFloor) / 2f;
            size.y = offset.heightAboveFloor + offset.heightBelowFloor;
            triggerBounds.center = center;
            triggerBounds.size = size;

            PlayerRoomTrigger trigger = roomObject.GetComponent<PlayerRoomTrigger>();
            trigger.Initialize(roomInstance, room, triggerBounds);
            if (roomData.additionalBounds != null)
            {
                for (int i = 0; i < roomData.additionalBounds.Count; i++)
                {
                    trigger.AddAdditionalTrigger(Utilities.RotateAndPlaceBounds(position, angle, roomData.additionalBounds[i]));
                }
            }

            roomPrefabs.Add(roomInstance, room);
            roomExits.Add(room, new List<KeyValuePair<GridDirection, RoomPrefab>>());
            allClusterRooms.Add(room);
            return room;
        }

        /// <summary>
        /// Hallway tiles are visited in grid order rather than set order, so the random draws
        /// happen in the same order for the same map.
        /// </summary>
        private void PlaceHallways(RoomPrefabCreator prefabCreator, System.Random random)
        {
            VectorXZ entranceTile = GetClusterEntranceTile();
            List<VectorXZ> hallwayPoints = clusterData.connectorData.hallwayPoints
                .OrderBy(p => p.x).ThenBy(p => p.z).ToList();

            for (int i = 0; i < hallwayPoints.Count; i++)
            {
                VectorXZ point = hallwayPoints[i];
                GeneratedMapTile tile = GetTile(point);

                HallwaySpawnData hallway;
                if (point == entranceTile && clusterData.cluster.specifyClusterEntranceHallway)
                {
                    hallway = clusterData.cluster.clusterEntranceHallway;
                }
                else
                {
                    hallway = ChooseHallway(tile.hallwayType, point, random);
                }

                if (hallway == null)
                {
                    Debug.LogError($"Cluster {clusterData.cluster.name} has no hallway of type {tile.hallwayType} for tile {point}");
                    continue;
                }

                hallwaysAtTiles.Add(point, hallway);
                var roomInstance = new RoomInstance(hallway.room);
                tile.SetRoom(roomInstance);
                RoomPrefab hallwayRoom = PlaceRoom(prefabCreator, roomInstance, tile.hallwayRotateAngle, point);

                if (point == entranceTile)
                {
                    clusterEntranceHallway = hallwayRoom;
                }
            }

            if (clusterEntranceHallway == null)
            {
                Debug.LogError($"Cluster {clusterData.cluster.name} has no hallway at its entrance tile {entranceTile}");
            }
        }

        /// <summary>
        /// Weighted pick among the cluster's hallways of the tile's type. Unique hallways spawn once,
        /// capped ones up to their maximum, and separated ones never beside a tile of the same
        /// hallway. Weights of zero everywhere make the pick uniform.
        /// </summary>
        private HallwaySpawnData ChooseHallway(HallwayType type, VectorXZ point, System.Random random)
        {
            List<HallwaySpawnData> candidates = new List<HallwaySpawnData>();
            HallwaySpawnData[] hallways = clusterData.cluster.hallways;
            for (int i = 0; i < hallways.Length; i++)
            {
                HallwaySpawnData hallway = hallways[i];
                if (hallway == null || hallway.room == null || hallway.room.hallwayType != type)
                {
                    continue;
                }

                int spawned = hallwaysAtTiles.Values.Count(h => h == hallway);
                if ((hallway.unique && spawned > 0) || (hallway.capSpawnAmount && spawned >= hallway.maximumSpawns))
                {
                    continue;
                }

                if (hallway.ensureSeparation && Utilities.GetAllDirections().Any(d =>
                        hallwaysAtTiles.TryGetValue(Utilities.GetVectorFromDirection(point, d), out HallwaySpawnData neighbor) && neighbor == hallway))
                {
                    continue;
                }

                candidates.Add(hallway);
            }

            if (candidates.Count == 0)
            {
                return null;
            }

            int totalWeight = candidates.Sum(h => h.spawnWeight);
            if (totalWeight <= 0)
            {
                return candidates[random.Next(candidates.Count)];
            }

            var weighted = new WeightedRandomCollection<HallwaySpawnData>(random);
            for (int i = 0; i < candidates.Count; i++)
            {
                weighted.AddEntry(candidates[i], candidates[i].spawnWeight);
            }

            return weighted.GetRandom();
        }

        /// <summary>
        /// Puts a connector on every pair of connected tiles that belong to different rooms, joins
        /// its front to the "from" room and its back to the "to" room, and records the two rooms as
        /// neighbours. A pair without an asset gets one of the cluster's connectors: a doorframe
        /// between two hallways and a door where a room is involved, when the cluster has that type.
        /// </summary>
        private void PlaceConnectors(System.Random random)
        {
            List<ConnectedTilesData> connectors = clusterData.connectorData.connectors;
            for (int i = 0; i < connectors.Count; i++)
            {
                ConnectedTilesData connection = connectors[i];
                RoomInstance fromInstance = GetTile(connection.from.pos).roomInstance;
                RoomInstance toInstance = GetTile(connection.to.pos).roomInstance;
                if (fromInstance == null || toInstance == null || fromInstance == toInstance)
                {
                    continue;
                }

                if (connection.connectorAsset == null)
                {
                    bool betweenHallways = GetTile(connection.from.pos).type == TileType.hallway && GetTile(connection.to.pos).type == TileType.hallway;
                    connection.SetAsset(ChooseConnector(clusterData.cluster.connectors,
                        betweenHallways ? RoomConnectorType.doorframe : RoomConnectorType.door, random));
                }

                RoomPrefab fromRoom = roomPrefabs[fromInstance];
                RoomPrefab toRoom = roomPrefabs[toInstance];
                GridDirection direction = Utilities.GetDirectionToNeighbor(connection.from.pos, connection.to.pos);
                if (connection.connectorAsset != null)
                {
                    IRoomPrefabConnector prefabConnector = PlaceConnector(connection.connectorAsset, GetEdgeWorldPosition(connection.from.pos, direction),
                        connection.connectorAngle);

                    if (prefabConnector != null)
                    {
                        prefabConnector.ConnectFront(fromRoom);
                        prefabConnector.ConnectBack(toRoom);
                    }
                }

                roomExits[fromRoom].Add(new KeyValuePair<GridDirection, RoomPrefab>(direction, toRoom));
                roomExits[toRoom].Add(new KeyValuePair<GridDirection, RoomPrefab>(direction.GetOppositeDirection(), fromRoom));
            }
        }

        /// <summary>
        /// Caps every exit of a placed tile that no connector uses and that does not lead into the
        /// same room. The entrance tile's exit toward the core room is left open for the airlock.
        /// </summary>
        private void PlaceCaps(System.Random random)
        {
            RoomConnectorAsset[] caps = clusterData.cluster.caps;
            if (caps == null || caps.Length == 0)
            {
                return;
            }

            var connectedExits = new HashSet<KeyValuePair<VectorXZ, GridDirection>>();
            List<ConnectedTilesData> connectors = clusterData.connectorData.connectors;
            for (int i = 0; i < connectors.Count; i++)
            {
                VectorXZ from = connectors[i].from.pos;
                VectorXZ to = connectors[i].to.pos;
                connectedExits.Add(new KeyValuePair<VectorXZ, GridDirection>(from, Utilities.GetDirectionToNeighbor(from, to)));
                connectedExits.Add(new KeyValuePair<VectorXZ, GridDirection>(to, Utilities.GetDirectionToNeighbor(to, from)));
            }

            VectorXZ entranceTile = GetClusterEntranceTile();
            GridDirection coreRoomDirection = clusterData.generationParams.generationDirectionFromCoreRoom.GetOppositeDirection();
            GeneratedMapTile[,] tiles = clusterData.clusterMap.tiles;

            for (int x = 0; x < tiles.GetLength(0); x++)
            {
                for (int z = 0; z < tiles.GetLength(1); z++)
                {
                    GeneratedMapTile tile = tiles[x, z];
                    if (tile == null || tile.roomInstance == null || !roomPrefabs.ContainsKey(tile.roomInstance))
                    {
                        continue;
                    }

                    VectorXZ pos = new VectorXZ(x, z);
                    List<GridDirection> exits = tile.exits.GetAllExitDirections();
                    for (int i = 0; i < exits.Count; i++)
                    {
                        GridDirection exit = exits[i];
                        if (connectedExits.Contains(new KeyValuePair<VectorXZ, GridDirection>(pos, exit)) ||
                            (pos == entranceTile && exit == coreRoomDirection))
                        {
                            continue;
                        }

                        VectorXZ next = Utilities.GetVectorFromDirection(pos, exit);
                        if (next.x >= 0 && next.z >= 0 && next.x < tiles.GetLength(0) && next.z < tiles.GetLength(1) &&
                            tiles[next.x, next.z] != null && tiles[next.x, next.z].roomInstance == tile.roomInstance)
                        {
                            continue;
                        }

                        PlaceConnector(caps[random.Next(caps.Length)], GetEdgeWorldPosition(pos, exit), MapRoomConnector.GetAngleForDirection(exit));
                    }
                }
            }
        }

        private IRoomPrefabConnector PlaceConnector(RoomConnectorAsset asset, Vector3 position, RotateAngle angle)
        {
            GameObject connectorObject = GameObject.Instantiate(asset.prefab, position,
                Quaternion.Euler(angle.ConvertRotateAngleToEuler()), clusterRoot);
            placedConnectors.Add(connectorObject);
            return InitializeConnector(connectorObject);
        }

        /// <summary>
        /// Gives the placed object's connector, when it has one, a newly seeded id.
        /// </summary>
        internal static IRoomPrefabConnector InitializeConnector(GameObject connectorObject)
        {
            IRoomPrefabConnector prefabConnector = connectorObject.GetComponent<IRoomPrefabConnector>();
            if (prefabConnector != null)
            {
                var id = new DeterministicID();
                id.Seed();
                prefabConnector.Initialize(id);
            }

            return prefabConnector;
        }

        private static RoomConnectorAsset ChooseConnector(RoomConnectorAsset[] connectors, RoomConnectorType type, System.Random random)
        {
            if (connectors == null || connectors.Length == 0)
            {
                return null;
            }

            RoomConnectorAsset[] ofType = connectors.Where(c => c.connectorType == type).ToArray();
            RoomConnectorAsset[] pool = ofType.Length > 0 ? ofType : connectors;
            return pool[random.Next(pool.Length)];
        }

        /// <summary>
        /// One trigger per cluster bounds box; the player counts as inside the cluster while inside
        /// any of them.
        /// </summary>
        private void AddClusterTriggers()
        {
            var boxes = new List<Bounds> { clusterBounds.mainBounds };
            boxes.AddRange(clusterBounds.connectorBounds);
            boxes.AddRange(clusterBounds.additionalAreaBounds);

            for (int i = 0; i < boxes.Count; i++)
            {
                InstanceEventTrigger trigger = Utilities.CreateBoundsTrigger("Cluster Trigger", boxes[i], clusterRoot);
                trigger.onEnterTrigger += OnPlayerEnterTrigger;
                trigger.onExitTrigger += OnPlayerExitTrigger;
            }
        }

        private void OnPlayerEnterTrigger(Collider other)
        {
            playerTriggerCount++;
            if (playerTriggerCount == 1)
            {
                onEnterCluster?.Invoke(this);
            }
        }

        private void OnPlayerExitTrigger(Collider other)
        {
            if (playerTriggerCount == 0)
            {
                return;
            }

            playerTriggerCount--;
            if (playerTriggerCount == 0)
            {
                onExitCluster?.Invoke(this);
            }
        }
        #endregion

        #region Grid helpers
        /// <summary>
        /// The edge tile next to the core room: coreRoomOffset cells from the origin in the
        /// generation direction, moved back into map coordinates by the cluster offsets.
        /// </summary>
        internal VectorXZ GetClusterEntranceTile()
        {
            RGClusterGenerationParams generationParams = clusterData.generationParams;
            VectorXZ worldCell = Utilities.GetVectorFromDirection(VectorXZ.Zero, generationParams.generationDirectionFromCoreRoom, generationParams.coreRoomOffset);
            return worldCell - GetClusterOffset(clusterData);
        }

        private GeneratedMapTile GetTile(VectorXZ pos)
        {
            return clusterData.clusterMap.tiles[pos.x, pos.z];
        }

        private static VectorXZ GetClusterOffset(GeneratedRadialGridCluster clusterData)
        {
            return new VectorXZ(clusterData.clusterOffsets.x, clusterData.clusterOffsets.z);
        }

        /// <summary>
        /// The centre of a map cell, moved to core room relative coordinates by the cluster offsets
        /// and shifted as the generation params ask.
        /// </summary>
        private static Vector3 GetTileWorldPosition(VectorXZ cell, GeneratedRadialGridCluster clusterData, float floorHeight)
        {
            RGClusterGenerationParams generationParams = clusterData.generationParams;
            return clusterData.cluster.gridSize.CellToWorldPosition(cell + GetClusterOffset(clusterData), generationParams.generationDirectionFromCoreRoom,
                generationParams.shiftClusterCells, floorHeight);
        }

        /// <summary>
        /// The middle of the map cell's edge on the given side, where connectors and caps sit.
        /// </summary>
        private Vector3 GetEdgeWorldPosition(VectorXZ cell, GridDirection side)
        {
            return GetTileWorldPosition(cell, clusterData, floorHeight)
                + ConnectedTilesData.GetPlacementOffset(side) * (gridSize.cellSize + gridSize.gutterSize);
        }

        /// <summary>
        /// World bounds covering every cell from start to end (map coordinates, either order), flat
        /// at the floor height; ClusterBounds gives them their height.
        /// </summary>
        public static Bounds GetBoundsFromMapTiles(VectorXZ start, VectorXZ end, GeneratedRadialGridCluster clusterData, float floorHeight)
        {
            var bounds = new Bounds(GetTileWorldPosition(start, clusterData, floorHeight), Vector3.zero);
            bounds.Encapsulate(GetTileWorldPosition(end, clusterData, floorHeight));

            GridSizeData size = clusterData.cluster.gridSize;
            float cell = size.cellSize + size.gutterSize;
            bounds.size += new Vector3(cell, 0f, cell);
            return bounds;
        }
        #endregion

        #region Queries
        /// <summary>
        /// Null when the transform is in none of the cluster's rooms.
        /// </summary>
        public RoomPrefab GetRoomContainingTransform(Transform transform)
        {
            for (int i = 0; i < allClusterRooms.Count; i++)
            {
                if (allClusterRooms[i].ContainsTransform(transform))
                {
                    return allClusterRooms[i];
                }
            }

            return null;
        }

        public RoomPrefab GetRoomPrefab(RoomInstance room)
        {
            roomPrefabs.TryGetValue(room, out RoomPrefab prefab);
            return prefab;
        }

        /// <summary>
        /// Rooms joined to this one by a connector, each once.
        /// </summary>
        public List<RoomInstance> GetNeighbors(RoomInstance room)
        {
            return GetNeighborPrefabs(room).Select(r => r.roomInstance).ToList();
        }

        public List<RoomPrefab> GetNeighborPrefabs(RoomInstance room)
        {
            if (!roomPrefabs.TryGetValue(room, out RoomPrefab prefab))
            {
                return new List<RoomPrefab>();
            }

            return roomExits[prefab].Select(e => e.Value).Distinct().ToList();
        }

        public List<RoomPrefab> GetNeighbors(RoomPrefab room)
        {
            return GetNeighborPrefabs(room.roomInstance);
        }

        /// <summary>
        /// Grid directions of the room's connectors, one entry per connector, in the order of
        /// GetNeighborPrefabs before duplicates are removed.
        /// </summary>
        internal List<KeyValuePair<GridDirection, RoomPrefab>> GetExits(RoomPrefab room)
        {
            return roomExits[room];
        }

        /// <summary>
        /// The named rooms of the cluster as seen from the core room, all under the direction the
        /// cluster lies in.
        /// </summary>
        public RoomPathCollection GetPathsFromClusterEntrance()
        {
            return directionsMap.GetPathsFromEntrance(clusterEntranceHallway, clusterData.generationParams.generationDirectionFromCoreRoom);
        }
        #endregion

        #region Streaming
        /// <summary>
        /// Switches the connectors on a few per frame, so a cluster load does not stall one frame.
        /// Waits one frame at a time, so it also runs while time is frozen for streaming.
        /// </summary>
        public IEnumerator<float> _EnableAllConnectorsAsync()
        {
            for (int i = 0; i < placedConnectors.Count; i++)
            {
                placedConnectors[i].SetActive(true);
                if ((i + 1) % CONNECTORS_ENABLED_PER_FRAME == 0)
                {
                    yield return Timing.WaitForOneFrame;
                }
            }
        }

        public void DisableAllConnectors()
        {
            for (int i = 0; i < placedConnectors.Count; i++)
            {
                placedConnectors[i].SetActive(false);
            }
        }
        #endregion
    }
}
