/*
 * A countdown timer measured in seconds of Time.deltaTime. On construction it registers itself
 * with GameServices.timerController, passing its owning object along. Tick adds frame time only
 * while both incrementTimer and enabled hold. Start and Stop switch incrementTimer and isTicking
 * together, Enable and Disable gate ticking separately, and Done compares the elapsed time with
 * the duration.
 */
using System;
using GALRANIA;
using UnityEngine;

namespace GALRANIA.Timers
{
    [Serializable]
    public class BehaviorTimer : ITimer
    {
        public string timerName;
        protected float _timeTicked;
        protected float _duration;
        protected bool isTicking;
        protected bool initialized;
        private bool editTimer;
        private GameObject owningObject;

        
        public float duration
        {
            get { return this._duration; }
        }

        public float timeTicked
        {
            get { return this._timeTicked; }
        }

        public float timeLeft
        {
            get { return _duration - _timeTicked; }
        }
        
        protected bool incrementTimer { get; set; }

        protected bool enabled { get; set; }

        public bool isActive
        {
            get
            {
                return enabled && isTicking;
            }
        }
        public void Tick()
        {
            if (this.incrementTimer && this.enabled)
                this._timeTicked += Time.deltaTime;
        }
        public BehaviorTimer(string timerName, float duration, GameObject owningObject, bool initiallyEnabled = true) 
        {
            this.timerName = timerName;
            this._duration = duration;
            this.owningObject = owningObject;

            initialized = true;
            enabled = true;
            // Time can start adding up right at construction, but isTicking stays false until
            // Start is called, so isActive reads false even while Tick adds time.
            incrementTimer = initiallyEnabled;

            GameServices.timerController.RegisterTimer(this, this.owningObject);
        }

        /// <summary>
        /// Elapsed time is never clamped. With a duration of 2 and 2.5 ticked, Done is true and
        /// timeLeft is -0.5.
        /// </summary>
        public virtual bool Done()
		{
            return _timeTicked >= _duration;
        }

        public virtual void Reset()
		{
            _timeTicked = 0;
        }

        public void Start(bool reset = false)
		{
            incrementTimer = true;
            isTicking = true;
            if (reset)
			{
                Reset();
			}
        }

        public void Stop(bool reset = false)
		{
            incrementTimer = false;
            isTicking = false;
            if (reset)
			{
                Reset();
			}
        }

        /// <summary>
        /// Has the same effect as Stop(true): incrementTimer and isTicking end up false and the
        /// elapsed time is zeroed.
        /// </summary>
        public void StopAndReset()
		{
            Stop();
            Reset();
		}

        public void Enable()
		{
            enabled = true;      
        }

        public void Disable()
		{
            enabled = false;
        }

        /// <summary>
        /// Changing the duration keeps the elapsed time, so shortening it below timeTicked makes
        /// Done true at once.
        /// </summary>
        public void UpdateDuration(float duration)
        {
            this._duration = duration;
        }
    }
}
