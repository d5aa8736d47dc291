/*
 * A Unity component holding a room asset and a grid size from the inspector; canGenerate is true
 * only once both are assigned.
 */
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    public class PlayerRoomTriggerTester : MonoBehaviour
    {
        [SerializeField] private RoomData _room;
        [SerializeField] private GridSizeData _gridSizeData;

        private GameObject roomPrefabObject;

        private bool canGenerate
        {
            get
            {
                return _room != null && _gridSizeData != null;
            }
        }
    }
}
