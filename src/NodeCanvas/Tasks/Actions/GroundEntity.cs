/*
 * Drops the transform's height onto the nearest node in the active A* graph and leaves X and Z
 * untouched. The snap happens only if a node is found within both the horizontal and vertical
 * limits. Otherwise a warning is logged. The action ends either way.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Pathfinding;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("Pathfinding")]
    [Description("Ground the entity if possible")]
    public class GroundEntity : ActionTask
    {
        public BBParameter<Transform> thisTransform;
        public BBParameter<float> maxNodeXZDistance;
        public BBParameter<float> maxNodeYDistance;
        protected override void OnExecute()
        {
            GraphNode node = AstarPath.active.GetNearest(thisTransform.value.position).node;
            if (node != null && ValidateNodeDistance(node))
            {
                var oldPis = thisTransform.value.position;
                // The new height comes from a fresh random surface point, sampled separately from
                // the one ValidateNodeDistance compared against.
                oldPis.y = node.RandomPointOnSurface().y;
                thisTransform.value.position = oldPis;
            }
            else
            {
                Debug.LogWarning("Cannot find a node to ground entity");
            }

            EndAction();
        }

        /// <summary>
        /// Both limits are inclusive. For example, an entity at (3, 5, 4) and a node centre at (0,
        /// y, 0) give distXZ 5, which passes when maxNodeXZDistance is 5.
        /// </summary>
        private bool ValidateNodeDistance(GraphNode node)
        {
            var entityPos = thisTransform.value.position;
            // This is a horizontal distance to the node's centre, with height excluded.
            var nodePos = (Vector3)node.position;
            var distXZ = Vector2.Distance(new Vector2(nodePos.x, nodePos.z), new Vector2(entityPos.x, entityPos.z));
            var validXZ = distXZ <= maxNodeXZDistance.value;
            var distY = Mathf.Abs(thisTransform.value.position.y - node.RandomPointOnSurface().y);
            var validY = distY <= maxNodeYDistance.value;

            return validXZ && validY;
        }
    }
}
