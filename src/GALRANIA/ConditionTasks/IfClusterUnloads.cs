/*
 * Event-driven condition that reports true through YieldReturn when a cluster load begins on a
 * radial grid map. OnCheck always returns false, so the result only ever comes from the message.
 * The listener is added on enable and removed on disable. When the current map is not a
 * GeneratedRadialGridMap, both steps are skipped and an error is logged.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

using GALRANIA.WorldGen;
using GALRANIA.Messages;

namespace GALRANIA.ConditionTasks {
  public class IfClusterUnloads: ConditionTask {
    public BBParameter<Transform> thisTransform;

    protected override void OnEnable() {
      if (!(Engine.world.currentMap.generatedMap is GeneratedRadialGridMap)) {
        Debug.LogError("IfClusterUnloads requires the current map to be a RadialGridMap");
        return;
      }
      Messenger.AddListener<RadialGridClusterBuilder>(LoadEvents.ClusterLoadBegin, HandleClusterChange);
    }

    protected override void OnDisable() {
      if (!(Engine.world.currentMap.generatedMap is GeneratedRadialGridMap)) {
        Debug.LogError("IfClusterUnloads requires the current map to be a RadialGridMap");
        return;
      }
      Messenger.RemoveListener<RadialGridClusterBuilder>(LoadEvents.ClusterLoadBegin, HandleClusterChange);
    }

    protected override bool OnCheck() {
      return false;
    }

    void HandleClusterChange(RadialGridClusterBuilder clusterBuilder) {
      YieldReturn(true);
    }
  }
}
