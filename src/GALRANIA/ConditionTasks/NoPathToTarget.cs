/*
 * Condition that is true when PathfindingUtilities finds no path from this transform's position to
 * the target transform's position.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ConditionTasks {
  [Category("Pathfinding")]
  public class NoPathToTarget: ConditionTask {
    public BBParameter<Transform> thisTransform;
    public BBParameter<Transform> target;

    protected override bool OnCheck() {
      return !Utils.PathfindingUtilities.PathExists(thisTransform.value.position, target.value.position);
    }
  }
}
