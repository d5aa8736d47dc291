/*
 * Alternates two timers using a boolean flag. While the flag is true the true-timer runs. When
 * that timer is done, the false-timer starts and the flag flips to false, and the reverse happens
 * when the false-timer is done. OnExecute picks the first timer from the flag's current value. The
 * action never calls EndAction, so it keeps flipping until something else stops it.
 */
using GALRANIA.Timers;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    [Category("Timers")]
    public class FlipFlopTimers : ActionTask
    {
        public BBParameter<BetterTimerReference> timerWhileTrueRef;
        public BBParameter<BetterTimerReference> timerWhileFalseRef;
        public BBParameter<bool> flag;

        private BetterTimer timerWhileTrue => timerWhileTrueRef.value.timer;
        private BetterTimer timerWhileFalse => timerWhileFalseRef.value.timer;

        protected override void OnExecute()
        {
            // init start setting
            if (flag.value)
                StartTrueTimer();
            else
                StartFalseTimer();
        }

        protected override void OnUpdate()
        {
            // Each update checks only the timer that matches the flag, and the else-if allows at
            // most one flip per update.
            if (flag.value && timerWhileTrue.Done())
            {
                StartFalseTimer();
                flag.value = false;
            }
            else if (!flag.value && timerWhileFalse.Done())
            {
                StartTrueTimer();
                flag.value = true;
            }
        }

        /// <summary>
        /// The running timer gets Start(false) and the other gets Stop(true), so only one timer is
        /// active at a time.
        /// </summary>
        private void StartTrueTimer()
        {
            timerWhileTrue.Start(false);
            timerWhileFalse.Stop(true);
        }

        private void StartFalseTimer()
        {
            timerWhileTrue.Stop(true);
            timerWhileFalse.Start(false);
        }
    }
}
