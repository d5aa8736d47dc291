using GALRANIA.Messages;
using Pathfinding;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// Map service that generates an A* grid around areas of the map
    /// </summary>
    public abstract class PathfindingGridService : SimpleMapService
    {
        public abstract GridGraph playerGraph { get; }

        public abstract bool IsPlayerOnGrid();
    }
}
