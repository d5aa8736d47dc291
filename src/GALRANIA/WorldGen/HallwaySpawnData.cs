/*
 * Holds the inspector-set spawn rules for one hallway entry: a relative weight, a uniqueness flag,
 * an optional cap with its maximum count, a separation flag, and the RoomData it spawns. Public
 * properties expose these values read-only, while the private name, label and hallway-type members
 * read the selected room and fall back to placeholder values when none is set.
 */
using UnityEngine;

namespace GALRANIA.WorldGen
{
    [System.Serializable]
    public class HallwaySpawnData : RoomSpawnData
    {
        /// <summary>
        /// The range starts at 0, so a weight of 0 can be set here.
        /// </summary>
        [SerializeField]
        [Range(00, 100)]
        [Tooltip("The chance that this hallway will be spawned in relation to other hallways of the same type")]
        private int _spawnWeight;

        [SerializeField]
        [Tooltip("A unique hallway should only spawn once per cluster")]
        private bool _unique;

        [SerializeField]
        [Tooltip("If true, will force the hallway to only spawn a certain number of times")]
        private bool _capSpawnAmount;

        [SerializeField]
        [Range(1, 100)]
        private int _maximumSpawns;

        [SerializeField]
        private bool _ensureSeparation;

        #region data provider
        [SerializeField]
        private RoomData _room;

        private string _roomName => _room != null ? _room.roomName : "Please select a room";

        private bool RoomSelected()
        {
            return room != null;
        }

        /// <summary>
        /// With no room selected this falls back to hallway2.
        /// </summary>
        private HallwayType _hallwayType => _room != null ? _room.hallwayType : HallwayType.hallway2;

        public int spawnWeight => _spawnWeight;

        public bool unique => _unique;

        public bool capSpawnAmount => _capSpawnAmount;

        public int maximumSpawns => _maximumSpawns;

        public bool ensureSeparation => _ensureSeparation;

        public RoomData room => _room;

        private string getRoomLabel => _room == null ? "Room" : _room.roomName;

        /// <summary>
        /// Expects a non-null room, since roomType is read without a null check.
        /// </summary>
        private bool IsHallwayRoom(RoomData room)
        {
            return room.roomType == RoomType.hallway;
        }
        #endregion
    }
}
