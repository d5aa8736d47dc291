/*
 * Instantiates the area prefab, sizes its InteractableArea component to the given bounds and
 * stores the result in the blackboard, all in one frame. The prefab's root must carry an
 * InteractableArea component.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.Interactables;

namespace GALRANIA.ActionTasks
{
    [Category("Interaction")]
    public class InitializeInteractableArea : ActionTask
    {
        public BBParameter<GameObject> areaPrefab;
        public BBParameter<Bounds> bounds;
        public BBParameter<InteractableArea> interactableArea;

        protected override void OnExecute()
        {
            var area = Object.Instantiate(areaPrefab.value).GetComponent<InteractableArea>();
            area.SetBounds(bounds.value);
            interactableArea.value = area;
            EndAction();
        }
    }
}
