/*
 * Moves one spawned fish inside its FishTank, which calls OnUpdate every frame. While the fish is
 * inside the tank bounds, it either swims forward or drifts slowly, and it may randomly switch
 * between the two after a cooldown. Once it leaves the bounds, it turns toward the tank centre at
 * a reduced speed until it is back inside.
 */
using UnityEngine;

namespace GALRANIA.Entities {
    
    [System.Serializable]
    public class Fish {

        [SerializeField] private FishBehavior currentBehavior;
        
        [SerializeField] private MinMax swimSpeed = new MinMax(0.3f, 0.7f);

        private float currentSpeed;

        [SerializeField] private float speedWhileTurning = 0.25f;

        private FishTank parent;

        private GameObject fishObject;

        private bool outOfBounds;
        private Vector3 returnToBoundsDirection;

        [SerializeField]
        private float turnSpeed = 2f;

        private float lastBehaviorSwitchTime;
        private float minSecondsBetweenBehaviorSwitch = 5f;

        private Vector3 randomDriftDirection;

        /// <summary>
        /// Each read returns a new random rate, so every frame's easing step uses a slightly
        /// different factor.
        /// </summary>
        private float acceleration => Random.Range(0.1f, 0.2f);
        private float deceleration => Random.Range(0.2f, 0.25f);

        private float targetSpeed;

        /// <summary>
        /// Field initializers run before this body, so swimSpeed already holds its default range
        /// here. The fish starts at full target speed instead of accelerating from zero.
        /// </summary>
        public Fish(FishTank parent, GameObject fishObject) {
            this.parent = parent;
            this.fishObject = fishObject;
            this.targetSpeed = swimSpeed.Get();
            this.currentSpeed = targetSpeed;
        }

        public void OnUpdate() {

            Transform fishTransform = fishObject.transform;
            
            // The same call runs both the behaviour step and the switch roll, so a fish never
            // changes behaviour while it is out of bounds.
            if (parent.IsInBounds(fishObject)) {
                
                switch (currentBehavior) {
                    case FishBehavior.moving:
                        Swim();
                        break;
                    case FishBehavior.chilling:
                        Chill();
                        break;
                }

                outOfBounds = false;
                
                ChangeBehavior();
            }
            else {
                // The heading is captured only on the first frame out of bounds and then kept
                // fixed until the fish re-enters, so it does not keep re-aiming as it moves.
                if (!outOfBounds) {
                    returnToBoundsDirection = parent.tankCenter.position - fishTransform.position;
                    outOfBounds = true;
                }
                fishTransform.rotation = Quaternion.Slerp(fishTransform.rotation, Quaternion.LookRotation(returnToBoundsDirection), Time.deltaTime * turnSpeed);
                fishTransform.Translate(0, 0, speedWhileTurning * Time.deltaTime);
                // Leaving currentSpeed at the turning speed means Swim eases back up from it after
                // the fish returns.
                currentSpeed = speedWhileTurning;
            }
        }

        private void Swim() {
            Transform fishTransform = fishObject.transform;
            
            // The fish only ever speeds up here. If a new targetSpeed is lower than the current
            // speed, the fish keeps its faster pace.
            if (currentSpeed < targetSpeed) {
                currentSpeed = Mathf.Lerp(currentSpeed, targetSpeed, Time.deltaTime * acceleration);
            }
            
            fishTransform.Translate(0, 0, currentSpeed * Time.deltaTime);
        }

        private void Chill() {
            Transform fishTransform = fishObject.transform;

            // The speed eases toward zero but stops updating once it falls to 0.05 or below, so a
            // chilling fish still creeps forward a little.
            if (currentSpeed > 0.05f) {
                currentSpeed = Mathf.Lerp(currentSpeed, 0f, Time.deltaTime * deceleration);
            }
            
            // Translate works in local space, so the drift is sideways and vertical relative to
            // the fish, on top of the slow forward motion.
            fishTransform.Translate(randomDriftDirection.x * Time.deltaTime, randomDriftDirection.y * Time.deltaTime, currentSpeed * Time.deltaTime);
        }

        private void ChangeBehavior() {
            // The integer Random.Range(0, 100) returns 0–99, so values 76–99 pass, which is 24%
            // per frame. The cooldown also has to pass, and with lastBehaviorSwitchTime starting
            // at 0, the first switch can only happen after 5 seconds of game time.
            if (Random.Range(0, 100) > 75 && Time.time - lastBehaviorSwitchTime > minSecondsBetweenBehaviorSwitch) {
                if (currentBehavior == FishBehavior.chilling) {
                    currentBehavior = FishBehavior.moving;
                    // Each swim phase rolls a fresh target speed from swimSpeed.
                    targetSpeed = swimSpeed.Get();
                }
                else {
                    currentBehavior = FishBehavior.chilling;
                    randomDriftDirection = new Vector3(Random.Range(-0.05f, 0.05f), Random.Range(-0.05f, 0.05f), 0);
                }

                lastBehaviorSwitchTime = Time.time;
                // The integer overload returns 3–6, so the next cooldown is a whole number of
                // seconds.
                minSecondsBetweenBehaviorSwitch = Random.Range(3, 7);
            }
        }

        public void Kill() {
            Object.Destroy(fishObject);
        }
        
    }
}
