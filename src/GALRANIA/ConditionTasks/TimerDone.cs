/*
 * Condition that calls Done on the timer held by the blackboard BetterTimerReference, reading the
 * timer fresh on every check.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

using GALRANIA.Timers;

namespace GALRANIA.ConditionTasks {
  [Category("Timers")]
  public class TimerDone: ConditionTask {
    public BBParameter<BetterTimerReference> timerRef;

    protected override bool OnCheck() {
      return timerRef.value.timer.Done();
    }
  }
}
