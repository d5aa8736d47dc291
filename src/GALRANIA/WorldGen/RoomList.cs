/*
 * Asset holding an inspector-set array of RoomData and one GridSizeData, both exposed read-only.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace GALRANIA.WorldGen
{
    [CreateAssetMenu]
    public class RoomList : SerializedScriptableObject
    {
        [SerializeField]
        private RoomData[] _rooms;

        public RoomData[] rooms => _rooms;

        [SerializeField]
        private GridSizeData _data;

        public GridSizeData sizeData => _data;
    }
}
