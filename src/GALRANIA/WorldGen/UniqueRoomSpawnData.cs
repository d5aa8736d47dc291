/*
 * Inspector-set spawn rules for a unique room: whether it must spawn, its spawn chance, an
 * optional chunk index, and the RoomData it refers to. Properties expose these values read-only,
 * roomName falls back to a prompt string when no room is chosen, and GetRoom hands out a fresh
 * copy of the room asset.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    [System.Serializable]
    public class UniqueRoomSpawnData : RoomSpawnData
    {

        [SerializeField]
        private bool _mustSpawn;

        [SerializeField]
        [Range(1, 100)]
        [Tooltip("The chance that this room will spawn at all")]
        private int _spawnChance;

        [SerializeField] 
        [Tooltip("Whether to specify the chunk that this room should go in (a cluster is divided into chunks)")]
        private bool _specifyChunk;

        [SerializeField]
        [Tooltip("If specified, rooms with this index will be placed in the same chunk if possible")]
        [Range(0, 99)]
        private int _chunk;

        #region data provider

        [SerializeField]
        private RoomData _room;

        private string _roomName => _room != null ? _room.roomName : "Please select a room";
        public string roomName => _roomName;
        public bool mustSpawn => _mustSpawn;
        public int spawnChance => _spawnChance;
        public bool specifyChunk => _specifyChunk;
        public int chunk => _chunk;

        public RoomData room => _room;

        private string getRoomLabel => _room == null ? "Room" : _room.roomName;

        private bool RoomIsUnique(RoomData room)
        {
            return room.roomType == RoomType.unique;
        }
        #endregion

        public RoomData GetRoom()
        {
            // Object.Instantiate clones the ScriptableObject, so changes to the returned RoomData
            // leave the shared asset untouched; _room must be set first.
            return UnityEngine.Object.Instantiate(_room);
        }
    }
}
