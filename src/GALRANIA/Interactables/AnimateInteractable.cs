/*
 * A clickable object that plays one Animancer clip, with an optional sound, on each click. Clicks
 * are ignored while the clip is still playing. In lore-friendly games it disables its own
 * interaction at Start.
 */
using GALRANIA.Animations;
using GALRANIA.Audio;
using FMODUnity;
using UnityEngine;

namespace GALRANIA.Interactables
{
    public class AnimateInteractable : ClickableObject
    {
        [SerializeField]
        private bool _hasSound;
        [SerializeField]
        private SoundEventData _sound;

        [SerializeField]
        private Animancer.AnimancerComponent _controller;
        [SerializeField]
        private AnimationData _animation;

        private bool isAnimating;

        [SerializeField]
        private bool disableForLoreFriendly;

        public void Start()
        {
            if (disableForLoreFriendly && Engine.world.gameParams.loreFriendly)
                DisableInteraction();
        }

        /// <summary>
        /// The base click is not called here, so only the animation and sound run.
        /// </summary>
        public override void OnClick()
        {
            PlayAnimation();
        }

        private void OnAnimationComplete()
        {
            isAnimating = false;
        }

        private void PlayAnimation()
        {
            if (!isAnimating)
            {
                isAnimating = true;
                Animancer.AnimancerState state = _controller.Play(_animation.clip);
                state.Speed = _animation.speed;
                // The end event clears isAnimating; until it fires, PlayAnimation ignores further
                // clicks.
                state.Events.OnEnd += OnAnimationComplete;
                if (_hasSound)
                {
                    _sound.Play();
                }
            }
        }

    }
}
