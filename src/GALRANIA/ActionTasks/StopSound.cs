/*
 * Stops the sound event and ends immediately. stopInstantly is inverted before the call, so true
 * passes false to Stop.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.Audio;

namespace GALRANIA.ActionTasks
{
    public class StopSound : ActionTask
    {
        public BBParameter<SoundEventData> soundToPlay;
        public BBParameter<bool> stopInstantly;

        protected override void OnExecute()
        {
            soundToPlay.value.Stop(!stopInstantly.value);
            EndAction();
        }
    }
}
