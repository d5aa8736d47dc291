/*
 * Condition that is true when PathfindingUtilities finds a path from this transform to the damage
 * receiver's position. It is the same PathExists test as NoPathToTarget, but not negated.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ConditionTasks {
  [Category("Pathfinding")]
  public class PathToAttackTarget: ConditionTask {
    public BBParameter<Transform> thisTransform;
    public BBParameter<IDamageReceiver> target;

    protected override bool OnCheck() {
      return GALRANIA.Utils.PathfindingUtilities.PathExists(thisTransform.value.position, target.value.receiverTransform.position);
    }
  }
}
