/*
 * Condition that measures how far a transform is from the nearest point found on the active A*
 * pathfinding graph.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ConditionTasks {
  [Category("Pathfinding"), Description("Checks to see if the transform is close enough to a pathfinding grid to be considered to be on it")]
  public class IsOnPathfindingGrid: ConditionTask {
    public BBParameter<Transform> thisTransform;
    public BBParameter<float> maxDistanceAllowedFromGrid = 2f;

    protected override bool OnCheck() {
      // With the default limit of 2, a unit 1.5 units from the nearest point passes, and one
      // exactly 2 units away still passes because the test is <=.
      return Vector3.Distance(thisTransform.value.position, AstarPath.active.GetNearest(thisTransform.value.position).position) <= maxDistanceAllowedFromGrid.value;
    }
  }
}
