/*
 * Two conditions that are true when this transform is at or beyond maxDistance from something. One
 * measures to a damage receiver's transform, the other to the player.
 */
using UnityEngine;
using NodeCanvas.Framework;

namespace GALRANIA.ConditionTasks {
  public class DistanceToEntityTooFar: ConditionTask {
    public BBParameter<Transform> thisTransform;
    public BBParameter<IDamageReceiver> target;
    public BBParameter<float> maxDistance;

    protected override bool OnCheck() {
      // Because the test is >=, a distance exactly equal to the limit counts as too far. For
      // example, a limit of 10 at 10 units gives true.
      return Vector3.Distance(thisTransform.value.position, target.value.receiverTransform.position) >= maxDistance.value;
    }
  }

  public class DistanceToPlayerTooFar: ConditionTask {
    public BBParameter<Transform> thisTransform;
    public BBParameter<float> maxDistance;

    protected override bool OnCheck() {
      return Vector3.Distance(thisTransform.value.position, Engine.player.transform.position) >= maxDistance.value;
    }
  }
}
