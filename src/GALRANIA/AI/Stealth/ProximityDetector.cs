/*
 * Finds ProximityEmitter objects in two ways: on trigger entry, and with a box overlap of the
 * trigger's bounds every 0.25 seconds. Each emitter found notifies the listeners and is added to
 * the history.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.AI.Stealth {
    public class ProximityDetector : StealthDetector<DetectionEvent> {

        [SerializeField]
        private Collider proximityTrigger;

        [SerializeField, Tooltip("A list of colliders that should be ignored. Useful if the detector is a component on an object using a layer that will be detected.")]
        private List<Collider> ignoreSelfColliders;

        [SerializeField]
        private LayerMask detectionLayers;

        /// <summary>
        /// The sweep stores at most five colliders; anything beyond that is not seen in that sweep.
        /// </summary>
        readonly Collider[] cachedUpdateColliders = new Collider[5];
        private float timeLeft;
        private float detectTimeSlice = 0.25f;

        protected override void Initialize() {
            base.Initialize();
            proximityTrigger.isTrigger = true;
        }

        public void DetectEvent(DetectionEvent detectionEvent) {

            for (int i = 0; i < _listeners.Count; i++) {
                _listeners[i].Invoke(detectionEvent);
            }

            PushEvent(detectionEvent);
            frameLastDetected = Time.frameCount;
        }

        void OnTriggerEnter(Collider other) {
            // Shifts the layer index into a bit and tests it against the mask. Example: layer 8
            // gives 256. The ignore list is checked only in the sweep, not here.
            if (((1 << other.gameObject.layer) & detectionLayers) != 0) {

                ProximityEmitter emitter = other.GetComponentInChildren<ProximityEmitter>();
                
                if (emitter != null) {
                    DetectEvent(new DetectionEvent(emitter));
                }
            }
        }
        
        //Use overlaps
        private void Update() {
            
            // The sweep runs once per slice; in the frames between, the remaining time is only
            // counted down.
            if (timeLeft > 0f) {
                timeLeft -= Time.deltaTime;
                return;
            }
            
            timeLeft = detectTimeSlice;
            
            // The overlap uses the trigger's axis-aligned bounds with no rotation and skips
            // trigger colliders.
            Physics.OverlapBoxNonAlloc(proximityTrigger.bounds.center, proximityTrigger.bounds.extents, cachedUpdateColliders, Quaternion.identity, detectionLayers, QueryTriggerInteraction.Ignore);

            // The whole array is scanned because the non-allocating call fills only as many slots
            // as it hits, leaving the rest null.
            for (int i = 0; i < cachedUpdateColliders.Length; i++) {
                if ((cachedUpdateColliders[i] != null) && (!ignoreSelfColliders.Contains(cachedUpdateColliders[i]))) {
                    ProximityEmitter emitter = cachedUpdateColliders[i].GetComponentInChildren<ProximityEmitter>();

                    if (emitter != null) {
                        DetectEvent(new DetectionEvent(emitter));
                    }
                }
            }
            
            // Clearing prevents colliders from this sweep being reported again by the next one
            // when it finds fewer hits.
            Array.Clear(cachedUpdateColliders, 0, cachedUpdateColliders.Length);
        }
    }
}
