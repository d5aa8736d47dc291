/*
 * A serializable timer that adds scaled frame time up to a duration, which is either fixed or
 * drawn at random between a minimum and maximum. The file also holds a reference type that finds
 * one of these timers by name inside a BetterTimerContainer. The duration is chosen by Initialize
 * and again on every Reset, so a range timer gets a new length each cycle. Tick only advances
 * while the timer is enabled, and Done compares elapsed time with the chosen duration. After
 * completion, the caller must call Reset to run it again.
 */
using System;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace GALRANIA.Timers
{
    [Serializable]
    public class BetterTimer : ITimer
    {
        [SerializeField] private string _timerName;
        public string timerName => _timerName;

        [SerializeField] private TimerDurationType _timerDurationType;

        [SerializeField] private float _duration;
        
        [SerializeField] private float _minDuration;
        
        [SerializeField] private float _maxDuration;
        
        /// <summary>
        /// Serialized, so a timer checked as enabled in the inspector starts advancing as soon as
        /// something calls its Tick.
        /// </summary>
        [SerializeField] bool _isEnabled;

        /// <summary>
        /// Stays 0 until Initialize or Reset runs, so before that, Done reports true at once (0
        /// &gt;= 0).
        /// </summary>
        private float actualDuration;

        public float duration => actualDuration;
        
        private float _timeTicked;

        public float timeTicked => _timeTicked;

        /// <summary>
        /// Goes negative once elapsed time passes the duration, because Tick keeps adding after
        /// Done turns true.
        /// </summary>
        public float timeLeft => actualDuration - _timeTicked;
        private bool isTicking;

        private void CompleteInstantly()
        {
            _timeTicked = actualDuration;
        }
        
        public bool Done()
        {
            return _timeTicked >= actualDuration;
        }

        public void Reset()
        {
            SetDuration();
            _timeTicked = 0;
        }

        public void Initialize()
        {
            SetDuration();
        }
        
        /// <summary>
        /// Without reset, the timer resumes from its current elapsed time; with reset, a new
        /// duration is drawn and elapsed time returns to 0.
        /// </summary>
        public void Start(bool reset = false)
        {
            _isEnabled = true;
            
            if (reset)
            {
                Reset();
            }
        }

        public void Stop(bool reset = false)
        {
            _isEnabled = false;
            
            if (reset)
            {
                Reset();
            }
        }
        
        public void Tick()
        {
            if (_isEnabled == false)
            {
                return;
            }

            // Time.deltaTime is scaled, so the timer stops while timeScale is 0 and runs faster
            // when timeScale is above 1.
            _timeTicked += Time.deltaTime;
        }

        private bool isConstant => _timerDurationType == TimerDurationType.constant;
        
        private void SetDuration()
        {
            switch (_timerDurationType) 
            {
                case TimerDurationType.constant:
                    actualDuration = _duration;
                    break;
                case TimerDurationType.range:
                    // The float overload of Random.Range includes both ends: with a minimum of 2
                    // and a maximum of 5, the duration can be any value from 2 to 5.
                    actualDuration = UnityEngine.Random.Range(_minDuration, _maxDuration);
                    break;
                default:
                    // Any other duration type throws, so Initialize and Reset both fail for it.
                    throw new NotImplementedException();

            }
        }
        
        public void ManuallySetTimer(float newTick)
        {
            _timeTicked = newTick;
        }

        /// <summary>
        /// Sets the duration directly, bypassing the duration type; the next Reset draws it again
        /// from the serialized settings.
        /// </summary>
        public void ManuallySetTimer(float newTick, float newDuration)
        {
            _timeTicked = newTick;
            actualDuration = newDuration;
        }
    }
    
    [Serializable]
    public class BetterTimerReference
    {
        public BetterTimerContainer timerContainer;

        public string timerName;

        /// <summary>
        /// Searched on each access. It returns null when no timer has that name and throws if
        /// timerContainer is unset.
        /// </summary>
        public BetterTimer timer => timerContainer.timers.FirstOrDefault(x => x.timerName.Equals(timerName));

        /// <summary>
        /// Builds inspector dropdown options from the container's timer names, using each name as
        /// both label and value; the list is empty when there is no container.
        /// </summary>
        public ValueDropdownList<string> GetTimers()
        {
            ValueDropdownList<string> options = new ValueDropdownList<string>();

            if (timerContainer == null)
            {
                return options;
            }

            for (int i = 0; i < timerContainer.timers.Count; i++)
            {
                options.Add(timerContainer.timers[i].timerName, timerContainer.timers[i].timerName);
            }

            return options;
        }
    }   
}
