/*
 * Picks which interactable the player is aiming at and routes the interact button to it.
 * InteractColliderData wraps a hit collider together with the camera. InteractableTarget bundles
 * that with the interactable and its InteractionData. In InteractionHandler, Update asks a
 * TargetFinder for candidates on a timer, drops the current target if it no longer matches, and
 * switches to the new one, calling OnUntarget and OnTarget in turn. TryInteract then dispatches on
 * the target's concrete type: a click, a drag held in dragObject until button-up, or a zoomed
 * screen held in currentScreen until the exit button. While dragging or zoomed, target refresh is
 * suspended.
 */
using GALRANIA.Interactables.Components;
using GALRANIA.Messages;
using GALRANIA.Timers;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Interactables
{
    public struct InteractColliderData
    {
        public Collider targetCollider;
        /// <summary>
        /// Recomputed on every read from the camera's current position, so it follows the camera
        /// without any update step.
        /// </summary>
        public Vector3 closestColliderPosition => targetCollider.ClosestPoint(cameraTransform.position);

        public Transform cameraTransform;
        public GameObject targetObject;

        public InteractColliderData(Collider targetCollider, Transform cameraTransform)
        {
            this.targetCollider = targetCollider;
            targetObject = targetCollider.gameObject;
            this.cameraTransform = cameraTransform;
        }
    }

    /// <summary>
    /// A default-constructed value means "no target": isInitialized is false, and targetObject is
    /// null because colliderData holds no collider.
    /// </summary>
    public struct InteractableTarget
    {
        public InteractableObject targetInteractable;
        public InteractionData interactionData;
        public GameObject targetObject => colliderData.targetObject;
        public bool isInitialized { get; private set; }
        /// <summary>
        /// With no InteractionData (including the default, empty target), a target never allows
        /// interaction from any angle.
        /// </summary>
        public bool allowAnyInteractAngle 
        { 
            get 
            {
                if(interactionData == null)
                {
                    return false;
                }

                return interactionData.allowInteractionFromAnyAngle;
            }
        }
        public TargetType targetType { get; private set; }

        public InteractColliderData colliderData;

        public InteractableTarget(InteractableObject targetInteractable, InteractColliderData colliderData, TargetType targetType)
        {
            this.targetInteractable = targetInteractable;
            // The interaction data is captured once here. Later changes to what the interactable
            // returns are not seen until a new target is built.
            interactionData = targetInteractable.GetInteractionData();
            this.colliderData = colliderData;
            this.targetType = targetType;
            isInitialized = true;
        }
    }

    public class InteractionHandler : MonoBehaviour
    {
        public PlayerCamera playerCam;
        private Camera playerCamera;

        private List<InteractColliderData> interactables;

        /// <summary>
        /// Throttles target searching so UpdateCurrentTarget runs once each time this .05 timer
        /// completes, not every frame.
        /// </summary>
        private BehaviorTimer interactionInterval;

        private bool _interactionEnabled;
        public bool interactionEnabled => _interactionEnabled;

        /// <summary>
        /// Holds the empty default value whenever nothing is targeted. Test isInitialized, not
        /// null, to check for a target.
        /// </summary>
        private InteractableTarget currentTarget;
        public bool hasTarget => currentTarget.isInitialized;

        [SerializeField]
        [Tooltip("The default interaction icon")]
        private InteractionDataAsset _defaultIcon;        

        private DraggableObject dragObject;
        public bool isDragging => dragObject != null;

        //Track if the player is looking at a screen
        private ZoomableObject currentScreen;
        public bool interactingWithScreen => currentScreen != null;

        [SerializeField]
        private TargetFinder targetFinder;

        private void Awake()
        {
            interactables = new List<InteractColliderData>();
            currentTarget = new InteractableTarget();
            // Interaction starts enabled. OnPlayerLoseHands is the only place in this class that
            // changes it, and it only sets it to false.
            interactionInterval = new BehaviorTimer("Interaction Interval", .05f, gameObject, true);
            _interactionEnabled = true;            

            // Subscribes in Awake so losing hands is handled even before Start.
            Messenger.AddListener(GameEvents.PlayerLostHands, OnPlayerLoseHands);
        }

        void Start()
        {
            // Start is used rather than Awake, presumably so playerCam has had its own setup
            // before its camera is read.
            playerCamera = playerCam.camera;
        }

        void Update()
        {
            // The timer is reset whenever it completes, even when the refresh is skipped for
            // dragging or a zoomed screen, so refreshes resume one interval after those end.
            if (interactionEnabled && interactionInterval.Done())
            {
                if (!isDragging && !interactingWithScreen)
                {
                    UpdateCurrentTarget();
                }
                
                interactionInterval.Reset();
            }
        }

        private void UpdateCurrentTarget()
        {
            // GetTargets refreshes the finder's direct, indirect and area targets and reports
            // which kind to use. Any value not listed in the switch leaves the current target as
            // it is.
            var targetType = targetFinder.GetTargets();

            // Invalidation runs before switching, so the old target gets OnUntarget before
            // TrySwitchTarget compares against the cleared, null target object.
            ClearCurrentTargetIfInvalid(targetFinder);

            switch (targetType)
            {
                default:
                    break;

                case TargetType.area:
                    TrySwitchTarget(targetFinder.areaTarget);
                    break;

                case TargetType.direct:
                    TrySwitchTarget(targetFinder.directTarget);
                    break;

                case TargetType.indirect:
                    TrySwitchTarget(targetFinder.indirectTarget);
                    break;

                case TargetType.closestInSphere:
                    TrySwitchTarget(targetFinder.GetBestTargetInRange());
                    break;
            }
        }

        /// <summary>
        /// A direct or indirect target stays only while the matching ray still hits the same
        /// object. Every other target type, area and closest-in-sphere, stays only while the finder
        /// says the object is in range.
        /// </summary>
        private void ClearCurrentTargetIfInvalid(TargetFinder targetFinder)
        {
            bool clear = false;

            if(!currentTarget.isInitialized)
            {
                return;
            }
            //Each raycast has a possible target, if they don't match the current one it needs to be cleared
            //Targets in view need to be in a particular order to see if they match

            
            //DIRECT
            if (currentTarget.targetType == TargetType.direct)
            {
                // If the target object has been destroyed, Unity's overloaded == makes this
                // compare true against null, so destroyed targets are cleared too.
                if (currentTarget.targetObject == null || targetFinder.directTarget.targetObject != currentTarget.targetObject)
                {                    
                    clear = true;
                }
            }
            //INDIRECT
            else if (currentTarget.targetType == TargetType.indirect)
            {
                if (currentTarget.targetObject == null || targetFinder.indirectTarget.targetObject != currentTarget.targetObject)
                {
                    clear = true;
                }
            }
            //CLOSEST IN RANGE
            else
            {
                if(!targetFinder.TargetIsInRange(currentTarget.targetObject))
                {
                    clear = true;
                }
            }
           
            if(clear)
            {
                if(currentTarget.targetInteractable != null)
                {
                    currentTarget.targetInteractable.OnUntarget();
                }

                // Resetting to the default value marks the handler as having no target.
                currentTarget = new InteractableTarget();
            }
        }

        /// <summary>
        /// Comparing GameObjects stops the same object from getting OnTarget again every refresh
        /// while the player keeps looking at it.
        /// </summary>
        private void TrySwitchTarget(InteractableTarget newTarget)
        {
            //If the new target isn't the same as the old
            if(newTarget.targetObject != currentTarget.targetObject)
            {
                SwitchTarget(newTarget);
            }          

        }

        /// <summary>
        /// Order matters: the old interactable is told it lost focus before the new one is told it
        /// gained it.
        /// </summary>
        private void SwitchTarget(InteractableTarget newTarget)
        {
            if (currentTarget.isInitialized)
            {
                currentTarget.targetInteractable.OnUntarget();
            }

            currentTarget = newTarget;
            currentTarget.targetInteractable.OnTarget();
        }

        public void TryInteract()
        {
            if(!isDragging && currentTarget.isInitialized)
            {
                //Raycast again just to be safe
                if (!currentTarget.isInitialized)
                {
                    UpdateCurrentTarget();
                    interactionInterval.Reset();
                }

                if (currentTarget.isInitialized)
                {
                    var interactable = currentTarget.targetInteractable;

                    if (interactable != null)
                    {
                        // The type checks run in this order, so a class deriving from more than
                        // one of these types is handled by the first match: clickable, then
                        // draggable, then zoomable.
                        if (interactable is ClickableObject)
                        {
                            OnClickable(interactable as ClickableObject);
                        }
                        else if (interactable is DraggableObject)
                        {
                            OnDraggable(interactable as DraggableObject);
                        }
                        else if (interactable is ZoomableObject)
                        {
                            OnScreenEnter(interactable as ZoomableObject);
                        }
                    }
                }
            }            
        }

        private void OnClickable(ClickableObject clickableObject)
        {
            clickableObject.OnClick();
        }

        /// <summary>
        /// wasDragging is read before dragObject is replaced, so the drag-begin broadcast fires
        /// only when a drag starts, not when one draggable replaces another.
        /// </summary>
        private void OnDraggable(DraggableObject draggableObject)
        {
            bool wasDragging = isDragging;

            dragObject = draggableObject;
            dragObject.OnDragBegin();

            if (wasDragging == false)
            {
                Messenger.Broadcast(GameEvents.OnInteractableDragBegin);
            }             
        }

        /// <summary>
        /// Clearing all targets after the zoom begins releases the focused object. Because
        /// currentScreen is now set, Update stops searching until OnExitScreenButton clears it.
        /// </summary>
        private void OnScreenEnter(ZoomableObject interactableScreen)
        {
            interactableScreen.OnZoomBegin();

            currentScreen = interactableScreen;

            ClearAllTargets();
            
            Messenger.Broadcast(GameEvents.OnInteractableZoomBegin, currentScreen);
        }

        /// <summary>
        /// Expects a screen to be active: it calls OnZoomEnd on currentScreen, which is only set by
        /// OnScreenEnter.
        /// </summary>
        public void OnExitScreenButton()
        {
            //Stop interacting with screen interactables
            currentScreen.OnZoomEnd();
            currentScreen = null;

            Messenger.Broadcast(GameEvents.OnInteractableZoomExitButton);
        }

        /// <summary>
        /// Called repeatedly while the button is held, and forwards each movement delta to the
        /// dragged object. With no drag in progress it does nothing.
        /// </summary>
        public void InteractButtonDown(Vector2 delta)
        {                      
            if (isDragging)
            {
                dragObject.WhileDragging(delta);
            }
        }

        public void InteractButtonUp()
        {
            if(isDragging)
            {
                StopDragging();
            }
        }        

        /// <summary>
        /// The object is told first, then the reference is dropped so isDragging turns false before
        /// listeners hear the drag-end broadcast.
        /// </summary>
        private void StopDragging()
        {
            dragObject.OnDragEnd();
            dragObject = null;
            Messenger.Broadcast(GameEvents.OnInteractableDragEnd);
        }

        /// <summary>
        /// Uses the target's own InteractionData when it has any. Otherwise, and when nothing is
        /// targeted, it falls back to the serialized default asset.
        /// </summary>
        public InteractionData GetInteractionIcon()
        {
            if(currentTarget.isInitialized)
            {
                var interactableIcon = currentTarget.targetInteractable.GetInteractionData();

                if(interactableIcon != null)
                {
                    return interactableIcon;
                }
            }

            return _defaultIcon.data;
        }

        /// <summary>
        /// Returns a viewport position (0..1 on each axis) for the on-screen icon, held inside a
        /// 0.1 margin. For example, an object at viewport (1.3, 0.5) in front of the camera is
        /// drawn at (0.9, 0.5).
        /// </summary>
        private Vector2 GetIconAngle(InteractableTarget target)
        {
            //Ignore angle
            if (target.targetObject == null)
            {
                return Vector2.zero;
            }

            // The icon anchor is the interactable's override transform when it asks for one, and
            // otherwise the target object's own position.
            Vector3 viewPos = playerCamera.WorldToViewportPoint(target.targetInteractable.overrideIconPosition ? target.targetInteractable.iconPositionOverride.position : target.targetObject.transform.position);

            // Points behind the camera come back mirrored; mirroring about the view centre puts the icon on the
            // side facing the object.
            if (viewPos.z < 0)
            {
                viewPos.x = 1f - viewPos.x;
                viewPos.y = 1f - viewPos.y;
            }

            // Example behind the camera: (0.2, 0.4, -3) is mirrored to (0.8, 0.6). That is already
            // inside 0.1..0.9, so the clamp leaves it unchanged. The z depth is dropped when the
            // result is returned as a Vector2.
            viewPos.x = Mathf.Clamp(viewPos.x, .1f, .9f);
            viewPos.y = Mathf.Clamp(viewPos.y, .1f, .9f);

            return viewPos;
        }
        
        public Vector2 GetTargetInteractableIconAngle()
        {
            var interactData = currentTarget.interactionData;

            // A null InteractionData counts as no override, so the projected position is used.
            if(interactData == null ? false : interactData.overrideIconPlacement)
            {
                return interactData.staticIconPlacement;
            }

            return GetIconAngle(currentTarget);
        }

        /// <summary>
        /// Interaction stays off from here on, since nothing in this class turns it back on.
        /// Targets are released first so the current interactable still gets OnUntarget.
        /// </summary>
        private void OnPlayerLoseHands()
        {
            _interactionEnabled = false;
            ClearAllTargets();
            interactables.Clear();
        }

        /// <summary>
        /// Also empties the finder, so a stale finder result cannot be re-selected right after a
        /// zoom begins.
        /// </summary>
        private void ClearAllTargets()
        {
            if (currentTarget.isInitialized)
            {
                currentTarget.targetInteractable.OnUntarget();
                currentTarget = new InteractableTarget();
            }

            targetFinder.Clear();
        }

        /// <summary>
        /// Editor-only aid: it draws a small cube at the closest collider point of each
        /// interactable the finder is tracking.
        /// </summary>
        private void OnDrawGizmos()
        {
            if(targetFinder.interactables == null)
            {
                return;
            }

            for(int i = 0; i < targetFinder.interactables.Count; i++)
            {
                Gizmos.DrawCube(targetFinder.interactables[i].closestColliderPosition, Vector3.one * .05f);
            }
        }
    }
}
