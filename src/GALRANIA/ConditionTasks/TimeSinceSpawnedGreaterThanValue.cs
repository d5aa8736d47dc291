/*
 * Condition that is false unless the spawn data says spawned, and then true once Time.time minus
 * timeLastSpawned reaches maxTime. For example, spawned at 20 with maxTime 30 gives true from time
 * 50.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

using GALRANIA.AI;

namespace GALRANIA.ConditionTasks {
  public class TimeSinceSpawnedGreaterThanValue: ConditionTask {
    public BBParameter<EntitySpawnData> spawnData;
    public BBParameter<float> maxTime;

    protected override bool OnCheck() {
      if (spawnData.value.state != EntitySpawnState.spawned) {
        return false;
      }

      return Time.time - spawnData.value.timeLastSpawned >= maxTime.value;
    }
  }
}
