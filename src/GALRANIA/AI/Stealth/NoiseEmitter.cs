/*
 * Makes noise by enabling a trigger sphere for a set time, with its radius chosen by the noise
 * level. Each NoiseDetector that enters the sphere while it is enabled receives an event holding
 * the distance between the two transforms.
 */
using System.Collections;
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.AI.Stealth {
    public class NoiseEmitter : StealthEmitter {

        NoiseLevel _noiseLevel;

        //The range in meters that the emitter can be heard based on it's strength
        public float crouchNoiseDistance = 1f;
        public float walkNoiseDistance = 2f;
        public float sprintNoiseDistance = 3f;

        SphereCollider _noiseTrigger;

        /// <summary>
        /// The trigger's enabled state is the only record of an active noise.
        /// </summary>
        public bool isEmitting {
            get { return _noiseTrigger.enabled; }
        }

        Coroutine noiseRoutine;

        protected override void Initialize() {
            base.Initialize();
            // The trigger starts disabled, so nothing is heard until BroadcastNoise runs.
            _noiseTrigger = Utilities.FindOrCreateComponent<SphereCollider>(gameObject);
            _noiseTrigger.enabled = false;
            _noiseTrigger.isTrigger = true;
        }

        public void BroadcastNoise(float duration, NoiseLevel strength) {
            // While a noise is active, new broadcasts are ignored; a louder noise does not extend
            // or enlarge the current one.
            if (isEmitting) { return; }
            
            _noiseLevel = strength;
            noiseRoutine = StartCoroutine(EnableNoiseTrigger(duration, strength));
        }

        void OnDisable() {
            // A disabled object stops its coroutines, so the active noise ends here.
            if (_noiseTrigger != null) {
                _noiseTrigger.enabled = false;
            }
        }

        NoiseDetectionEvent GetNoiseEvent(float distance, StealthEmitter target) { 
            if (isEmitting) {
                return new NoiseDetectionEvent(_noiseLevel, distance, target);
            }

            // Returns null when no noise is active; OnTriggerEnter checks isEmitting first, so it
            // never passes this null on.
            return null;
        }
        
        void OnTriggerEnter(Collider other) {
            
            NoiseDetector listener = other.gameObject.GetComponent<NoiseDetector>();

            if (listener != null && isEmitting) {
                // The detector compares this distance against its own limit, so a large radius
                // alone does not guarantee the noise is heard.
                listener.HearEvent(GetNoiseEvent(Vector3.Distance(transform.position, other.transform.position), this));
            }
        }

        IEnumerator EnableNoiseTrigger(float duration, NoiseLevel strength) {
            switch (strength) {
                case NoiseLevel.crouch:
                    _noiseTrigger.radius = crouchNoiseDistance;
                    break;
                case NoiseLevel.walk:
                    _noiseTrigger.radius = walkNoiseDistance;
                    break;
                case NoiseLevel.sprint:
                    _noiseTrigger.radius = sprintNoiseDistance;
                    break;
                default:
                    // Any level not listed falls back to a one-unit radius.
                    _noiseTrigger.radius = 1f;
                    break;
            }
            
            _noiseTrigger.enabled = true;

            yield return new WaitForSeconds(duration);
            // If the object is disabled before this point, OnDisable turns the trigger off
            // instead.
            _noiseTrigger.enabled = false;
        }
    }
}
