/*
 * Moves an AIPath agent to a walkable point near a target transform and follows the target while
 * it moves. OnExecute fails if the target is null or no path reaches it; otherwise SetTargetPoint
 * picks a point and movement is enabled. Each update picks a new point if the target is farther
 * than targetRadius from the current one. The task succeeds when the agent reports arrival or gets
 * within 0.5 units of the point horizontally.
 */
using UnityEngine;

using Pathfinding;

using NodeCanvas.Framework;

using ParadoxNotion.Design;
using GALRANIA.WorldGen;
using GALRANIA.Utils;

namespace GALRANIA.ActionTasks
{
	[Category("Pathfinding")]
	public class MoveToPointNearTarget : ActionTask 
	{
        [BlackboardOnly] public BBParameter<Transform> thisTransform;
        [BlackboardOnly] public BBParameter<float> moveSpeed;
        [BlackboardOnly] public BBParameter<Transform> target;

        [BlackboardOnly] public BBParameter<AIPath> pathfinder;

        [Tooltip("distance from target")] [BlackboardOnly] public BBParameter<float> targetRadius;

        /// <summary>
        /// This is the snapped destination, and it is also the reference for measuring how far the
        /// target has strayed.
        /// </summary>
        private Vector3 targetPoint;

        protected override void OnExecute()
		{
            if(this.target.value == null)
			{
                EndAction(false);
                return;
			}

            if(PathfindingUtilities.PathExists(this.thisTransform.value.position, this.target.value.position) == false)
			{
                Debug.LogError("No path to target");
                EndAction(false);
                return;
			}
            var path = this.pathfinder.value;

            this.SetTargetPoint();

            path.maxSpeed = this.moveSpeed.value;
            path.canSearch = true;
            path.canMove = true;
        }

        protected override void OnUpdate()
		{
            // if the target moves more than the threshold update our target point
            if(Vector3.Distance(this.targetPoint, this.target.value.position) > this.targetRadius.value)
			{
                this.SetTargetPoint();
			}

            // Either condition ends the task with success. The 0.5 check uses
            // GetNormalizedDistance, so a height difference between the point and the agent does
            // not hold up completion.
            if(this.pathfinder.value.reachedDestination || this.GetNormalizedDistance() < 0.5f)
			{
                EndAction(true);
			}
		}

        protected override void OnStop(bool interrupted)
        {
            this.StopMoving();
        }

        private void StopMoving()
        {
            this.pathfinder.value.destination = this.thisTransform.value.position;

            this.pathfinder.value.canSearch = false;
            this.pathfinder.value.canMove = false;
        }

        private void SetTargetPoint()
        {
            // get a random point outside of the circle but within the target area

            this.targetPoint = Utilities.GetRandomPointInArcNearTarget(this.thisTransform.value.position, this.target.value.position, 1f, this.targetRadius.value);
            // Snaps the arc point onto the nearest walkable graph node's surface so the destination is
            // reachable.
            this.targetPoint = AstarPath.active.GetNearest(this.targetPoint, NNConstraint.Default).node.RandomPointOnSurface();

            var path = this.pathfinder.value;

            path.destination = this.targetPoint;
        }

        /// <summary>
        /// Measures horizontal distance only, because the point's y is replaced with the agent's y.
        /// Example: a point at (3, 0, 4) and an agent at (0, 2, 0) give 5, rather than the 3D
        /// distance of about 5.39.
        /// </summary>
        private float GetNormalizedDistance()
		{
            var pos = this.targetPoint;
            pos.y = this.thisTransform.value.position.y;

            return Vector3.Distance(pos, this.thisTransform.value.position);
		}
	}
}
