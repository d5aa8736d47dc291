/*
 * Accepts noise events that are within its maximum distance and adds them to the detection
 * history.
 */
using UnityEngine;

namespace GALRANIA.AI.Stealth {
    public class NoiseDetector : StealthDetector<DetectionEvent> {

        [SerializeField] private float maxDetectionDistance = 1f;

        public void HearEvent(NoiseDetectionEvent detectionEvent) {
            
            // Events farther away than the limit are dropped. This detector does not call its
            // registered listeners.
            if(detectionEvent.distance > maxDetectionDistance)
                return;
            
            PushEvent(detectionEvent);
            frameLastDetected = Time.frameCount;
        }
    }
}
