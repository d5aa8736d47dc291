/*
 * Base for components that report the player entering or leaving a location. A subclass either
 * uses a serialized InstanceEventTrigger or builds one with AddTrigger, sizes it with
 * SetTriggerBounds, sets _location and calls RegisterListeners. After that, enter and exit
 * broadcast PlayerEnteredLocation and PlayerExitedLocation with _location as the payload.
 */
using GALRANIA.Messages;
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    public abstract class LocationTrigger : MonoBehaviour
    {
        [SerializeField] protected InstanceEventTrigger _trigger = null;
        protected ILocation _location = null;
        /// <summary>
        /// Reads the trigger's bounds, so _trigger must exist before this is used.
        /// </summary>
        public Bounds mainBounds { get { return _trigger.bounds; } }
        protected void RegisterListeners()
        {
            _trigger.onEnterTrigger += OnPlayerEnterLocation;
            _trigger.onExitTrigger += OnPlayerExitLocation;
        }

        protected virtual void OnPlayerEnterLocation(Collider coll)
        {
            Messenger.Broadcast(GameEvents.PlayerEnteredLocation, _location);
        }

        protected virtual void OnPlayerExitLocation(Collider coll)
        {
            Messenger.Broadcast(GameEvents.PlayerExitedLocation, _location);
        }

        /// <summary>
        /// Creates a child object named PlayerRoomTrigger that keeps its world position, and
        /// initializes the component before layers are set; bounds still need SetTriggerBounds.
        /// </summary>
        protected void AddTrigger()
        {
            var triggerGO = new GameObject("PlayerRoomTrigger");
            triggerGO.transform.SetParent(gameObject.transform, true);
            _trigger = triggerGO.AddComponent<InstanceEventTrigger>();
            _trigger.Initialize();
            SetTriggerLayers(_trigger);
        }

        protected void SetTriggerBounds(Bounds b)
        {
            _trigger.SetBounds(b);
        }

        protected void SetTriggerLayers(InstanceEventTrigger trigger)
        {
            // << binds tighter than |, so this is a two-bit mask; with Player on layer 8 and
            // NoClip on layer 9 it would be 256 | 512 = 768.
            trigger.SetLayers((1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("NoClip")));
        }
    }
}
