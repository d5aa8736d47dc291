/*
 * Serializable wrapper that stores a room id string and exposes it read-only.
 */
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    [System.Serializable]
    public class RoomIdReference
    {
        [SerializeField] private string _serializedRoomId;

        public string serializedRoomId => _serializedRoomId;

    }
}
