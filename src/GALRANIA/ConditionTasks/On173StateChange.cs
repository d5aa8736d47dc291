/*
 * Event-driven condition that subscribes to the SCP-173 controller's onStateChange while enabled.
 * It yields true on any change, ignoring the old and new states, and OnCheck always returns false.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

using GALRANIA.AI;

namespace GALRANIA.ConditionTasks {
  public class On173StateChange: ConditionTask {
    public BBParameter<SCP173StateController> scp173Controller;

    protected override void OnEnable() {
      scp173Controller.value.onStateChange += OnStateChange;
    }

    protected override void OnDisable() {
      scp173Controller.value.onStateChange -= OnStateChange;
    }

    protected override bool OnCheck() {
      return false;
    }

    private void OnStateChange(SCP173State oldState, SCP173State newState) {
      YieldReturn(true);
    }
  }
}
