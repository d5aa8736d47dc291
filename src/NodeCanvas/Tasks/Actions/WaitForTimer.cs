/*
 * Caches the referenced timer when the action starts and ends on the first update where that timer
 * reports done.
 */
using GALRANIA.Timers;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    [Category("Timers")]
    public class WaitForTimer : ActionTask
    {
        public BBParameter<BetterTimerReference> timerRef;
        /// <summary>
        /// Fixed when execution starts, so a reference swapped mid-wait isn't seen until the next
        /// run.
        /// </summary>
        private BetterTimer timer;

        protected override void OnExecute()
        {
            timer = timerRef.value.timer;
        }

        protected override void OnUpdate()
        {
            if (timer.Done())
                EndAction();
        }
    }
}
