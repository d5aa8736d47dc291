/*
 * Halts an IAstarAI by disabling path searching and movement, then setting its destination to its
 * current position. The task ends immediately.
 */
using UnityEngine;

using Pathfinding;

using NodeCanvas.Framework;

using ParadoxNotion.Design;


namespace GALRANIA.ActionTasks
{
	[Category("Pathfinding")]
	public class StopMoving : ActionTask 
	{
        [BlackboardOnly] public BBParameter<IAstarAI> pathfinder;

        protected override void OnExecute()
		{
            this.pathfinder.value.canSearch = false;
            this.pathfinder.value.canMove = false;

            this.pathfinder.value.destination = this.pathfinder.value.position;

            EndAction();
        }
	}
}
