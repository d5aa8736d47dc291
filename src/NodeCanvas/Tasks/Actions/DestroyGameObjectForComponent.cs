/*
 * Destroys the whole GameObject that carries the given component, not just the component, and then
 * ends the action at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("✫ Utility")]
    public class DestroyGameObjectForComponent : ActionTask
    {
        public BBParameter<Component> component;

        protected override void OnExecute()
        {
            Object.Destroy(component.value.gameObject);
            EndAction();
        }
    }
}
