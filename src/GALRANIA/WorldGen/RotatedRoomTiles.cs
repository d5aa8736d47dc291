/*
 * Read-only pairing of a tile grid with the rotation it is tagged with; both values are set only
 * by the constructor.
 */
using UnityEngine;

namespace GALRANIA.WorldGen
{
    [System.Serializable]
    public class RotatedRoomTiles
    {
        public MapTile[,] roomTiles { get; private set; }

        public RotateAngle tileRotation { get; private set; }

        public RotatedRoomTiles(MapTile[,] roomTiles, RotateAngle tileRotation)
        {
            this.roomTiles = roomTiles;
            this.tileRotation = tileRotation;
        }
    }
}
