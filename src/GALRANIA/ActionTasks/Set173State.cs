/*
 * Switches an SCP173StateController to the state held on the blackboard and succeeds in the same
 * execute, so the task triggers the transition without waiting on it.
 */
using UnityEngine;

using Pathfinding;

using NodeCanvas.Framework;

using ParadoxNotion.Design;
using GALRANIA.AI;


namespace GALRANIA.ActionTasks
{
	[Category("SCP/SCP173")]
	public class Set173State : ActionTask 
	{
        [BlackboardOnly] public BBParameter<SCP173StateController> stateController;
        [BlackboardOnly] public BBParameter<SCP173State> newState;

        protected override void OnExecute()
		{
            this.stateController.value.SwitchState(this.newState.value);
            EndAction(true);
		}
	}
}
