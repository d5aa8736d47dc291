/*
 * Holds a detection level clamped between 0 and 100. A proximity detection raises it straight to
 * the maximum and notifies listeners with the detected object, but only when the level was below
 * the maximum.
 */
using GALRANIA.Messages;
using UnityEngine;
using UnityEngine.Assertions;

namespace GALRANIA.AI.Stealth {
    public class StealthMeter : MonoBehaviour {

        [SerializeField]
        private bool detectsNoise;

        [SerializeField]
        private float currentDetectionLevel;

        [SerializeField]
        private bool detectsProximity;

        [SerializeField]
        private ProximityDetector proximityDetector;

        public const int MAX_DETECTION = 100;

        StealthChangeListener detectionListeners;

        public float detectionLevel {
            get { return currentDetectionLevel; }
        }

        void Start() {
            if (detectsProximity) {
                // Proximity events reach the meter only through this listener, which is registered
                // once in Start.
                proximityDetector.RegisterListener(OnProximityDetected);
            }
        }

        void OnProximityDetected(DetectionEvent proximityEvent) {
            // At the maximum, repeated proximity events do not notify again until the level is
            // lowered.
            if (currentDetectionLevel >= MAX_DETECTION) {
                currentDetectionLevel = MAX_DETECTION;
                return;
            }

            currentDetectionLevel = MAX_DETECTION;

            Debug.Log("Proximity event detected!");

            if (detectionListeners != null) {
                detectionListeners(proximityEvent.detectedObject, currentDetectionLevel);
            }
        }

        public void RegisterListener(StealthChangeListener detectionListener) {
            detectionListeners += detectionListener;
        }

        public void UnregisterListener(StealthChangeListener detectionListener) {
            detectionListeners -= detectionListener;
        }

        /// <summary>
        /// Example: 130 is clamped to 100, and lowering 20 by 30 gives -10, which becomes 0.
        /// Listeners are not notified by this path.
        /// </summary>
        public void SetDetectionLevel(float amount) {
            if (amount < 0f) {
                amount = 0f;
            }
            
            if (amount > MAX_DETECTION) {
                amount = MAX_DETECTION;
            }

            currentDetectionLevel = amount;
        }

        public void DecreaseDetectionLevel(float amount) {
            SetDetectionLevel(currentDetectionLevel - amount);
        }
    }
}
