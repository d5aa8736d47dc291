/*
 * Finds the first T on the parent object or its children, stores it, and succeeds even when the
 * lookup returns nothing.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ActionTasks
{
    public class GetComponentInChildren<T> : ActionTask
    {
        public BBParameter<GameObject> parentObject;
        public BBParameter<T> component;

        protected override void OnExecute()
        {
            component.value = parentObject.value.GetComponentInChildren<T>();
            EndAction(true);
        }
    }
}
