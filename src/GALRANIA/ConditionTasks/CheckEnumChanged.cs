/*
 * Condition that is true on the first check after the blackboard enum differs from the last value
 * seen. It then stores the new value, so each change is reported only once. The baseline is taken
 * on enable, so a change made before enabling is not reported.
 */
using System;

using UnityEngine;
using NodeCanvas.Framework;
using NodeCanvas.Framework.Internal;
using ParadoxNotion.Design;

namespace GALRANIA.ConditionTasks {
  public class CheckEnumChanged: ConditionTask {
    [BlackboardOnly]
    public BBObjectParameter variable = new BBObjectParameter(typeof(Enum));
    
    private BBObjectParameter previousValue = new BBObjectParameter(typeof(Enum));

    protected override void OnEnable() {
      previousValue.value = variable.value;
    }
    
    protected override bool OnCheck() {
      // Equals on the boxed enums compares both the enum type and the value.
      if (!variable.value.Equals(previousValue.value)) {
        previousValue.value = variable.value;
        return true;
      }
      return false;
    }
  }
}
