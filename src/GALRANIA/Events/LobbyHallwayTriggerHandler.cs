/*
 * Turns a lobby hallway once, relative to a core room. Whichever of its two event triggers lies
 * closer to the room decides whether the hallway keeps its rotation or is set to 180 degrees about
 * Y.
 */
using GALRANIA.WorldGen;
using UnityEngine;

namespace GALRANIA.Events
{
    public class LobbyHallwayTriggerHandler : MonoBehaviour
    {
        [SerializeField]
        private EventTrigger _startTrigger;
        [SerializeField]
        private EventTrigger _stopTrigger;

        private bool rotationHandled;

        public void CheckRotationDirection(WorldGen.RadialGridMap.CoreRoomPrefab coreRoomPrefab)
        {
            if (rotationHandled == true)
            {
                return;
            }
            float distanceToStopTrigger = Vector3.Distance(_stopTrigger.transform.position, coreRoomPrefab.transform.position);
            float distanceToStartTrigger = Vector3.Distance(_startTrigger.transform.position, coreRoomPrefab.transform.position);

            // A tie keeps the current rotation, and once the flag is set every later call returns
            // at once.
            if (distanceToStopTrigger < distanceToStartTrigger)
            {
                transform.localRotation = Quaternion.Euler(0, 180, 0);
            }
            rotationHandled = true;
        }
    }
}
