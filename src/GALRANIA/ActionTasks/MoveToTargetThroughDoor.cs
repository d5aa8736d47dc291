/*
 * Extends MoveToTarget so that the route passes through the door most recently recorded by a
 * TrackMostRecentDoor. Pathfinding through that door is forced on, and pending A* work items are
 * flushed before the base execute starts pathing. The door's pathfinding state is restored after
 * the base stop runs.
 */
using GALRANIA.AI.Components;

using NodeCanvas.Framework;

namespace GALRANIA.ActionTasks
{
	public class MoveToTargetThroughDoor : MoveToTarget 
	{
        
        public BBParameter<TrackMostRecentDoor> doorTracker;
        
        private Door targetDoor;

        protected override void OnExecute()
		{
            this.targetDoor = this.doorTracker.value.latestDoor;

            // force path through door
            this.targetDoor.ForceEnablePathfinding();

            AstarPath.active.FlushWorkItems();

            base.OnExecute();
        }

        protected override void OnStop(bool interrupted)
        {
            base.OnStop(interrupted);

            this.targetDoor.ResetPathfindingState();
            this.targetDoor = null;
        }
    }
}
