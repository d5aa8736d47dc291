/*
 * Each update sets an A* AIPath's max speed from the distance between two transforms. Beyond the
 * max distance it uses the max speed, and inside the min distance it uses the min speed. In
 * between it interpolates linearly. The task never calls EndAction, so it keeps adjusting until
 * the graph stops it.
 */
using GALRANIA.Utils;
using Pathfinding;
using UnityEngine;

using NodeCanvas.Framework;

using ParadoxNotion.Design;

namespace GALRANIA.ActionTasks
{
	[Category("Pathfinding")]
	[Description("Use this to set a min and max speed based on some min and max distance from a target. Will clamp speed at min and max if distance is outside of the ratio")]
	public class ChangeSpeedBasedOnDistance : ActionTask 
	{
        [BlackboardOnly] public BBParameter<Transform> thisTransform;
        [BlackboardOnly] public BBParameter<Transform> target;
        [BlackboardOnly] public BBParameter<SpeedDistanceMap> min;
        [BlackboardOnly] public BBParameter<SpeedDistanceMap> max;
        [BlackboardOnly] public BBParameter<AIPath> pathfinder;

        protected override void OnUpdate()
		{
            float distance = Vector3.Distance(thisTransform.value.position, target.value.position);

            // This is checked before the min case, so if max.distanceToTarget is set below min's,
            // any distance above max takes the max speed.
            if (distance > max.value.distanceToTarget)
			{
                this.pathfinder.value.maxSpeed = max.value.speed;
                return;
			}

            if (distance < min.value.distanceToTarget)
			{
                this.pathfinder.value.maxSpeed = min.value.speed;
                return;
			}

            // final way to calculate speed
            float factor = ((distance - min.value.distanceToTarget) / (max.value.distanceToTarget - min.value.distanceToTarget));

            // Example: min (2 units, speed 1), max (10 units, speed 5) and a distance of 6 give
            // factor (6 - 2) / 8 = 0.5, so speed is 1 + 4 × 0.5 = 3.
            this.pathfinder.value.maxSpeed = (min.value.speed + (((max.value.speed - min.value.speed) * factor)));
        }
	}
}
