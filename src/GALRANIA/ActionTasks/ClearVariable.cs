/*
 * Sets the blackboard variable bound to this parameter to null, looked up by name, then succeeds
 * immediately; T must be a reference type.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ActionTasks
{
    public class ClearVariable<T> : ActionTask where T : class
    {
        public BBParameter<T> value;

        protected override void OnExecute()
        {
            value.bb.SetValue(value.name, null);
            EndAction(true);
        }
    }
}
