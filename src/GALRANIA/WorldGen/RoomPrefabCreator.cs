/*
 * Builds a room GameObject from one shared prefab. It instantiates the prefab under an optional
 * parent, names it after the room data, then initializes and rotates its RoomPrefab and
 * initializes its PrecombineLoader with the same RoomInstance.
 */
using UnityEngine;

namespace GALRANIA.WorldGen
{
    [CreateAssetMenu(menuName = "GALRANIA/Maps/RoomPrefabCreator")]
    public class RoomPrefabCreator : ScriptableObject
    {
        #region Editor Variables
        public GameObject roomPrefab;
        #endregion Editor Variables

        #region Main Logic
        public GameObject InstantiateRoomPrefab(RoomInstance roomInstance, RotateAngle angle, IRoomPrefabService roomService,Transform root = null)
        {
            GameObject newRoom = Instantiate(roomPrefab, root);
            newRoom.name = roomInstance.roomData.roomName;

            // The prefab must carry both RoomPrefab and PrecombineLoader, because the calls below
            // use the results without null checks.
            RoomPrefab roomController = newRoom.GetComponent<RoomPrefab>();
            roomController.Initialize(roomInstance, roomService);
            roomController.RotateToAngle(angle);

            var precombineComponent = newRoom.GetComponent<Streaming.PrecombineLoader>();
            precombineComponent.Initialize(roomInstance);

            return newRoom;
        }
        #endregion Main Logic
    }
}
