using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// A service that brings back results for a room prefab, Used for init and for running isolated unit tests
    /// </summary>
    public class TestRoomPrefabService : IRoomPrefabService
    {
        /// <summary>
        /// Gets the neighbors for a room
        /// </summary>
        public List<RoomPrefab> GetNeighbors(RoomPrefab room)
        {
            // Always returns an empty list, so tests run rooms with no neighbors.
            return new List<RoomPrefab>();
        }
    }
}
