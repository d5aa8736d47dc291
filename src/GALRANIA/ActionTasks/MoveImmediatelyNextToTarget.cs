/*
 * Moves the entity in one frame to a random spot near the target. The shared utility picks a point
 * in an arc using rangeNearTarget's two components. That point is snapped to the nearest
 * pathfinding node found with the default constraint, and the entity is placed at a random point
 * on that node's surface.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.Utils;
using Pathfinding;

namespace GALRANIA.ActionTasks
{
    [Category("Entity")]
    [Description("Move the transform near the target immediately.")]
    public class MoveImmediatelyNextToTarget : ActionTask
    {
        public BBParameter<Transform> thisTransform;
        public BBParameter<Transform> targetTransform;
        public BBParameter<Vector2> rangeNearTarget;
        
        protected override void OnExecute()
        {
            var nearbyPoint = Utilities.GetRandomPointInArcNearTarget(thisTransform.value.position, targetTransform.value.position, rangeNearTarget.value.x, rangeNearTarget.value.y);
            thisTransform.value.position = AstarPath.active.GetNearest(nearbyPoint, NNConstraint.Default).node.RandomPointOnSurface();  
            EndAction();
        }
    }
}
