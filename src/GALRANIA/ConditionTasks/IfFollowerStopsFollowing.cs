/*
 * Two event-driven follower conditions. While enabled, each subscribes to a PlayerFollower's
 * onStopFollowing and answers through YieldReturn, since OnCheck always returns false.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

using GALRANIA.Entities.Followers;

namespace GALRANIA.ConditionTasks {
  [Category("Entities/Followers")]
  public class OnPlayerDismissFollower: ConditionTask {
    public BBParameter<PlayerFollower> follower;

    protected override void OnEnable() {
      // The follower must be assigned before the task is enabled, because it is dereferenced here
      // without a check. Disable tolerates a null follower.
      follower.value.onStopFollowing += OnStopFollowingFunc;
    }

    protected override void OnDisable() {
      if (follower.value != null) {
        follower.value.onStopFollowing -= OnStopFollowingFunc;
      }
    }

    private void OnStopFollowingFunc(bool dismissedByPlayer) {
      // Only reacts when the player did the dismissing. The sibling OnStopFollowing condition
      // reacts to every stop.
      if (dismissedByPlayer) {
        YieldReturn(true);
      }
    }

    protected override bool OnCheck() {
      return false;
    }
  }

  [Category("Entities/Followers")]
  public class OnStopFollowing: ConditionTask {
    public BBParameter<PlayerFollower> follower;

    protected override void OnEnable() {
      follower.value.onStopFollowing += OnStopFollowingFunc;
    }

    protected override void OnDisable() {
      if (follower.value != null) {
        follower.value.onStopFollowing -= OnStopFollowingFunc;
      }
    }

    private void OnStopFollowingFunc(bool dismissedByPlayer) {
      YieldReturn(true);
    }

    protected override bool OnCheck() {
      return false;
    }
  }
}
