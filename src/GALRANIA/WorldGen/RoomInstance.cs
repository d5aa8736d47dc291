/*
 * Pairs a RoomData with a DeterministicID that the constructor creates and seeds, so the placed
 * room carries a seededId alongside its data.
 */
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    [System.Serializable]
    public class RoomInstance
    {
        public RoomData roomData { get; private set; }

        private DeterministicID _instanceId;

        public string seededId => _instanceId.id;

        public RoomInstance(RoomData roomData)
        {
            this.roomData = roomData;
            _instanceId = new DeterministicID();
            _instanceId.Seed();
        }
    }
}
