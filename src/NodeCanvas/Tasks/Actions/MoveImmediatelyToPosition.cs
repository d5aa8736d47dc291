/*
 * Sets the transform's world position straight to a blackboard vector in a single assignment, with
 * no interpolation, and ends the action in the same call.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("✫ Utility")]
    [Description("Move the transform to the target position immediately.")]
    public class MoveImmediatelyToPosition : ActionTask
    {
        public BBParameter<Transform> thisTransform;
        public BBParameter<Vector3> targetPos;

        protected override void OnExecute()
        {
            thisTransform.value.position = targetPos.value;
            EndAction();
        }
    }
}
