/*
 * Event-driven condition that listens to the roaming entity's onRoamerDespawn between enable and
 * disable and yields true when it fires. Polling through OnCheck always gives false. The entity
 * must be assigned, because both hooks dereference it.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

using GALRANIA.AI;

namespace GALRANIA.ConditionTasks {
  [Category("Roaming Entities"), Description("Returns true when a roaming entity has despawned")]
  public class OnRoamingEntityDespawn: ConditionTask {
    public BBParameter<RoamingEntity> entity;
    
    protected override void OnEnable() {
      entity.value.onRoamerDespawn += OnRoamerDespawn;
    }

    protected override void OnDisable() {
      entity.value.onRoamerDespawn -= OnRoamerDespawn;
    }

    protected override bool OnCheck() {
      return false;
    }

    private void OnRoamerDespawn() {
      YieldReturn(true);
    }
  }
}
