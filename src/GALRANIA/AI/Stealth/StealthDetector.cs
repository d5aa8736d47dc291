/*
 * Base for detectors. It keeps a list of listeners and a capped history of detection events. A
 * detection counts as current for three frames after the last one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.AI.Stealth {
    public class StealthDetector<T> : MonoBehaviour where T : DetectionEvent {

        [Tooltip("The max number of detection events to store"), SerializeField, Range(1,256)]
        private int maxHistory = 16;

        protected List<Action<T>> _listeners;
        protected List<DetectionEvent> detectionEvents;

        private int detectionFrameBuffer = 3;
        
        public bool hasDetectionEvent {
            // Example: a detection on frame 100 stays reported through frame 103. It also requires
            // a non-empty history.
            get { return Time.frameCount <= frameLastDetected + detectionFrameBuffer && (detectionEvents != null && detectionEvents.Count > 0); }
        }

        public int checkFrameCount {
            get { return Time.frameCount; }
        }

        public int frameLastDetected { get; protected set; }

        /// <summary>
        /// Awake only calls Initialize, so subclasses extend setup by overriding it and calling
        /// base first.
        /// </summary>
        void Awake() {
            Initialize();
        }

        protected virtual void Initialize() {
            _listeners = new List<Action<T>>();
            detectionEvents = new List<DetectionEvent>(10);
        }

        public void RegisterListener(Action<T> listener) {
            _listeners.Add(listener);
        }

        public void UnregisterListener(Action<T> listener) {
            _listeners.Remove(listener);
        }
        
        protected void PushEvent(DetectionEvent detectionEvent) {
            // Once the history reaches maxHistory (16 by default), the oldest event is removed
            // before the new one is added.
            if (detectionEvents.Count >= maxHistory) {
                detectionEvents.RemoveAt(0);
            }
            detectionEvents.Add(detectionEvent);
        }

        public DetectionEvent GetLatestEvent() {
            // Throws on an empty history; hasDetectionEvent being true guarantees at least one
            // entry.
            return detectionEvents[detectionEvents.Count - 1];
        }
    }
}
