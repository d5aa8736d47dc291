/*
 * Polled condition that negates the entity's roamerIsEnabled flag, so it stays true for as long as
 * the roamer remains off.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

using GALRANIA.AI;

namespace GALRANIA.ConditionTasks {
  [Category("Roaming Entities"), Description("Returns true when a roaming entity is disabled")]
  public class OnRoamingEntityDisabled: ConditionTask {
    public BBParameter<RoamingEntity> entity;

    protected override bool OnCheck() {
      return !entity.value.roamerIsEnabled;
    }
  }
}
