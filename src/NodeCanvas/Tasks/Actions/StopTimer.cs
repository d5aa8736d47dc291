/*
 * Stops the referenced timer, passing resetTimer straight through, and ends immediately. If no
 * timer is found, it logs the name and ends with false. Here the reset choice is a plain field,
 * not a blackboard parameter.
 */
using GALRANIA.Timers;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("Timers")]
    public class StopTimer : ActionTask
    {
        public BBParameter<BetterTimerReference> timerRef;
        public bool resetTimer;
        public BetterTimer timer => timerRef.value.timer;

        protected override void OnExecute()
        {
            if (timer != null)
            {
                timer.Stop(resetTimer);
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
