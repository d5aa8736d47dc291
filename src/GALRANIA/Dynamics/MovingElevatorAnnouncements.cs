/*
 * Plays a floor announcement shortly before the elevator arrives. The announcement is timed from
 * the duration the elevator reports when it starts to move.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;
using GALRANIA.Streaming;

namespace GALRANIA.Dynamics {
            
    public class MovingElevatorAnnouncements : SimpleStreamableObject
    {
        [SerializeField] private MovingElevator _movingElevator;
        [SerializeField] private GALRANIA.Audio.SoundEventData _announcement;
        [SerializeField] private string _announcementFloorParameter;
        [SerializeField] private float _timeBeforeArrival;

        private CoroutineHandle announceRoutine;

        public override void OnStreamableEnable(IStreamableParent parent)
        {
            if(_movingElevator != null)
            {
                _movingElevator.onElevatorMoveStart += PlayAnnouncement;
            }
        }

        public override void OnStreamableDisable()
        {
            if(_movingElevator != null)
            {
                _movingElevator.onElevatorMoveStart -= PlayAnnouncement;
            }
        }

        /// <summary>
        /// Any pending announcement is cancelled and any playing one stopped, so only the latest
        /// move is announced.
        /// </summary>
        private void PlayAnnouncement(float duration, int targetFloor, ElevatorMoveDirection direction)
        {
            Timing.KillCoroutines(new CoroutineHandle[] { announceRoutine });

            if(_announcement.IsPlaying())
            {
                _announcement.Stop();
            }

            announceRoutine = Timing.RunCoroutine(_DoAnnouncement(duration, targetFloor));
        }

        private IEnumerator<float> _DoAnnouncement(float duration, int targetFloor)
        {
            // For example, a 6 s trip with _timeBeforeArrival = 2 waits 4 s. targetFloor is the
            // floor's index in the elevator's floor array.
            yield return Timing.WaitForSeconds(duration - _timeBeforeArrival);

            _announcement.StoreParameter(_announcementFloorParameter, targetFloor);
            _announcement.Play();
        }
    }
}
