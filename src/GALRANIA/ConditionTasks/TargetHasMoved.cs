/*
 * Condition that compares the target's position with the one stored at the previous check (or at
 * enable) and is true when it moved at least maxDistance in between.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ConditionTasks {
  [Category("Entities"), Description("Checks each frame to see if a target has moved from the position it was in the last frame by some amount")]
  public class TargetHasMoved: ConditionTask {
    public BBParameter<Transform> target;
    public BBParameter<float> maxDistance;

    private Vector3 lastPosition = Vector3.zero;

    protected override void OnEnable() {
      lastPosition = target.value.position;
    }

    protected override bool OnCheck() {
      var hasMoved = Vector3.Distance(target.value.position, lastPosition) >= maxDistance.value;
      // The position is stored on every check, so this measures movement per interval, not total
      // drift. Two checks that each see 0.3 of movement with a limit of 0.5 both give false.
      lastPosition = target.value.position;
      return hasMoved;
    }
  }
}
