/*
 * Makes a GameObject something cameras can notice. While enabled, it is registered with the
 * LookObjectController, which calls CheckCamera for each camera. Each call adds this camera to
 * detectingCameras or removes it, and isObserved is derived from that list. onSpotted fires when a
 * camera newly sees the object, onBecomeVisible when the first camera does, and onBecomeHidden
 * when the last one stops. A player blink drops all player cameras at once, and disabling the
 * object clears every camera and reports it hidden.
 */
using GALRANIA.Messages;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.LookObjects
{
    public class LookObject : MonoBehaviour
    {
        public string lookObjectName;
        [SerializeField]
        private string _label;
        public List<LookCollider> lookColliders;

        public LookDetector lastDetector { get; private set; }
        /// <summary>
        /// Cameras that saw the object in their latest check; isObserved turns false only once this
        /// list is empty.
        /// </summary>
        public List<LookCamera> detectingCameras { get; private set; }
        public float lastDetectedTime { get; private set; }
        public string label { get { return _label; } }
        public bool IsObserved { get { return isObserved; } }

        private LookObjectController lookController { get { return GameServices.lookObjectController; } }
        /// <summary>
        /// Backs IsObserved; it is true while at least one camera has been recorded since the
        /// object last became hidden.
        /// </summary>
        private bool isObserved;

        public LookObjectBecomeVisibleEvent onBecomeVisible;
        public LookObjectBecomeHiddenEvent onBecomeHidden;
        public LookObjectIsSeenEvent onSpotted;

        private void Awake()
        {
            // The colliders are set up here so their point buffers exist before the controller's
            // first check.
            for(int i = 0; i < lookColliders.Count; i++)
            {
                lookColliders[i].Initialize();
            }

            detectingCameras = new List<LookCamera>();

            // Logging handlers are attached first, ahead of any subscriber added after Awake.
            onBecomeVisible += (LookDetector lookDetector) =>
            {
                Debug.Log(String.Format("Look object '{0}' became visible", name));
            };

            onBecomeHidden += delegate ()
            {
                Debug.Log(String.Format("Look object '{0}' became hidden", name));
            };

            onSpotted += delegate (LookDetector lookDetector)
            {
                Debug.Log(String.Format("Look object '{0}' was spotted", name));
            };
        }

        private void OnEnable()
        {
            for (int i = 0; i < lookColliders.Count; i++)
            {
                lookColliders[i].collider.enabled = true;
            }

            lookController.AddLookObject(this);
            // Blink messages reach OnPlayerBlink only while the object is enabled.
            Messenger.AddListener(GameEvents.PLAYER_BLINKED, OnPlayerBlink);
            Debug.Log(String.Format("LookObject enabled: '{0}'", name));
        }

        private void OnDisable()
        {
            // Clearing first lets OnCameraLosesSight see an empty list, so a previously observed
            // object raises onBecomeHidden before it leaves the registry.
            detectingCameras.Clear();
            if(isObserved == true)
            {
                OnCameraLosesSight();
            }

            for (int i = 0; i < lookColliders.Count; i++)
            {
                lookColliders[i].collider.enabled = false;
            }

            lookController.RemoveLookObject(this);
            Messenger.RemoveListener(GameEvents.PLAYER_BLINKED, OnPlayerBlink);
            Debug.Log(String.Format("LookObject disabled: '{0}'", name));
        }

        /// <summary>
        /// Returns whether this camera sees the object now. A miss removes only this camera; other
        /// cameras keep the object observed. For example, with a player camera and an NPC camera
        /// both listed, an NPC miss leaves the player entry, so onBecomeHidden does not fire.
        /// </summary>
        public bool CheckCamera(LookCamera camera)
        {
            if (camera.CanSeeObject(this) == true)
            {                
                OnVisibleFromCamera(camera);

                return true;
            }
            
            if(detectingCameras.Contains(camera) == true)
            {
                detectingCameras.Remove(camera);
            }            

            OnCameraLosesSight();
            return false;
        }

        private void OnVisibleFromCamera(LookCamera camera)
        {
            // onSpotted fires only when this camera goes from not seeing to seeing the object, not
            // on each check it stays visible.
            if (detectingCameras.Contains(camera) == false)
            {
                detectingCameras.Add(camera);
                onSpotted?.Invoke(camera.thisDetector);
            }

            if (isObserved == false)
            {
                isObserved = true;
                onBecomeVisible?.Invoke(camera.thisDetector);
            }

            // lastDetector is the last camera to see the object in a check, and that detector's
            // observe time is stamped with the same time.
            lastDetector = camera.thisDetector;
            lastDetector.SetObserveTime(Time.time);
            lastDetectedTime = Time.time;
        }

        private void OnCameraLosesSight()
        {
            if (detectingCameras.Count == 0 && isObserved == true)
            {
                isObserved = false;
                onBecomeHidden?.Invoke();
            }
        }

        public void OnCameraDisabled(LookCamera camera)
        {
            if (detectingCameras.Contains(camera) == true)
            {
                detectingCameras.Remove(camera);
            }
                        
            OnCameraLosesSight();
        }

        private void OnDrawGizmosSelected()
        {
            for (int i = 0; i < lookColliders.Count; i++)
            {
                // Uses its own temporary array, so the gizmo works without Initialize and leaves
                // the runtime buffers alone.
                int arraySize = LookObjectController.BaseColliderSize + (lookColliders[i].subdivisions * 4);
                Vector3[] collPoints = new Vector3[arraySize];
                LookObjectController.GetColliderBoundsNoAlloc(lookColliders[i].collider, lookColliders[i].subdivisions, collPoints);

                for (int j = 0; j < collPoints.Length; j++)
                {
                    Gizmos.DrawCube(collPoints[j], Vector3.one * 0.1f);
                }
            }
        }

        private void OnPlayerBlink()
        {
            // Walks backwards so RemoveAt does not shift entries still to be visited; NPC cameras
            // stay in the list.
            for(int i = detectingCameras.Count - 1; i >= 0; i--)
            {
                if(detectingCameras[i].isPlayerCamera)
                {
                    detectingCameras.RemoveAt(i);
                }
            }

            OnCameraLosesSight();
        }

        /// <summary>
        /// Checks this object against every registered camera at once, outside the per-frame pass.
        /// </summary>
        public void RequestUpdate()
        {
            lookController.CheckObject(this);
        }

        /// <summary>
        /// Reads the list from the latest checks rather than testing visibility again.
        /// </summary>
        public bool IsSeenByPlayer()
        {
            for (int i = 0; i < detectingCameras.Count; i++)
            {
                if(detectingCameras[i].isPlayerCamera)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
