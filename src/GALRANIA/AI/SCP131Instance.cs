/*
 * Defines one SCP 131 instance and the WatchTarget pair it watches. On Awake, each instance reads
 * three sound event objects from its NodeCanvas blackboard. It sets an enabled parameter on them
 * as the component is enabled or disabled, and feeds them its per-frame movement as a speed
 * parameter. The controller drives it through state changes, wander bounds written to the
 * blackboard, a watch target and the on/off state of its clickable. The controller also asks it
 * what its look camera sees and whether the player can see it.
 */
using GALRANIA.Audio;
using GALRANIA.LookObjects;
using NodeCanvas.Framework;
using System;
using System.Linq;
using UnityEngine;

namespace GALRANIA.AI
{
    [Serializable]
    public class WatchTarget
    {
        /// <summary>
        /// Both values are fixed at construction; StopWatchingEntity replaces the whole pair with
        /// null instead of changing it.
        /// </summary>
        public Transform transform { get; private set; }
        public LookObject lookObject { get; private set; }

        public WatchTarget(Transform transform, LookObject lookObject)
        {
            this.transform = transform;
            this.lookObject = lookObject;
        }
    }

    public class SCP131Instance : MonoBehaviour
    {
        [SerializeField]
        private LookCamera _lookCamera;

        [SerializeField]
        private LookObject _lookObject;

        [SerializeField]
        private string _wanderBoundsVariableName = "wanderBounds";

        [SerializeField]
        private string _movementSoundVariableName = "moveSound";

        [SerializeField]
        private string _idleSoundVariableName = "idleSound";

        [SerializeField]
        private string _loopSoundVariableName = "idleLoopSound";

        [SerializeField]
        private string _movementSoundSpeedParam = "131_speed";

        [SerializeField]
        private string _enabledSoundParam = "131_enabled";

        [SerializeField]
        private Blackboard _blackboard;

        [SerializeField]
        private SCP131InstanceState _currentState;

        [SerializeField]
        private ClickableObject _interactable;

        /// <summary>
        /// Read once in Awake; the parameter updates skip any of these that is null.
        /// </summary>
        private SoundEventData moveSound;
        private SoundEventData idleSound;
        private SoundEventData loopSound;
        /// <summary>
        /// The position at the end of the last Update, used to measure how far the instance moved
        /// in one frame.
        /// </summary>
        private Vector3 previousPosition;
        private WatchTarget watchTarget;

        public SCP131InstanceState currentState { get { return _currentState; } }

        public Transform watchTargetTransform
        {
            get
            {
                if (watchTarget == null) return null;
                return watchTarget.transform;
            }
        }

        public LookObject watchTargetLookObject
        {
            get
            {
                if (watchTarget == null) return null;
                return watchTarget.lookObject;
            }
        }

        public void Awake()
        {
            moveSound = _blackboard.GetVariable<SoundEventData>(_movementSoundVariableName).value;
            idleSound = _blackboard.GetVariable<SoundEventData>(_idleSoundVariableName).value;
            loopSound = _blackboard.GetVariable<SoundEventData>(_loopSoundVariableName).value;
        }

        /// <summary>
        /// Unity calls Awake before the first OnEnable, so the sound references are already in
        /// place here.
        /// </summary>
        public void OnEnable()
        {
            if (moveSound != null)
            {
                moveSound.StoreParameter(_enabledSoundParam, 1f);
            }
            if (idleSound != null)
            {
                idleSound.StoreParameter(_enabledSoundParam, 1f);
            }
            if (loopSound != null)
            {
                loopSound.StoreParameter(_enabledSoundParam, 1f);
            }
        }

        public void OnDisable()
        {
            if (moveSound != null)
            {
                moveSound.StoreParameter(_enabledSoundParam, 0f);
            }
            if (idleSound != null)
            {
                idleSound.StoreParameter(_enabledSoundParam, 0f);
            }
            if (loopSound != null)
            {
                loopSound.StoreParameter(_enabledSoundParam, 0f);
            }
        }

        public void Update()
        {
            if (moveSound != null)
            {
                // The speed is distance per frame, not per second: moving 0.05 units between
                // frames stores 0.05, so the value varies with frame rate.
                moveSound.StoreParameter(_movementSoundSpeedParam, Vector3.Distance(gameObject.transform.position, previousPosition));
            }
            previousPosition = gameObject.transform.position;
        }

        public void StartWanderingInContainment(Bounds containmentBounds)
        {
            DisableInteraction();
            SetWanderBounds(containmentBounds);
        }

        public void SetWanderBounds(Bounds b)
        {
            // Writes the blackboard variable named by _wanderBoundsVariableName, replacing any
            // bounds set earlier.
            _blackboard.GetVariable<Bounds>(_wanderBoundsVariableName).value = b;
        }

        public void StartWanderingInRandomArea(Bounds bounds)
        {
            SetWanderBounds(bounds);
            EnableInteraction();
            _currentState = SCP131InstanceState.playing;
        }

        public void StartFollowing()
        {
            _currentState = SCP131InstanceState.following;
            DisableInteraction(); // Can only interact when in playing or containment mode;
        }

        public void StartWatchingEntity(GameObject entity, LookObject entityLookObject)
        {
            watchTarget = new WatchTarget(entity.transform, entityLookObject);
            // The target stays until StopWatchingEntity clears it or the next call replaces it.
            _currentState = SCP131InstanceState.watching;
        }

        public void StopWatchingEntity()
        {
            watchTarget = null;
        }

        public bool SeesEntityWithLabel(string entityLabel)
        {
            var visibleObjects = GameServices.lookObjectController.ObjectsSeenByCamera(_lookCamera);
            // An exact, case-sensitive label match against every object the look object controller
            // reports for this instance's camera; any single match gives true.
            var matchingEntity = visibleObjects.FirstOrDefault(x => x.label.Equals(entityLabel));
            return matchingEntity != null;
        }

        public bool PlayerSeesInstance()
        {
            return Engine.player.LookCamera.CanSeeObject(_lookObject);
        }

        public bool IsInUnloadedLocation()
        {
            return Engine.world.currentMap.EntityIsInUnloadedLocation(gameObject);
        }

        public void DisableInteraction()
        {
            // Interaction is switched by activating or deactivating the clickable's whole
            // GameObject.
            _interactable.gameObject.SetActive(false);
        }

        public void EnableInteraction()
        {
            _interactable.gameObject.SetActive(true);
        }
    }
}
