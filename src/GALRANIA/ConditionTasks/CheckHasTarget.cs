/*
 * Condition that is true while the blackboard damage-receiver target is not null.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ConditionTasks {
  public class CheckHasTarget: ConditionTask {
    public BBParameter<IDamageReceiver> target;

    protected override bool OnCheck() {
      return target.value != null;
    }
  }
}
