/*
 * Shows a zone title on the HUD near the end of an elevator trip, but only when the player rides
 * in the cart. A per-floor cooldown can limit how often the same title appears.
 */
using System.Collections.Generic;
using GALRANIA.Audio;
using GALRANIA.Streaming;
using GALRANIA.UI;
using MEC;
using UnityEngine;

namespace GALRANIA.Dynamics
{
    public class MovingElevatorZoneTransitions : SimpleStreamableObject
    {
        [SerializeField]
        private MovingElevator _movingElevator;

        [SerializeField]
        private List<ZoneTransitionText> _zoneTexts = new List<ZoneTransitionText>();

        [SerializeField] 
        private EventTrigger _elevatorCartTrigger;

        [SerializeField] 
        private float _timeBeforeArrival = 0;

        [SerializeField] 
        private bool _hasCooldown = true;

        /// <summary>
        /// Cooldown in seconds, measured against Time.time.
        /// </summary>
        [SerializeField] 
        private float _cooldownPerLevel = 1200.0f;
        /// <summary>
        /// Maps each floor index to the Time.time when its title was last shown.
        /// </summary>
        private Dictionary<int, float> floorTimes = new Dictionary<int, float>();
        
        private CoroutineHandle zoneCoroutine;
        
        public override void OnStreamableEnable(IStreamableParent parent)
        {
            if (_movingElevator != null)
            {
                _movingElevator.onElevatorMoveStart += ShowZoneTransition;
            }
        }

        public override void OnStreamableDisable()
        {
            if (_movingElevator != null)
            {
                _movingElevator.onElevatorMoveStart -= ShowZoneTransition;
            }
        }

        /// <summary>
        /// A pending title is cancelled even when no new one will be shown. The timestamp updates
        /// only when a title actually shows. Example with the default 1200: a title shows for floor
        /// 2 at t = 100. Another trip there at t = 900 shows nothing. A trip at t = 1301 shows the
        /// title and stores 1301.
        /// </summary>
        private void ShowZoneTransition(float duration, int targetFloor, ElevatorMoveDirection direction)
        {
            Timing.KillCoroutines(new CoroutineHandle[] {zoneCoroutine});

            if (_elevatorCartTrigger.PlayerInCollider() == false)
            {
                return;
            }
            
            if (!_hasCooldown)
            {
                zoneCoroutine = Timing.RunCoroutine(_ShowTransition(duration, targetFloor));

                return;
            }
            
            if (floorTimes.ContainsKey(targetFloor))
            {
                if (Time.time - floorTimes[targetFloor] > _cooldownPerLevel)
                {
                    floorTimes[targetFloor] = Time.time;
                    zoneCoroutine = Timing.RunCoroutine(_ShowTransition(duration, targetFloor));
                    return;
                }
            }
            else
            {
                floorTimes.Add(targetFloor, Time.time);
                zoneCoroutine = Timing.RunCoroutine(_ShowTransition(duration, targetFloor));
            }
        }

        private IEnumerator<float> _ShowTransition(float duration, int targetFloor) {
            yield return Timing.WaitForSeconds(duration - _timeBeforeArrival);

            // The floor index selects the zone text directly. A floor with no entry shows nothing.
            if (_zoneTexts != null && _zoneTexts.Count > targetFloor)
            {
                GameServices.ui.hud.zoneTransition.PlayWithDelay(0.25f, _zoneTexts[targetFloor].zoneTopText, _zoneTexts[targetFloor].areaBottomText);
            }
        }
    }
}
