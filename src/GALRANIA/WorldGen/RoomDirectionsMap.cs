using System.Collections.Generic;
using System.Linq;
using GALRANIA.Utils;

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// The sign data of one placed cluster: for every room, the named rooms reachable through each
    /// of its exits and how many rooms away they are. The core room counts as one more room behind
    /// the cluster entrance hallway.
    /// </summary>
    public class RoomDirectionsMap
    {
        public const string CORE_ROOM_NAME = "Core Room";

        public Dictionary<RoomInstance, RoomPathCollection> roomMap { get; private set; }

        private RadialGridClusterBuilder cluster;

        public RoomDirectionsMap(RadialGridClusterBuilder cluster)
        {
            this.cluster = cluster;
            roomMap = new Dictionary<RoomInstance, RoomPathCollection>();
            for (int i = 0; i < cluster.allClusterRooms.Count; i++)
            {
                RoomPrefab room = cluster.allClusterRooms[i];
                roomMap.Add(room.roomInstance, GetPathsFromRoom(room));
            }
        }

        /// <summary>
        /// Every named room of the cluster, counted from the core room, under one direction.
        /// </summary>
        public RoomPathCollection GetPathsFromEntrance(RoomPrefab entrance, GridDirection direction)
        {
            var paths = new Dictionary<GridDirection, List<PathToRoom>> { { direction, new List<PathToRoom>() } };
            if (entrance != null)
            {
                foreach (KeyValuePair<RoomPrefab, int> reached in GetDistances(entrance, null))
                {
                    if (IsNamedRoom(reached.Key))
                    {
                        paths[direction].Add(new PathToRoom(reached.Key.roomInstance.roomData.displayName, reached.Value));
                    }
                }
            }

            return CreateCollection(paths);
        }

        /// <summary>
        /// Each named room is listed once, under the exit with the shortest path to it; on equal
        /// lengths the exit found first keeps it.
        /// </summary>
        private RoomPathCollection GetPathsFromRoom(RoomPrefab room)
        {
            var best = new Dictionary<string, KeyValuePair<GridDirection, PathToRoom>>();
            var exits = cluster.GetExits(room);

            for (int i = 0; i < exits.Count; i++)
            {
                Dictionary<RoomPrefab, int> distances = GetDistances(exits[i].Value, room);
                foreach (KeyValuePair<RoomPrefab, int> reached in distances)
                {
                    if (IsNamedRoom(reached.Key))
                    {
                        Keep(best, reached.Key.roomInstance.seededId, exits[i].Key,
                            new PathToRoom(reached.Key.roomInstance.roomData.displayName, reached.Value));
                    }
                }

                if (cluster.clusterEntranceHallway != null && distances.TryGetValue(cluster.clusterEntranceHallway, out int entranceDistance))
                {
                    Keep(best, CORE_ROOM_NAME, exits[i].Key, new PathToRoom(CORE_ROOM_NAME, entranceDistance + 1));
                }
            }

            if (room == cluster.clusterEntranceHallway)
            {
                Keep(best, CORE_ROOM_NAME, cluster.clusterData.generationParams.generationDirectionFromCoreRoom.GetOppositeDirection(),
                    new PathToRoom(CORE_ROOM_NAME, 1));
            }

            var paths = new Dictionary<GridDirection, List<PathToRoom>>();
            foreach (KeyValuePair<GridDirection, PathToRoom> entry in best.Values)
            {
                if (!paths.ContainsKey(entry.Key))
                {
                    paths.Add(entry.Key, new List<PathToRoom>());
                }

                paths[entry.Key].Add(entry.Value);
            }

            return CreateCollection(paths);
        }

        private static void Keep(Dictionary<string, KeyValuePair<GridDirection, PathToRoom>> best, string key, GridDirection direction, PathToRoom path)
        {
            if (!best.TryGetValue(key, out KeyValuePair<GridDirection, PathToRoom> current) || path.pathLength < current.Value.pathLength)
            {
                best[key] = new KeyValuePair<GridDirection, PathToRoom>(direction, path);
            }
        }

        /// <summary>
        /// Breadth-first walk over the connector graph from start, never entering excluded; start
        /// is 1 room away.
        /// </summary>
        private Dictionary<RoomPrefab, int> GetDistances(RoomPrefab start, RoomPrefab excluded)
        {
            var distances = new Dictionary<RoomPrefab, int> { { start, 1 } };
            var queue = new Queue<RoomPrefab>();
            queue.Enqueue(start);

            while (queue.Count > 0)
            {
                RoomPrefab current = queue.Dequeue();
                List<RoomPrefab> neighbors = cluster.GetNeighborPrefabs(current.roomInstance);
                for (int i = 0; i < neighbors.Count; i++)
                {
                    if (neighbors[i] != excluded && !distances.ContainsKey(neighbors[i]))
                    {
                        distances.Add(neighbors[i], distances[current] + 1);
                        queue.Enqueue(neighbors[i]);
                    }
                }
            }

            return distances;
        }

        private static bool IsNamedRoom(RoomPrefab room)
        {
            return room.roomInstance.roomData.roomType == RoomType.unique;
        }

        /// <summary>
        /// Paths in each direction are listed nearest first.
        /// </summary>
        private static RoomPathCollection CreateCollection(Dictionary<GridDirection, List<PathToRoom>> paths)
        {
            var collection = new RoomPathCollection();
            foreach (KeyValuePair<GridDirection, List<PathToRoom>> direction in paths)
            {
                collection.pathMap.Add(direction.Key, direction.Value.OrderBy(p => p.pathLength).ThenBy(p => p.roomName).ToList());
            }

            return collection;
        }
    }
}
