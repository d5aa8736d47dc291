/*
 * Records Time.time, the game time at the start of this frame, into a blackboard float and ends
 * immediately.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ActionTasks
{
	public class SetTime : ActionTask 
	{

        public BBParameter<float> setVariable;

        protected override void OnExecute()
		{
            this.setVariable.value = Time.time;
            this.EndAction();
		}

	}
}
