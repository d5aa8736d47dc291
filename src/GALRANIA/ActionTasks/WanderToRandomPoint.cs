/*
 * Sends an AIPath agent along one RandomPath whose length falls between the min and max wander
 * distances. It can also play a movement animation state, and it succeeds once the path is
 * finished. Auto-search is off, so the agent does not look for a path on its own. OnStop parks the
 * agent, stops the animation if animateMovement is set, disables movement and clears pathFound.
 */
using UnityEngine;

using Pathfinding;

using NodeCanvas.Framework;

using ParadoxNotion.Design;
using GALRANIA.AI;
using Animancer;

namespace GALRANIA.ActionTasks
{
    public class WanderToRandomPoint : ActionTask
    {
        [BlackboardOnly] public BBParameter<Transform> thisTransform;
        [BlackboardOnly] public BBParameter<float> moveSpeed;

        [BlackboardOnly] public BBParameter<float> minWanderDistance;
        [BlackboardOnly] public BBParameter<float> maxWanderDistance;

        [BlackboardOnly] public BBParameter<Seeker> pathseeker;
        [BlackboardOnly] public BBParameter<AIPath> pathfinder;

        // animation properties
        [BlackboardOnly] public BBParameter<bool> animateMovement;
        [BlackboardOnly] public BBParameter<MovingUnitAnimator> movingAnimator;
        [BlackboardOnly] public BBParameter<string> moveStateName;

        /// <summary>
        /// Stays false until the seeker callback runs, which keeps hasReachedTarget false while the
        /// path is still being computed.
        /// </summary>
        private bool pathFound = false;

        /// <summary>
        /// After a path has been delivered, arrival means the agent reached the end of the path or
        /// no longer holds a path.
        /// </summary>
        private bool hasReachedTarget => this.pathFound && (this.pathfinder.value.reachedEndOfPath || this.pathfinder.value.hasPath == false);

        protected override void OnExecute()
        {
            var ai = this.pathfinder.value;

            ai.canSearch = false;
            ai.canMove = true;
            ai.maxSpeed = this.moveSpeed.value;

            // RandomPath takes an integer length scaled by 1000. Example: 7.9 becomes 7900.
            var path = RandomPath.Construct(this.thisTransform.value.position, (int)(Random.Range(this.minWanderDistance.value, this.maxWanderDistance.value) * 1000), null);

            this.pathseeker.value.StartPath(path, this.OnPathFound);

            
            

            // The animation starts right after the request is made, before any path exists.
            if(this.animateMovement.value)
			{
                this.movingAnimator.value.PlayState(this.moveStateName.value);
			}
        }

        private void OnPathFound(Path p)
        {
            this.pathFound = true;
        }

        protected override void OnUpdate()
        {
            // if we've reached the target, complete action
            if (this.pathFound && this.hasReachedTarget)
            {
                EndAction(true);
            }
        }

        protected override void OnStop(bool interrupted)
        {
            StopMoving();

            this.pathFound = false;
        }

        private void StopMoving()
        {
            var ai = this.pathfinder.value;
            ai.destination = this.thisTransform.value.position;

            // Uses the same flag as OnExecute, so the animator is stopped only when movement
            // animation is enabled.
            if (this.animateMovement.value)
            {
                this.movingAnimator.value.StopAnimating();
            }

            ai.canMove = false;
        }
    }
}
