/*
 * Makes an entity glance from side to side around the level heading it had when the action
 * started. Each turn picks a random yaw and pitch offset from that heading, alternating the sign
 * of the yaw. The entity speeds up toward the target, slows down inside a small angle, then waits
 * before choosing the next turn. The action never ends itself.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Pathfinding;

namespace GALRANIA.ActionTasks
{
    [Category("Entity")]
    public class LookLeftAndRight : ActionTask
    {
        public BBParameter<Transform> thisTransform;
        public BBParameter<float> turnSpeed;
        public BBParameter<float> turnAcceleration;
        public BBParameter<float> minTurnDistance;
        public BBParameter<float> maxTurnDistance;
        public BBParameter<float> timeBetweenTurns;
        public BBParameter<float> minUpAngle;
        public BBParameter<float> maxUpAngle;

        private enum LookDirection
        {
            left,
            right
        }
        
        /// <summary>
        /// Flipped each time a target is chosen, so turns alternate sides. It is not reset in
        /// OnExecute, so a restarted action continues the alternation.
        /// </summary>
        LookDirection targetDirection;
        Quaternion startRotation;
        Quaternion targetRotation;
        Quaternion straightAhead;
        /// <summary>
        /// Within 3 degrees of the target the entity brakes instead of speeding up.
        /// </summary>
        float decelerateAngle = 3f;
        /// <summary>
        /// Time spent settled at the current target; a new turn starts once it exceeds
        /// timeBetweenTurns.
        /// </summary>
        float timeSinceReachedTarget;
        /// <summary>
        /// The Slerp rate, ramped up and down by turnAcceleration and set back to 0 on each new
        /// turn.
        /// </summary>
        float speed;

        protected override void OnExecute()
        {
            // Pitch is zeroed so every turn is measured from a level view, whatever the entity was
            // looking at.
            var euler = thisTransform.value.rotation.eulerAngles;
            euler.x = 0f;
            straightAhead = Quaternion.Euler(euler);
            startRotation = straightAhead;
            timeSinceReachedTarget = 0f;
            SetDirection();
        }

        protected override void OnUpdate()
        {
            Accelerate();
            thisTransform.value.rotation = Quaternion.Slerp(thisTransform.value.rotation, targetRotation, Time.deltaTime * speed);

            // Settling time also counts when the entity has braked to a stop short of the target
            // inside the 3-degree zone. Zero speed would otherwise stall the Slerp, and the next
            // turn would never begin.
            if(ReachedTarget() || (RemainingAngle() < decelerateAngle && speed <= 0f))
            {
                timeSinceReachedTarget += Time.deltaTime;
                if(timeSinceReachedTarget > timeBetweenTurns.value)
                {
                    SetDirection();
                }
            }
        }

        void SetDirection()
        {
            // Yaw about world up is applied before the level heading, and pitch about the local
            // left axis after it. For example, a yaw of 40 and a pitch of 10 look 40 degrees to
            // one side and tilt 10 degrees upward.
            if (targetDirection == LookDirection.left)
            {
                targetRotation = Quaternion.AngleAxis(Random.Range(minTurnDistance.value, maxTurnDistance.value), Vector3.up) 
                    * straightAhead * Quaternion.AngleAxis(Random.Range(minUpAngle.value, maxUpAngle.value), Vector3.left);
                targetDirection = LookDirection.right;
            }
            else
            {
                targetRotation = Quaternion.AngleAxis(-Random.Range(minTurnDistance.value, maxTurnDistance.value), Vector3.up)
                    * straightAhead * Quaternion.AngleAxis(Random.Range(minUpAngle.value, maxUpAngle.value), Vector3.left);
                targetDirection = LookDirection.left;
            }

            // Resetting the timer and speed makes each turn start from rest.
            startRotation = thisTransform.value.rotation;
            timeSinceReachedTarget = 0f;
            speed = 0f;
        }

        bool ReachedTarget()
        {
            return RemainingAngle() <= 0.5f;
        }

        void Accelerate()
        {
            // Inside the zone, speed falls by turnAcceleration per second and is clamped at 0. For
            // example, acceleration 2 stops a speed of 4 in 2 seconds.
            if(RemainingAngle() < decelerateAngle)
            {
                speed -= turnAcceleration.value * Time.deltaTime;

                if (speed < 0f)
                {
                    speed = 0f;
                }

                return;
            }

            // Outside the zone, speed climbs by turnAcceleration per second until it reaches
            // turnSpeed, which it can pass by up to one frame's increment.
            if (speed < turnSpeed.value)
            {
                speed += turnAcceleration.value * Time.deltaTime;
            }
        }

        float RemainingAngle()
        {
            // Angle in degrees between the current facing and the target, from 0 to 180.
            return Quaternion.Angle(targetRotation, thisTransform.value.rotation);
        }
    }
}
