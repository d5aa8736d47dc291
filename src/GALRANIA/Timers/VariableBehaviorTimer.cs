/*
 * A behaviour timer whose duration is drawn again between minTime and maxTime on every Reset; the
 * duration passed to the constructor holds until the first Reset.
 */
using UnityEngine;

namespace GALRANIA.Timers
{
    public class VariableBehaviorTimer : BehaviorTimer
    {
        protected float minTime;
        protected float maxTime;

        public VariableBehaviorTimer(string timerName, float duration, float minTime, float maxTime, GameObject owningObject, bool initiallyEnabled = true) : base(timerName,duration, owningObject, initiallyEnabled)
        {
            this.minTime = minTime;
            this.maxTime = maxTime;
        }

        public override void Reset()
        {
            base.Reset();
            
            // Drawn after base.Reset, so it overrides whatever duration the base leaves.
            _duration = Random.Range(minTime, maxTime);
        }

        /// <summary>
        /// New bounds take effect at the next Reset, not on the cycle already running.
        /// </summary>
        public void UpdateVariableTimes(float minTime, float maxTime)
        {
            this.minTime = minTime;
            this.maxTime = maxTime;
        }
    }
}
