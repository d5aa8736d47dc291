/*
 * Roaming-entity conditions. OnRoamingEntitySpawn subscribes to onRoamerSpawn while enabled and
 * yields true when it fires, with OnCheck always returning false. RoamingEntityCanSpawn just reads
 * canSpawn. The entity must be assigned, because enable and disable both dereference it.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

using GALRANIA.AI;

namespace GALRANIA.ConditionTasks {
  [Category("Roaming Entities"), Description("Returns true when a roaming entity has spawned")]
  public class OnRoamingEntitySpawn: ConditionTask {
    public BBParameter<RoamingEntity> entity;
    
    protected override void OnEnable() {
      entity.value.onRoamerSpawn += OnRoamerSpawn;
    }

    protected override void OnDisable() {
      entity.value.onRoamerSpawn -= OnRoamerSpawn;
    }

    protected override bool OnCheck() {
      return false;
    }

    private void OnRoamerSpawn() {
      YieldReturn(true);
    }
  }
  
  public class RoamingEntityCanSpawn: ConditionTask {
    public BBParameter<RoamingEntity> entity;

    protected override bool OnCheck() {
      return entity.value.canSpawn;
    }
  }
}
