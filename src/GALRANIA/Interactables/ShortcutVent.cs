/*
 * Opens a shortcut vent once. After its chunk loads it registers a click handler on the vent's
 * clickable. The first click starts the vent's state machine, unregisters itself, disables
 * interaction, plays the open sound and sets isOpen, so later calls return at once.
 */
using Animancer;
using GALRANIA.Audio;
using GALRANIA.Streaming;
using NodeCanvas.StateMachines;
using UnityEngine;

namespace GALRANIA.Interactables
{
    public class ShortcutVent : MonoBehaviour, IStreamableDependent
    {
        [SerializeField]
        private ActionDrivenClickable _ventClickable;

        [SerializeField]
        private AnimancerComponent _animancerController;

        [SerializeField]
        private AnimationClip _startOpenAnimation;

        [SerializeField]
        private FSMOwner _ventEventFSM;

        [SerializeField]
        private SoundEventData _ventOpen;

        private bool isOpen;

        public void OnChunkLoaded()
        {
            _ventClickable.Register(OnClick);
        }

        private void OnClick()
        {
            if(isOpen)
            {
                return;
            }

            _ventEventFSM.StartBehaviour();
            _ventClickable.Unregister(OnClick);
            _ventClickable.DisableInteraction();
            _ventOpen.Play();            
            isOpen = true;
        }
    }
}
