/*
 * Sends an IAstarAI at the blackboard speed to a random point on the graph node nearest the damage
 * receiver's transform, and finishes once the agent reports reaching its destination. The
 * destination is picked only once in OnExecute, so later movement of the receiver is ignored.
 * Stopping, whether on completion or on interruption, parks the agent at its own position with
 * searching and movement disabled.
 */
using UnityEngine;

using Pathfinding;

using NodeCanvas.Framework;

using ParadoxNotion.Design;


namespace GALRANIA.ActionTasks
{
	[Category("Pathfinding")]
	public class MoveToNearestWalkableNode : ActionTask 
	{
        [BlackboardOnly] public BBParameter<Transform> thisTransform;
        [BlackboardOnly] public BBParameter<IDamageReceiver> target;
        [BlackboardOnly] public BBParameter<IAstarAI> pathfinder;
        [BlackboardOnly] public BBParameter<float> moveSpeed;

        protected override void OnExecute()
		{
            this.pathfinder.value.destination = AstarPath.active.GetNearest(this.target.value.receiverTransform.position, NNConstraint.Default).node.RandomPointOnSurface();
            this.pathfinder.value.maxSpeed = this.moveSpeed.value;

            this.pathfinder.value.canSearch = true;
            this.pathfinder.value.canMove = true;
        }

        protected override void OnUpdate()
		{
            if(this.pathfinder.value.reachedDestination)
			{
                EndAction();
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
	}
}
