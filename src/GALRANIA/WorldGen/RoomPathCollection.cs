using System.Collections.Generic;
using System.Linq;

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// The named rooms reachable from one room, grouped by the exit they are reached through, in
    /// the room's unrotated grid directions.
    /// </summary>
    public class RoomPathCollection
    {
        public Dictionary<GridDirection, List<PathToRoom>> pathMap { get; private set; }

        public RoomPathCollection()
        {
            pathMap = new Dictionary<GridDirection, List<PathToRoom>>();
        }

        /// <summary>
        /// Every room once, by the shortest of its paths, nearest first.
        /// </summary>
        public List<PathToRoom> GetAllConnectedRooms()
        {
            return pathMap.Values.SelectMany(paths => paths)
                .GroupBy(path => path.roomName)
                .Select(group => group.OrderBy(path => path.pathLength).First())
                .OrderBy(path => path.pathLength)
                .ToList();
        }
    }
}
