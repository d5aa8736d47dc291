/*
 * Stores a named float parameter on the sound event through StoreParameter, then ends in the same
 * frame; the sound is not played here.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.Audio;

namespace GALRANIA.ActionTasks
{
    public class StoreSoundParameter : ActionTask
    {
        public BBParameter<SoundEventData> sound;
        public BBParameter<string> parameterName;
        public BBParameter<float> parameterValue;

        protected override void OnExecute()
        {
            sound.value.StoreParameter(parameterName.value, parameterValue.value);
            EndAction();
        }
    }
}
