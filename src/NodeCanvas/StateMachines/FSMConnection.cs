/*
 * Links one state to another in an FSM graph and holds the condition task that guards the link.
 * The generic task property exposes that condition as a plain Task. PerformTransition makes the
 * owning FSM enter the target state.
 */
using UnityEngine;
using NodeCanvas.Framework;

namespace NodeCanvas.StateMachines
{

    public class FSMConnection : Connection, ITaskAssignable<ConditionTask>
    {
        [SerializeField]
        private ConditionTask _condition;
        public ConditionTask condition
        {
            get { return _condition; }
            set { _condition = value; }
        }


        public Task task
        {
            get { return condition; }
            // The cast only accepts a ConditionTask (or null).
            set { condition = (ConditionTask)value; }
        }

        public void PerformTransition()
        {
            (graph as FSM).EnterState((FSMState)targetNode);
        }
    }
}
