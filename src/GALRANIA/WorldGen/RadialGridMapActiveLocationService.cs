/*
 * Reports which locations are active on a radial grid map: the core room plus every room the
 * RoomStreamer currently has streamed. It fetches the streamer on map load and keeps the generated
 * map once geometry exists, so GetActiveLocations needs both callbacks to have run first.
 */
using System.Collections.Generic;
using GALRANIA.Messages;
using GALRANIA.Streaming.RadialGridMap;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    public class RadialGridMapActiveLocationService: SimpleMapService, IActiveLocationService
    {
        private RoomStreamer roomStreamer;
        private GeneratedRadialGridMap generatedRGMap;
        
        public override void OnMapLoad(Map map)
        {
            roomStreamer = map.GetMapService<RoomStreamer>();
        }

        public override void OnMapGeometryCreated(GeneratedMap generatedMap)
        {
            generatedRGMap = generatedMap as GeneratedRadialGridMap;
            // Logs an error for a map of another type, leaving generatedRGMap null.
            if (generatedRGMap == null)
            {
                Debug.LogError("Error, RadialGridMapActiveLocationService requires the map to be a RadialGridMap");
                return;
            }
        }

        public List<ILocation> GetActiveLocations()
        {
            // The core room comes first, then the streamed rooms in the streamer's order.
            List<ILocation> locations = new List<ILocation>()
            {
                generatedRGMap.coreRoomPrefab
            };
            
            locations.AddRange(roomStreamer.GetAllStreamedRooms());
            return locations;
        }
    }
}
