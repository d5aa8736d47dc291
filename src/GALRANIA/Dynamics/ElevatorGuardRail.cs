/*
 * Keeps one floor's elevator guardrail in step with a MovingElevator. When its chunk loads, it
 * sets the rail open or shut at once, depending on whether the elevator is already at this floor.
 * It then follows the elevator's move events. Every move start closes the rail and enables the
 * player blocker. A move stop reopens the rail and disables the blocker only on the floor that
 * matches currentFloor.
 */
using GALRANIA.Animations;
using GALRANIA.Audio;
using GALRANIA.Streaming;
using UnityEngine;

namespace GALRANIA.Dynamics
{
    /// <summary>
    /// Simple script to run the animations of the elevator's guardrails.
    /// </summary>
    public class ElevatorGuardRail : SimpleStreamableObject
    {
        [SerializeField]
        private DoorTimelineController _timelineController;
        [SerializeField]
        private MovingElevator _elevator;
        [SerializeField]
        private MovingElevatorFloor _thisFloor;
        [SerializeField]
        private BoxCollider _playerBlocker;

        [SerializeField]
        private SoundEventData _openSound;
        [SerializeField]
        private SoundEventData _closeSound;

        public override void OnChunkLoaded()
        {
            // The chunk-load path sets the state without playing any sound; the open and close
            // sounds come only from the move handlers.
            if (_elevator.currentFloor == _thisFloor)
            {
                _timelineController.OpenImmediately();
                _playerBlocker.enabled = false;
            }
            else
            {
                _timelineController.CloseImmediately();
                _playerBlocker.enabled = true;
            }

            _elevator.onElevatorMoveStart += OnElevatorMoveBegin;
            _elevator.onElevatorMoveStop += OnElevatorMoveEnd;
        }

        private void OnElevatorMoveBegin(float duration, int targetFloor, ElevatorMoveDirection direction)
        {
            _timelineController.Close();
            // Close and the blocker run on every floor's rail, but only the rail whose floor
            // equals currentFloor when the move starts plays the closing sound.
            if (_elevator.currentFloor == _thisFloor)
            {
                _closeSound.Play();
            }
            _playerBlocker.enabled = true;
        }

        private void OnElevatorMoveEnd()
        {
            if (_elevator.currentFloor == _thisFloor)
            {
                _timelineController.Open();
                _openSound.Play();
                _playerBlocker.enabled = false;
            }
        }
    }
}
