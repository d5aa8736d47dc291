/*
 * Assigns a blackboard bool to an AIPath's enableRotation flag and ends at once. It sets the flag
 * to the given value rather than inverting the current one.
 */
using UnityEngine;

using Pathfinding;

using NodeCanvas.Framework;

using ParadoxNotion.Design;


namespace GALRANIA.ActionTasks
{
	[Category("Pathfinding")]
	[Description("Toggles the enableRotation flag on an AstarPath AIBase component")]
	public class TogglePathfinderRotation : ActionTask 
	{
        [BlackboardOnly] public BBParameter<AIPath> pathfinder;
        [BlackboardOnly] public BBParameter<bool> enableRotation;

        protected override void OnExecute()
		{
            this.pathfinder.value.enableRotation = this.enableRotation.value;

            EndAction();
        }
	}
}
