using System;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// One entry of a room sign: a named room and how many rooms away it is. Nearer rooms have the
    /// higher priority, and the way back to the core room the highest of all.
    /// </summary>
    [Serializable]
    public class PathToRoom
    {
        [SerializeField] private string _roomName;
        [SerializeField] private int _pathLength;

        public string roomName => _roomName;
        public int pathLength => _pathLength;
        public int priority => _roomName == RoomDirectionsMap.CORE_ROOM_NAME ? int.MaxValue : -_pathLength;

        public PathToRoom(string roomName, int pathLength)
        {
            _roomName = roomName;
            _pathLength = pathLength;
        }
    }
}
