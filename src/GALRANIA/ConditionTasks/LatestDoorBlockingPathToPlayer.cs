/*
 * Condition that is true only when the tracker's latest door changed recently and is now closed
 * while still switching states.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

using GALRANIA.AI.Components;

namespace GALRANIA.ConditionTasks {
  public class LatestDoorBlockingPathToPlayer: ConditionTask {
    public BBParameter<TrackMostRecentDoor> doorTracker;
    public BBParameter<float> maxTimeSinceStateChange;

    private Door door;

    protected override bool OnCheck() {
      if (doorTracker.value.latestDoor == null) {
        return false;
      }

      // Recency window: with a limit of 2, a change at time 10 still counts at time 12 but not
      // after it.
      if (Time.time - doorTracker.value.lastDoorChangeTime > maxTimeSinceStateChange.value) {
        return false;
      }

      door = doorTracker.value.latestDoor;
      if (door.IsOpen) {
        return false;
      }
      // Because of the IsOpen return above, this only fires for a door that is closed but still
      // mid-transition. A fully settled closed door gives false.
      if (!door.IsOpen && door.switchingStates) {
        return true;
      }
      return false;
    }
  }
}
