/*
 * Elapsed-time conditions that compare Time.time with a stored timestamp. TimeSince uses a
 * blackboard time, and TimeSinceSpotted uses the look object's lastDetectedTime. Both turn true
 * once the gap reaches timeSince, so a stamp of 4 with a limit of 3 is true from time 7.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ConditionTasks {
  public class TimeSince: ConditionTask {
    public BBParameter<float> timeToCheck;
    public BBParameter<float> timeSince;

    protected override bool OnCheck() {
      return Time.time - timeToCheck.value >= timeSince.value;
    }
  }

  public class TimeSinceSpotted: ConditionTask {
    public BBParameter<GALRANIA.LookObjects.LookObject> lookObject;
    public BBParameter<float> timeSince;

    protected override bool OnCheck() {
      return Time.time - lookObject.value.lastDetectedTime >= timeSince.value;
    }
  }
}
