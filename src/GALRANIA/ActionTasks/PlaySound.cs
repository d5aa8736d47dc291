/*
 * Plays the sound event at the chosen game object when overrideGameObject is set, and otherwise
 * through the parameterless Play. It then ends in the same frame.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.Audio;

namespace GALRANIA.ActionTasks
{
    public class PlaySound : ActionTask
    {
        public BBParameter<SoundEventData> soundToPlay;
        public BBParameter<bool> overrideGameObject;
        public BBParameter<GameObject> playSoundAt;

        protected override void OnExecute()
        {
            if(overrideGameObject.value)
            {
                soundToPlay.value.Play(playSoundAt.value);
            }
            else
            {
                soundToPlay.value.Play();
            }
            EndAction();
        }
    }
}
