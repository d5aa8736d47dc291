/*
 * A clickable lever that flips between open and closed. Each click runs the open or close action,
 * records the new state, fires onLeverToggled and tweens the handle to the matching local
 * position. Further clicks are ignored until the tween completes. Subclasses can block clicks
 * through canToggle and supply the actions. SetStateViaScript snaps the handle with none of these
 * side effects.
 */
using GALRANIA.Audio;
using GALRANIA.Interactables;
using GALRANIA.Streaming;
using DG.Tweening;
using System;
using UnityEngine;

namespace GALRANIA.Interactables
{
    public class Lever : ClickableObject, IStreamableObject
    {
        [SerializeField]
        private Transform _handle;

        [SerializeField]
        private float _moveDuration = 0.5f;

        [SerializeField]
        protected Vector3 _closedPosition;

        [SerializeField]
        protected Vector3 _openPosition;

        [SerializeField]
        private SoundEventData _sound;

        [SerializeField]
        private bool playSound = true;

        [SerializeField]
        protected LeverState _currentState;

        protected Action openAction;
        protected Action closeAction;

        private bool isMoving;

        protected virtual bool canToggle => true;

        public LeverToggleEvent onLeverToggled;


        public override void OnClick()
        {
            base.OnClick();

            // canToggle lets subclasses veto a click; isMoving refuses clicks until the handle
            // has finished its swing.
            if (isMoving || !canToggle)
            {
                return;
            }

            isMoving = true;

            if (playSound)
            {
                _sound.Play(gameObject);
            }

            // Any state other than open is treated as closed here, so the click moves it to open.
            if (_currentState == LeverState.open)
            {
                // The action runs before _currentState changes, so a subclass action still sees
                // the old state.
                if (closeAction != null)
                {
                    closeAction();
                }

                _currentState = LeverState.closed;

                // DOTween's OnComplete clears isMoving once the handle arrives. If the tween never
                // completes, the lever stays locked.
                _handle.transform.DOLocalMove(_closedPosition, _moveDuration).OnComplete(OnLeverMove);

                // Listeners hear the new state at the start of the swing, not when the handle
                // arrives.
                onLeverToggled?.Invoke(_currentState);
            }
            else
            {
                if (openAction != null)
                {
                    openAction();
                }

                _currentState = LeverState.open;

                _handle.transform.DOLocalMove(_openPosition, _moveDuration).OnComplete(OnLeverMove);

                onLeverToggled?.Invoke(_currentState);
            }
        }

        private void OnLeverMove()
        {
            isMoving = false;
        }

        public override void OnStreamableEnable(IStreamableParent parent)
        {
            base.OnStreamableEnable(parent);
        }

        public override void OnStreamableDisable()
        {
            base.OnStreamableDisable();
        }


        /// <summary>
        /// Sets the state and places the handle at once: no tween, no sound, and neither the
        /// actions nor onLeverToggled.
        /// </summary>
        public void SetStateViaScript(LeverState state)
        {
            _currentState = state;

            if (state == LeverState.open)
            {
                _handle.transform.localPosition = _openPosition;
            }
            else
            {
                _handle.transform.localPosition = _closedPosition;
            }
        }
    }
}
