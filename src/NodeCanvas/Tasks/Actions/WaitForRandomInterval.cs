/*
 * Waits for a random duration, chosen once per execution between minTime and maxTime, and then
 * ends with the configured finishStatus.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    [Category("✫ Utility")]
    public class WaitForRandomInterval : ActionTask
    {
        public BBParameter<float> minTime = 1;
        public BBParameter<float> maxTime = 2;
        public CompactStatus finishStatus = CompactStatus.Success;
        private float waitTime;

        protected override string info
        {
            get { return string.Format("Wait between {0} and {1} sec.", minTime, maxTime); }
        }

        protected override void OnExecute()
        {
            // Unity's float Random.Range includes both ends. For example, bounds 1 and 2 might
            // yield 1.37, and the wait then ends on the first update where elapsedTime reaches
            // 1.37.
            waitTime = Random.Range(minTime.value, maxTime.value);
        }

        protected override void OnUpdate()
        {
            // Any finishStatus other than Success ends the action as failed.
            if (elapsedTime >= waitTime)
                EndAction(finishStatus == CompactStatus.Success);
        }
    }
}
