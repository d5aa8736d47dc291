/*
 * Two reachability conditions that ask PathfindingUtilities.PathExists whether the unit's position
 * connects to a goal. CanReachPoint uses a fixed blackboard point. CanReachTarget reads the damage
 * receiver's transform position fresh on each check.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

using GALRANIA.Utils;

namespace GALRANIA.ConditionTasks {
  public class CanReachPoint: ConditionTask {
    public BBParameter<Transform> unitTransform;
    public BBParameter<Vector3> targetPoint;

    protected override bool OnCheck() {
      return PathfindingUtilities.PathExists(unitTransform.value.position, targetPoint.value);
    }
  }

  public class CanReachTarget: ConditionTask {
    public BBParameter<Transform> unitTransform;
    public BBParameter<IDamageReceiver> target;

    protected override bool OnCheck() {
      return PathfindingUtilities.PathExists(unitTransform.value.position, target.value.receiverTransform.position);
    }
  }
}
