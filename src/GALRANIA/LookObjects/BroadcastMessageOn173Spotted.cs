/*
 * Relays a LookObject's spotted event to the global Messenger as SCPEvents.SCP173SpottedByPlayer,
 * but only when the detector that spotted it belongs to the player. Sightings by NPC cameras are
 * ignored, and the subscription follows the component's enabled state.
 */
using GALRANIA.Messages;
using UnityEngine;

namespace GALRANIA.LookObjects
{
    public class BroadcastMessageOn173Spotted : MonoBehaviour
    {
        [SerializeField]
        private LookObject _lookObject;        

        public LookObject lookObject { get { return _lookObject; } }

        private void OnEnable()
        {
            _lookObject.onSpotted += OnSpotted;
        }

        private void OnDisable()
        {
            _lookObject.onSpotted -= OnSpotted;
        }

        private void OnSpotted(LookDetector detector)
        {
            if (detector.isPlayer == true)
            {
                Messenger.Broadcast(SCPEvents.SCP173SpottedByPlayer);
            }
        }
    }
}
