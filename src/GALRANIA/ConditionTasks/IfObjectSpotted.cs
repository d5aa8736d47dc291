/*
 * Conditions built on the LookObject system. EntitySpotsObject goes through its cameras and is
 * true at the first one that sees any object, or, when matchesLabel is set, an object whose label
 * equals entityLabel. LookObjectVisible and VisibleFromAny read IsObserved on one object or on
 * several. OnSeenByTarget sets the blackboard target when its object is seen by the player, either
 * by polling or through the onSpotted event.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Linq;

using GALRANIA.LookObjects;

namespace GALRANIA.ConditionTasks {
  public class EntitySpotsObject: ConditionTask {
    public BBParameter<List<LookCamera>> cameras;
    public BBParameter<bool> matchesLabel;
    public BBParameter<string> entityLabel;

    private List<LookObject> detectedObjects;

    private LookObjectController lookObjectController {
      get { return GameServices.lookObjectController; }
    }

    protected override bool OnCheck() {
      for (var i = 0; i < cameras.value.Count; i++) {
        if (matchesLabel.value) {
          detectedObjects = lookObjectController.ObjectsSeenByCamera(cameras.value[i]);
          // FirstOrDefault yields null when no label matches. The if then tests the found object
          // itself as the condition.
          if (detectedObjects.FirstOrDefault(x => x.label.Equals(entityLabel.value))) {
            return true;
          }
        } else if (lookObjectController.CameraSeesAnObject(cameras.value[i])) {
          return true;
        }
      }
      return false;
    }
  }

  public class LookObjectVisible: ConditionTask {
    public BBParameter<LookObject> lookObject;

    protected override bool OnCheck() {
      return lookObject.value.IsObserved;
    }
  }

  public class OnSeenByTarget: ConditionTask {
    public BBParameter<LookObject> lookObject;
    public BBParameter<IDamageReceiver> target;

    protected override void OnEnable() {
      lookObject.value.onSpotted += OnSpotted;
    }

    protected override void OnDisable() {
      if (lookObject.value.onSpotted != null) {
        lookObject.value.onSpotted -= OnSpotted;
      }
    }

    protected override bool OnCheck() {
      if (lookObject.value.IsSeenByPlayer()) {
        target.value = Engine.player;
        return true;
      }
      return false;
    }

    void OnSpotted(LookDetector detector) {
      if (detector.isPlayer) {
        // On the event path the target becomes the detecting camera's damage receiver, while the
        // polling path in OnCheck assigns Engine.player.
        target.value = detector.observerCamera.damageReceiver;
        YieldReturn(true);
      }
    }
  }

  public class VisibleFromAny: ConditionTask {
    public BBParameter<List<LookObject>> lookObjects;

    protected override bool OnCheck() {
      var isSeen = false;
      // The loop does not stop at the first hit. The result is true if any object is observed, and
      // false for an empty list.
      for (var i = 0; i < lookObjects.value.Count; i++) {
        if (lookObjects.value[i].IsObserved) {
          isSeen = true;
        }
      }
      return isSeen;
    }
  }
}
