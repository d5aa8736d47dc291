/*
 * Starts the timer held by a blackboard reference, passing alsoResetTimer through, and ends the
 * action straight away. If the reference yields no timer, it logs the timer's name as an error and
 * ends with false.
 */
using GALRANIA.Timers;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("Timers")]
    public class StartTimer : ActionTask
    {
        public BBParameter<BetterTimerReference> timerRef;
        public BBParameter<bool> alsoResetTimer;
        /// <summary>
        /// Read through the reference on every use, so it reflects whatever timer the reference
        /// currently holds.
        /// </summary>
        public BetterTimer timer => timerRef.value.timer;

        protected override void OnExecute()
        {
            if (timer != null)
            {
                timer.Start(alsoResetTimer.value);
                EndAction();
            }
            else
            {
                Debug.LogError($"Cannot find timer named {timerRef.value.timerName}");
                EndAction(false);
            }
        }
    }
}
