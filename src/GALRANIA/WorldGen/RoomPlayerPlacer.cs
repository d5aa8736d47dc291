/*
 * Places the player in a configured room when the generated map is a GeneratedRadialGridMap. It
 * finds the first instance of the chosen RoomData, moves the player to an offset inside that room,
 * and turns them about the Y axis by the room's own angle plus a starting rotation. Any other map
 * type logs an error and leaves the player where it was.
 */
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// The PlayerPlacer for Clusters
    /// </summary>
    [System.Serializable]
    public class RoomPlayerPlacer : PlayerPlacer
    {
        [SerializeField]
        [Tooltip("The room to spawn the player in")]
        private RoomData _room;

        [SerializeField]
        [Tooltip("Where to place the player in the room")]
        private Vector3 _offsetLocationInRoom;

        [SerializeField]
        [Tooltip("The starting rotation of the player")]
        private float _startingRotation;

        /// <summary>
        /// Places the player in the specified room, at the specified location
        /// </summary>
        public override void Place(GeneratedMap map, Transform playerTransform)
        {
            GeneratedRadialGridMap generatedRadialGridMap = map as GeneratedRadialGridMap;
            // Any other GeneratedMap type, or a null map, fails the cast and stops here.
            if (generatedRadialGridMap == null) {
                Debug.LogError("RoomPlayerPlacer: Map must be a RadialGridMap.");
                return;
            }
            RoomPrefab room = generatedRadialGridMap.GetFirstInstanceOfRoom(_room);
            playerTransform.position = Utilities.GetOffsetPosInRoom(room, _offsetLocationInRoom);
            float angle = Utilities.AddAngleToObjectAngle(room.gameObject, _startingRotation);
            playerTransform.rotation = Quaternion.Euler(0, angle, 0);
        }
    }
}
