/*
 * Enables or disables the entity's component list depending on enableComponents, then ends at
 * once. The implementation behind the interface decides what enabling and disabling change.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.AI.Entities;

namespace GALRANIA.ActionTasks
{
    [Category("Entity")]
    public class ToggleComponentList : ActionTask
    {
        public BBParameter<IToggleEntityComponents> componentList;
        public BBParameter<bool> enableComponents;

        protected override void OnExecute()
        {
            if(enableComponents.value)
            {
                componentList.value.Enable();
            }
            else
            {
                componentList.value.Disable();
            }
            EndAction();
        }
    }
}
