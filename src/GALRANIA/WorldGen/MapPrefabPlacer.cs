/*
 * Exposes an isRunning flag that other code can read but only this class can set.
 */
using GALRANIA.Utils;
using ch.sycoforge.Decal;
using MEC;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    public class MapPrefabPlacer
    {
        public bool isRunning { get; private set; }

        public void PlaceMapPrefabs(GeneratedMapTile[,] map)
        {
            
        }
    }
}
