/*
 * Writes one value under one variable name into the Blackboard of each GameObject in a list, then
 * succeeds. The first object without a Blackboard logs an error and fails the task. Objects before
 * it are already updated and objects after it are left untouched. An empty list succeeds at once.
 */
using System.Collections.Generic;
using UnityEngine;

using NodeCanvas.Framework;

namespace GALRANIA.ActionTasks
{
    public class PopulateBlackboardCollection : ActionTask 
	{
        [BlackboardOnly] public BBParameter<List<GameObject>> gameObjects;

        [BlackboardOnly] public BBParameter<string> variableName;

        [BlackboardOnly] public BBParameter<object> newValue;

        protected override void OnExecute()
		{
            for(int i = 0; i < this.gameObjects.value.Count; i++)
			{
                var blackboard = this.gameObjects.value[i].GetComponent<Blackboard>();

                if(blackboard == null)
				{
                    Debug.LogError("SetVariableOnObjectBlackboard requires the object to have a Blackboard component.");
                    EndAction(false);
                    return;
				}

                blackboard.SetValue(this.variableName.value, this.newValue.value);
            }


            EndAction(true);
		}
	}
}
