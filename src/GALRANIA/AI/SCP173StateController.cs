/*
 * Holds SCP-173's current state. SwitchState stores a new value and raises onStateChange with the
 * old and new states. Spawn enters the wandering state.
 */
using UnityEngine;

namespace GALRANIA.AI {
  public class SCP173StateController: MonoBehaviour, ISpawnableAI {
    [SerializeField]
    private SCP173State _currentState;
    public SCP173State currentState { get { return _currentState; } }

    public SCP173StateChangedEvent onStateChange;

    public void SwitchState(SCP173State newState) {
      // Switching to the state it already holds does nothing, so no event is raised.
      if (newState.Equals(_currentState)) {
        return;
      }

      var oldState = currentState;
      _currentState = newState;

      if (onStateChange != null) {
        onStateChange(oldState, currentState);
      }
    }

    public void Spawn() {
      SwitchState(SCP173State.wandering);
    }
  }
}
