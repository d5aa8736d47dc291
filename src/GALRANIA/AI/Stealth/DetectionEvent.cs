/*
 * Records which stealth emitter was detected and the frame it happened on. The noise subclass adds
 * the noise level and the distance to the emitter.
 */
using UnityEngine;

namespace GALRANIA.AI.Stealth {
    [System.Serializable]
    public class DetectionEvent {
        [SerializeField]
        private StealthEmitter _detectedObject;

        [SerializeField]
        private int _detectionTime;

        public StealthEmitter detectedObject {
            get { return _detectedObject; }
        }

        public int detectionTime {
            get { return _detectionTime; }
        }

        public DetectionEvent(StealthEmitter detectedObject) {
            _detectedObject = detectedObject;
            // The frame number, not the time, is stored, matching the frame-based window in
            // StealthDetector.
            _detectionTime = Time.frameCount;
        }
    }
    
    /// <summary>
    /// Built by NoiseEmitter with the distance measured between the two transforms when the trigger
    /// was entered.
    /// </summary>
    public class NoiseDetectionEvent : DetectionEvent {
        private NoiseLevel _noiseStrength;
        float distanceFromEmitter;
        
        public NoiseLevel noiseLevel {
            get { return _noiseStrength; }
        }

	    public float distance {
            get { return distanceFromEmitter; }
        }
        
        public NoiseDetectionEvent(NoiseLevel noiseStrength, float distanceFromEmitter, StealthEmitter detectedObject) : base(detectedObject) {
            _noiseStrength = noiseStrength;
            this.distanceFromEmitter = distanceFromEmitter;
        }
    }
}
