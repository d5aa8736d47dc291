/*
 * Wraps a named set of BehaviorActions. OnSwitchTo runs onBegin and then brings the paused flag in
 * line with the requested state. Do runs the behavior delegate only while unpaused. Pause and
 * Resume fire their hooks before flipping the flag.
 */
using UnityEngine;

namespace GALRANIA.AI {
  public class AIBehavior {
    public string name { get; private set; }
    private BehaviorActions actions;

    public bool paused { get; private set; }

    public AIBehavior(string name, BehaviorActions actions) {
      this.name = name;
      this.actions = actions;
    }

    public void OnSwitchFrom() {
      if (actions.onEnd != null) {
        actions.onEnd();
      }
    }

    public void OnSwitchTo(bool startPaused = false) {
      if (actions.onBegin != null) {
        actions.onBegin();
      }

      // Pause or Resume is only called when the state actually changes, so their hooks don't fire
      // twice.
      if (startPaused && !paused) {
        Debug.Log("Behavior starting paused - pausing behavior");
        Pause();
      } else if (!startPaused && paused) {
        Debug.Log("Behavior starting unpaused - resuming behavior");
        Resume();
      }
    }

    public void Do() {
      if (!paused && actions.behavior != null) {
        actions.behavior();
      }
    }

    public void Pause() {
      // onPause and onResume are called without a null check, so they must stay non-null.
      // BehaviorActions fills them with no-op lambdas.
      actions.onPause();
      paused = true;
    }

    public void Resume() {
      actions.onResume();
      paused = false;
    }
  }
}
