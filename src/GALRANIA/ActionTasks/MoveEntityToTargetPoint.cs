/*
 * Drives an IAstarAI toward a blackboard point and keeps following that point as it changes.
 * OnExecute fails at once when PathfindingUtilities reports no path; otherwise SetTargetPoint
 * gives the agent its destination and speed. Each update first tracks stillness and then
 * re-targets if the point has drifted. The task succeeds within 0.5 units of the point or after a
 * second without moving, and fails once the path disappears. OnStop halts the agent and clears the
 * stall timer.
 */
using UnityEngine;

using Pathfinding;

using NodeCanvas.Framework;

using ParadoxNotion.Design;
using GALRANIA.Utils;
using RootMotion.FinalIK;

namespace GALRANIA.ActionTasks
{
	[Category("Pathfinding")]
	[Description("Moves the given entity transform to a target point; handles the target point changing")]
	public class MoveEntityToTargetPoint : ActionTask 
	{
        [BlackboardOnly] public BBParameter<Transform> thisTransform;
        [BlackboardOnly] public BBParameter<float> moveSpeed;
        [BlackboardOnly] public BBParameter<Vector3> targetPoint;
        [BlackboardOnly] public BBParameter<IAstarAI> pathfinder;


        /// <summary>
        /// This is the position at the end of the previous update and is compared by
        /// CheckTimeWithoutMoving. It is not reset in OnExecute, so the first update of a new run
        /// compares against the last value stored, or the origin on the very first run.
        /// </summary>
        private Vector3 lastPosition;
        private Vector3 currentPosition => thisTransform.value.position;
        /// <summary>
        /// Holds the point last handed to the agent, so that UpdateTargetPoint can detect changes
        /// to the blackboard value.
        /// </summary>
        private Vector3 currentTargetPoint;

        private float timeWithoutMoving;

        /// <summary>
        /// One second of accumulated stillness counts as stopped, and OnUpdate treats that as
        /// success, not failure.
        /// </summary>
        private bool isStopped => timeWithoutMoving >= 1f;


        protected override void OnExecute()
		{
            this.currentTargetPoint = this.targetPoint.value;

            if (PathfindingUtilities.PathExists(this.currentPosition, this.targetPoint.value) == false)
			{
                EndAction(false);
                return;
			}

            this.SetTargetPoint();
		}

        private void SetTargetPoint()
        {
            var ai = this.pathfinder.value;

            ai.destination = this.targetPoint.value;
            ai.maxSpeed = this.moveSpeed.value;
            ai.canSearch = true;
            ai.canMove = true;

            this.currentTargetPoint = this.targetPoint.value;
        }

        protected override void OnUpdate()
        {
            this.CheckTimeWithoutMoving();
            this.UpdateTargetPoint();

            // if we're within a certain distance or not moving OR if the start and end node are no longer connected, end the action
            if(Vector3.Distance(this.currentPosition, this.targetPoint.value) < 0.5f || this.isStopped)
			{
                EndAction(true);
			}
            else if(PathfindingUtilities.PathExists(this.currentPosition, this.targetPoint.value) == false)
			{
                EndAction(false);
			}
            else if(this.pathfinder.value.hasPath == false || this.pathfinder.value.reachedDestination)
			{
                // Reissues the destination when the agent has lost its path, or reports arrival
                // while still 0.5 units or more from the point.
                this.SetTargetPoint();
			}

            this.lastPosition = this.currentPosition;
        }

        protected override void OnStop(bool interrupted)
        {
            this.StopMoving();

            this.timeWithoutMoving = 0f;
        }

        private void StopMoving()
        {
            var ai = this.pathfinder.value;

            ai.destination = this.currentPosition;
            ai.canSearch = false;
            ai.canMove = false;
        }

        private void UpdateTargetPoint()
		{

            if(Vector3.Distance(this.currentTargetPoint, this.targetPoint.value) > 0.5f)
			{
                this.SetTargetPoint();
			}
		}

        private void CheckTimeWithoutMoving()
        {
            if (Vector3.Distance(this.lastPosition, this.currentPosition) > 0.01f)
            {
                this.timeWithoutMoving = 0f;
            }
            else
            {
                this.timeWithoutMoving += Time.deltaTime;
            }
        }


	}
}
