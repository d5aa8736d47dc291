/*
 * Sets a named state variable on the Blackboard of each SCP131Instance in a list to one shared
 * value, then succeeds.
 */
using System.Collections.Generic;

using GALRANIA.AI;

namespace GALRANIA.ActionTasks
{
    using NodeCanvas.Framework;

    using ParadoxNotion.Design;

    using UnityEngine;

    [Category("Interaction")]
    public class Set131InstanceStates : ActionTask
    {
        [BlackboardOnly] public BBParameter<List<SCP131Instance>> scp131Instances;

        [BlackboardOnly] public BBParameter<SCP131InstanceState> stateToSet;

        [BlackboardOnly] public BBParameter<string> stateVariableName;


        protected override void OnExecute()
        {
            for (var i = 0; i < this.scp131Instances.value.Count; i++)
            {
                var blackboard = this.scp131Instances.value[i].GetComponent<Blackboard>();

                // Fails on the first instance that lacks a Blackboard, and instances processed
                // before it keep their new state.
                if (blackboard == null)
                {
                    Debug.LogError("SetVariableOnObjectBlackboard requires the object to have a Blackboard component.");
                    this.EndAction(false);
                    return;
                }

                // Looks up the existing variable typed as SCP131InstanceState and assigns through
                // it, rather than calling SetValue by name.
                var stateVariable = blackboard.GetVariable<SCP131InstanceState>(this.stateVariableName.value);
                stateVariable.value = this.stateToSet.value;
            }


            this.EndAction(true);
        }
    }
}
