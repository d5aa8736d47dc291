/*
 * Turns an entity each frame to face a point above the player's position. When clamping is on, it
 * holds the pitch within maxUpwardsRotation degrees of level. The action never ends on its own, so
 * it keeps tracking until stopped.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Pathfinding;

namespace GALRANIA.ActionTasks
{
    [Category("Entity"), Description("Causes the entity to look towards another entity")]
    public class LookAtPlayerNaturally : ActionTask
    {
        public BBParameter<Transform> thisTransform;
        public BBParameter<Transform> playerTransform;
        public BBParameter<float> turnSpeed;
        public BBParameter<float> playerHeadOffset;
        public BBParameter<bool> clampUpwardsRotation;
        public BBParameter<float> maxUpwardsRotation;

        protected override void OnExecute()
        {
            
        }

        protected override void OnUpdate()
        {
            var relativePos = playerTransform.value.position - thisTransform.value.position;
            // Raises the aim point above the player's pivot by the head offset.
            relativePos.y += playerHeadOffset.value;
            // Each frame moves the fraction deltaTime × turnSpeed of the remaining turn. For
            // example, turnSpeed 5 at 60 fps covers about 8% of the remaining angle per frame, so
            // the turn eases out.
            thisTransform.value.rotation = Quaternion.Slerp(thisTransform.value.rotation, Quaternion.LookRotation(relativePos), Time.deltaTime * turnSpeed.value);

            if (clampUpwardsRotation.value)
            {
                var rotation = thisTransform.value.rotation;
                Vector3 euler = rotation.eulerAngles;
                // Euler x runs from 0 to 360, and upward pitch shows up as 360 minus the angle.
                // With a max of 30, anything from 180 up to 330 snaps to 330. Values under 180 are
                // downward pitch and are capped at 30, so both directions are limited.
                if (euler.x >= 180f)
                {
                    if (euler.x < (360f - maxUpwardsRotation.value))
                    {
                        euler.x = 360f - maxUpwardsRotation.value;
                    }
                }
                else if (euler.x >= maxUpwardsRotation.value)
                {
                    euler.x = maxUpwardsRotation.value;
                }

                thisTransform.value.rotation = Quaternion.Euler(euler);
            }
        }
    }
}
