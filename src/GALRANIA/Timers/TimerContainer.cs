/*
 * A per-GameObject list of BehaviorTimers that follows the object's lifecycle. Enabling or
 * disabling the object enables or disables each timer, and destroying it unregisters each timer
 * from the global TimerController. TimerController adds timers here when they are registered with
 * this object as their owner.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Timers
{
    public class TimerContainer : MonoBehaviour
    {
        [SerializeField] private List<BehaviorTimer> timers;

        public List<BehaviorTimer> Timers => timers;

        /// <summary>
        /// Count exposed as a float; TimerController compares it with 0 to decide when to remove
        /// this component.
        /// </summary>
        public float timerCount => timers.Count;
        
        private void Awake()
        {
            // Creates the list when none was serialized, so AddTimer and the lifecycle loops never
            // meet a null list.
            if (timers == null)
            {
                timers = new List<BehaviorTimer>();
            }
        }

        private void OnEnable()
        {
            for (int i = 0; i < timers.Count; i++)
            {
                timers[i].Enable();
            }
        }

        private void OnDisable()
        {
            for (int i = 0; i < timers.Count; i++)
            {
                timers[i].Disable();
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < timers.Count; i++)
            {
                // Passes its own gameObject so the controller resolves this container rather than
                // its default one.
                GameServices.timerController.UnregisterTimer(timers[i], this.gameObject);
            }
        }

        public void AddTimer(BehaviorTimer timer)
        {
            timers.Add(timer);
        }

        public void RemoveTimer(BehaviorTimer timer)
        {
            timers.Remove(timer);
        }

        public bool HasTimer(BehaviorTimer t)
        {
            return timers.Contains(t);
        }
    }
}
