/*
 * Looks up the single room instance whose ID matches the target room reference on the current map
 * and stores its game object. It only works on radial grid maps. It fails with a logged error when
 * the map is another kind or when zero or several instances match.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.WorldGen;

namespace GALRANIA.ActionTasks
{
    public class GetRoom : ActionTask
    {
        public BBParameter<RoomIdReference> targetRoom;
        public BBParameter<GameObject> roomPrefabObject;

        protected override void OnExecute()
        {
            // For now only support the radial grid map
            var map = Engine.world.currentMap.generatedMap as GeneratedRadialGridMap;
            if(map == null)
            {
                Debug.LogError("GetRoom only supports GeneratedRadialGridMap");
                EndAction(false);
                return;
            }

            // The ID must resolve to exactly one instance; duplicates count as a failure rather
            // than one being picked.
            var results = map.GetInstancesOfRoomMatchingId(targetRoom.value.serializedRoomId);
            if(results.Count > 1)
            {
                Debug.LogError("Error, more than one instance of a room was returned - are you sure that this is a unique room?");
                EndAction(false);
                return;
            }

            if(results.Count == 0)
            {
                Debug.LogError("Error, could not find a matching room");
                EndAction(false);
                return;
            }

            // Stores the match's GameObject so later tasks can act on the room directly.
            roomPrefabObject.value = results[0].gameObject;
            EndAction(true);
        }
    }
}
