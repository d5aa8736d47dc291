/*
 * Sets up room direction signs as rooms stream in. Once the map geometry exists it subscribes to
 * PrecombineAssetStreamed. For each streamed room with a RoomDirectionsSignController under it, it
 * looks up the room's path collection in its cluster's directions map and initializes the sign
 * with those paths and the room's rotateAngle. The subscription is removed on map unload.
 */
using GALRANIA.Messages;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    public class RoomSignService : SimpleMapService
    {
        private GeneratedRadialGridMap generatedRadialGridMap;
        public override void OnMapGeometryCreated(GeneratedMap generatedMap)
        {
            generatedRadialGridMap = generatedMap as GeneratedRadialGridMap;
            // Only logs; the subscription below is still added even when the cast fails.
            if (generatedRadialGridMap == null)
            {
                Debug.LogError("RoomSignService requires map to be RadialGridMap");
            }

            
            Messenger.AddListener<PrecombineHandler, Transform>(LoadEvents.PrecombineAssetStreamed,
                OnPrecombineAssetStreamed);
        }

        void OnPrecombineAssetStreamed(PrecombineHandler precombineHandler, Transform roomTransform)
        {
            // The streamed transform itself must carry the RoomPrefab, not one of its children.
            RoomPrefab room = roomTransform.GetComponent<RoomPrefab>();
            RoomDirectionsSignController directionsSign = roomTransform.GetComponentInChildren<RoomDirectionsSignController>();
            if (directionsSign != null)
            {
                // Get the room directions
                RoomPathCollection pathCollection = generatedRadialGridMap.GetClusterContainingRoom(room).directionsMap.roomMap[room.roomInstance];
                if (pathCollection != null)
                {
                    // Initialize the directions sign controller
                    Debug.Log("Initializing sign controller for " + room.name);
                    directionsSign.Initialize(pathCollection, room.rotateAngle);
                }
                
                else
                {
                    Debug.LogError(string.Format("Cannot find a path collection for {0}", room.name));
                }
            }
            
            
            else
            {
                Debug.Log(string.Format("{0} has no sign controller", room.name));
            }
        }

        public override void OnMapUnload()
        {
            // Undoes the subscription from OnMapGeometryCreated; without it the handler would keep
            // running after this map is gone.
            Messenger.RemoveListener<PrecombineHandler, Transform>(LoadEvents.PrecombineAssetStreamed, OnPrecombineAssetStreamed);
        }
    }
}
