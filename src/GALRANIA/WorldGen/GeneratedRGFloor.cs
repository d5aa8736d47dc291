using System.Collections.Generic;
using GALRANIA.Utils;
using GALRANIA.WorldGen.RadialGridMap;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// Runtime result for one floor: the clusters generated around the core room on that floor, its
    /// height and ceiling, and the airlocks that join each side of the core room to its cluster.
    /// Room queries are forwarded to the clusters in list order.
    /// </summary>
    public class GeneratedRGFloor
    {
        #region Exposed
        public List<RadialGridClusterBuilder> clusters { get; private set; }
        public List<CoreRoomConnector> coreRoomConnectors { get; private set; }

        public float floorHeight => floorData.floorHeight;
        public float floorCeiling => floorData.floorCeiling;

        public RadialGridClusterBuilder upCluster => GetClusterForDirection(GridDirection.up);
        public RadialGridClusterBuilder rightCluster => GetClusterForDirection(GridDirection.right);
        public RadialGridClusterBuilder downCluster => GetClusterForDirection(GridDirection.down);
        public RadialGridClusterBuilder leftCluster => GetClusterForDirection(GridDirection.left);

        public FloorEnterEvent onPlayerEnterFloor;
        public FloorExitEvent onPlayerExitFloor;
        #endregion

        #region Floor values
        private RadialGridFloor floorData;
        private RGClusterGenerationParams generationParams;
        private Dictionary<GridDirection, RadialGridClusterBuilder> clustersByDirection;

        /// <summary>
        /// The core room's box on this floor, between floor and ceiling plus the extra space.
        /// </summary>
        private Bounds coreRoomBounds;

        /// <summary>
        /// The number of floor areas (the core room box and each cluster) the player is inside; the
        /// floor is entered when it rises from 0 and left when it falls back to 0.
        /// </summary>
        private int playerAreaCount;
        #endregion

        public GeneratedRGFloor(RadialGridFloor floorData, RGClusterGenerationParams generationParams,
            Dictionary<GridDirection, RadialGridClusterBuilder> clustersByDirection)
        {
            this.floorData = floorData;
            this.generationParams = generationParams;
            this.clustersByDirection = clustersByDirection;
            clusters = new List<RadialGridClusterBuilder>();
            List<GridDirection> directions = Utilities.GetAllDirections();
            for (int i = 0; i < directions.Count; i++)
            {
                if (clustersByDirection.TryGetValue(directions[i], out RadialGridClusterBuilder cluster))
                {
                    clusters.Add(cluster);
                }
            }
            coreRoomConnectors = new List<CoreRoomConnector>();
        }

        /// <summary>
        /// Null when the floor has no cluster that way.
        /// </summary>
        public RadialGridClusterBuilder GetClusterForDirection(GridDirection direction)
        {
            clustersByDirection.TryGetValue(direction, out RadialGridClusterBuilder cluster);
            return cluster;
        }

        #region Placement
        /// <summary>
        /// Order matters: the clusters are placed first, because each airlock opens onto its
        /// cluster's entrance hallway. Every side of the core room gets an airlock: a real one from
        /// airlockDoors where a cluster lies, a fake one from fakeAirlockDoors where none does.
        /// </summary>
        public void PlaceFloorPrefabs(RoomPrefabCreator prefabCreator, System.Random random, Transform root)
        {
            Transform floorRoot = new GameObject("Floor " + floorData.name).transform;
            floorRoot.SetParent(root, false);

            for (int i = 0; i < clusters.Count; i++)
            {
                clusters[i].PlaceClusterPrefabs(prefabCreator, random, floorRoot, floorHeight, floorCeiling, floorData.additionalBounds);
                clusters[i].onEnterCluster += (cluster) => OnPlayerEnterArea();
                clusters[i].onExitCluster += (cluster) => OnPlayerExitArea();
            }

            coreRoomConnectors.Clear();
            List<GridDirection> directions = Utilities.GetAllDirections();
            for (int i = 0; i < directions.Count; i++)
            {
                PlaceAirlock(directions[i], random, floorRoot);
            }

            coreRoomBounds = Utilities.ConstrainBoundsBetweenFloorAndCeiling(floorHeight, floorCeiling, floorData.additionalBounds,
                Utilities.GetCoreRoomBounds(generationParams.coreRoomSize, floorData.gridSize, floorHeight, floorCeiling));
            InstanceEventTrigger trigger = Utilities.CreateBoundsTrigger("Floor Core Room Trigger", coreRoomBounds, floorRoot);
            trigger.onEnterTrigger += (other) => OnPlayerEnterArea();
            trigger.onExitTrigger += (other) => OnPlayerExitArea();
        }

        /// <summary>
        /// The airlock sits on the edge between the core room and the first cell outside it, turned
        /// to face away from the core room. A list left empty places no airlock on those sides.
        /// </summary>
        private void PlaceAirlock(GridDirection direction, System.Random random, Transform parent)
        {
            RadialGridClusterBuilder cluster = GetClusterForDirection(direction);
            List<RoomConnectorAsset> assets = cluster != null ? floorData.airlockDoors : floorData.fakeAirlockDoors;
            if (assets == null || assets.Count == 0)
            {
                return;
            }

            RoomConnectorAsset asset = assets[random.Next(assets.Count)];
            GridSizeData gridSize = cluster != null ? cluster.clusterData.cluster.gridSize : floorData.gridSize;
            VectorXZ entranceCell = Utilities.GetVectorFromDirection(VectorXZ.Zero, direction, generationParams.coreRoomOffset);
            Vector3 position = gridSize.CellToWorldPosition(entranceCell, direction, generationParams.shiftClusterCells, floorHeight)
                + ConnectedTilesData.GetPlacementOffset(direction.GetOppositeDirection()) * (gridSize.cellSize + gridSize.gutterSize);
            RotateAngle angle = MapRoomConnector.GetAngleForDirection(direction);

            GameObject airlock = Object.Instantiate(asset.prefab, position, Quaternion.Euler(angle.ConvertRotateAngleToEuler()), parent);
            airlock.name = $"Airlock {direction}";
            RadialGridClusterBuilder.InitializeConnector(airlock);

            if (cluster == null)
            {
                return;
            }

            VectorXZ entranceTile = cluster.GetClusterEntranceTile();
            GeneratedMapTile tile = cluster.clusterData.clusterMap.tiles[entranceTile.x, entranceTile.z];
            coreRoomConnectors.Add(new CoreRoomConnector(cluster, new MapTileConnectorData(tile, entranceTile), direction,
                airlock.GetComponent<ILocationConnector>()));

            CoreRoomAirlockDoor[] airlockDoors = airlock.GetComponentsInChildren<CoreRoomAirlockDoor>();
            for (int i = 0; i < airlockDoors.Length; i++)
            {
                airlockDoors[i].Initialize(cluster);
            }
        }

        private void OnPlayerEnterArea()
        {
            playerAreaCount++;
            if (playerAreaCount == 1)
            {
                onPlayerEnterFloor?.Invoke(this);
            }
        }

        private void OnPlayerExitArea()
        {
            if (playerAreaCount == 0)
            {
                return;
            }

            playerAreaCount--;
            if (playerAreaCount == 0)
            {
                onPlayerExitFloor?.Invoke(this);
            }
        }
        #endregion

        #region Queries
        /// <summary>
        /// Inside the core room's box on this floor or inside any cluster's bounds.
        /// </summary>
        public bool ContainsTransform(Transform transform)
        {
            if (coreRoomBounds.Contains(transform.position))
            {
                return true;
            }

            for (int i = 0; i < clusters.Count; i++)
            {
                if (clusters[i].clusterBounds.ContainsTransform(transform))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Null when the room is in none of this floor's clusters.
        /// </summary>
        public RadialGridClusterBuilder GetClusterContainingRoom(RoomPrefab room)
        {
            for (int i = 0; i < clusters.Count; i++)
            {
                if (clusters[i].allClusterRooms.Contains(room))
                {
                    return clusters[i];
                }
            }

            return null;
        }

        public RoomPrefab GetRoomContainingTransform(Transform transform)
        {
            for (int i = 0; i < clusters.Count; i++)
            {
                RoomPrefab room = clusters[i].GetRoomContainingTransform(transform);
                if (room != null)
                {
                    return room;
                }
            }

            return null;
        }

        /// <summary>
        /// Rooms are matched by their data's id, because every inserted room holds its own copy of
        /// the RoomData asset.
        /// </summary>
        public RoomPrefab GetFirstInstanceOfRoom(RoomData roomData)
        {
            List<RoomPrefab> rooms = FindRooms(r => r.roomInstance.roomData.id == roomData.id, true);
            return rooms.Count > 0 ? rooms[0] : null;
        }

        public List<RoomPrefab> GetInstancesOfRoomMatchingId(string serializedId)
        {
            return FindRooms(r => r.roomInstance.roomData.id == serializedId, false);
        }

        public List<RoomPrefab> GetInstancesOfRoomMatchingName(string roomName)
        {
            return FindRooms(r => r.roomInstance.roomData.roomName == roomName, false);
        }

        /// <summary>
        /// The seeded id of the room's instance, which is unique per placed room.
        /// </summary>
        public RoomPrefab GetRoomByDeterministicId(string deterministicId)
        {
            List<RoomPrefab> rooms = FindRooms(r => r.roomInstance.seededId == deterministicId, true);
            return rooms.Count > 0 ? rooms[0] : null;
        }

        private List<RoomPrefab> FindRooms(System.Predicate<RoomPrefab> match, bool firstOnly)
        {
            var rooms = new List<RoomPrefab>();
            for (int i = 0; i < clusters.Count; i++)
            {
                List<RoomPrefab> clusterRooms = clusters[i].allClusterRooms;
                for (int j = 0; j < clusterRooms.Count; j++)
                {
                    if (match(clusterRooms[j]))
                    {
                        rooms.Add(clusterRooms[j]);
                        if (firstOnly)
                        {
                            return rooms;
                        }
                    }
                }
            }

            return rooms;
        }
        #endregion
    }
}
