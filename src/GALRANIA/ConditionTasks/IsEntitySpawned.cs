/*
 * Conditions over an EntitySpawnData record. CheckNumberFailedSpawns is true once the failure
 * count reaches the allowed maximum, so a limit of 3 trips on the third failure. CheckSpawnState
 * compares the state with a chosen value, and EntitySpawnedSuccessfully is that same test fixed to
 * spawned.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ConditionTasks {
  public class CheckNumberFailedSpawns: ConditionTask {
    public BBParameter<AI.EntitySpawnData> spawnData;
    public BBParameter<int> maxAllowedSpawnFailures;

    protected override bool OnCheck() {
      return spawnData.value.numberOfFailedSpawns >= maxAllowedSpawnFailures.value;
    }
  }

  public class CheckSpawnState: ConditionTask {
    public BBParameter<AI.EntitySpawnData> spawnData;
    public BBParameter<AI.EntitySpawnState> targetState;

    protected override bool OnCheck() {
      return spawnData.value.state.Equals(targetState.value);
    }
  }

  public class EntitySpawnedSuccessfully: ConditionTask {
    public BBParameter<AI.EntitySpawnData> spawnData;

    protected override bool OnCheck() {
      return spawnData.value.state == AI.EntitySpawnState.spawned;
    }
  }
}
