/*
 * Holds the delegates an AIBehavior calls. The four hooks start as no-ops, while behavior starts
 * null.
 */
using System;

namespace GALRANIA.AI {
  public class BehaviorActions {
    public Action behavior;
    public Action onBegin, onEnd, onPause, onResume;

    public BehaviorActions() {
      onBegin = () => { };
      onEnd = () => { };
      onPause = () => { };
      onResume = () => { };
    }
  }
}
