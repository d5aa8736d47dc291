/*
 * Animates the up and down buttons inside the elevator car by following a MovingElevator's move
 * events. A move start plays the up button's state when the direction is up and the down button's
 * otherwise. A move stop halts both. Subscriptions follow the component's enabled state, so a
 * disabled panel gets no events.
 */
using GALRANIA.Animations;
using UnityEngine;

namespace GALRANIA.Dynamics
{
    /// <summary>
    /// Very basic script to display button animations in the elevator.
    /// </summary>
    public class InteriorElevatorButtons : MonoBehaviour
    {
        [SerializeField]
        private MovingElevator _elevator;
        [SerializeField]
        private SimpleTimelineController _upButtonAnimator;
        [SerializeField]
        private SimpleTimelineController _downButtonAnimator;

        private void OnEnable()
        {
            _elevator.onElevatorMoveStart += OnElevatorMoveStart;
            _elevator.onElevatorMoveStop += OnElevatorMoveStop;
        }

        private void OnDisable()
        {
            _elevator.onElevatorMoveStart -= OnElevatorMoveStart;
            _elevator.onElevatorMoveStop -= OnElevatorMoveStop;
        }

        private void OnElevatorMoveStart(float duration, int targetFloor, ElevatorMoveDirection direction)
        {
            // Any direction other than up falls to the down button.
            if (direction == ElevatorMoveDirection.up)
            {
                _upButtonAnimator.PlayState();
            }
            else
            {
                _downButtonAnimator.PlayState();
            }
        }

        private void OnElevatorMoveStop()
        {
            _upButtonAnimator.Stop();
            _downButtonAnimator.Stop();
        }
    }
}
