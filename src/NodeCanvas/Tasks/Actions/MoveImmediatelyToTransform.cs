/*
 * Copies the target transform's world position onto this transform in one assignment and ends the
 * action at once. Rotation and scale are left unchanged.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    [Category("✫ Utility")]
    [Description("Move the transform to the target transform immediately.")]
    public class MoveImmediatelyToTransform : ActionTask
    {
        public BBParameter<UnityEngine.Transform> thisTransform;
        public BBParameter<UnityEngine.Transform> target;

        protected override void OnExecute()
        {
            thisTransform.value.position = target.value.position;
            EndAction();
        }
    }
}
