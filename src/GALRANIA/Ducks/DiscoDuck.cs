/*
 * A clickable duck that throws a 15-second party. A click while idle starts _Party, which blocks
 * clicks, plays a music cue on this object and lifts the model 0.75 units over a second. It then
 * turns on the disco lights, spins them, and bobs and rotates the model in endless loops. After 15
 * seconds the loops are killed and the lights switched off. The model eases back to its starting
 * rotation and height, and clicking returns only when the descent tween completes.
 * OnStreamableDisable can cut this short and restore the rest state immediately.
 */
using GALRANIA.Audio;
using GALRANIA.Streaming;
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Ducks {

    public class DiscoDuck : SimpleStreamableObject {

        [SerializeField] private Transform _modelTransform;
        [SerializeField] private Light[] _discoLights;
        [SerializeField] private ClickableObject _clickable;
        [SerializeField] private MusicCueData _musicToPlay;

        /// <summary>
        /// Set by _Party for the whole run and cleared when the loops end; it stops a second party
        /// from starting.
        /// </summary>
        private bool isPartying;
        private CoroutineHandle partyRoutine;
        /// <summary>
        /// The model's local Y before the lift, saved so both the normal ending and
        /// OnStreamableDisable can return to it.
        /// </summary>
        private float defaultHeight;

        private Sequence lightsSequence;
        private Tween duckDanceMovement;
        private Tween duckDanceRotation;

        public override void OnStreamableEnable(IStreamableParent parent) {
            // The lights start off each time the duck is enabled and are switched on only after
            // the lift completes.
            DisableLights();
            _clickable.onClick += OnClick;
        }

        void OnClick() {
            if (!isPartying) {
                partyRoutine = Timing.RunCoroutine(_Party());
            }
        }

        IEnumerator<float> _Party() {
            isPartying = true;
            _clickable.DisableInteraction();

            GameServices.musicController.PlayCue("discoDuck", _musicToPlay, gameObject, true);

            defaultHeight = _modelTransform.localPosition.y;
            var startingRotation = _modelTransform.localRotation;
            _modelTransform.DOLocalMoveY(defaultHeight+0.75f, 1.0f);
            yield return Timing.WaitForSeconds(1.0f);

            EnableLights();

            lightsSequence = DoStandardLightsRotation();
            // Bobs between the lifted height and 0.5 above it. With a rest height of 0, the model
            // moves from 0.75 to 1.25 and back, taking 2 seconds each way.
            duckDanceMovement = _modelTransform.DOLocalMoveY(_modelTransform.localPosition.y+0.5f, 2.0f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            // LocalAxisAdd adds a full 360-degree turn every 3 seconds; the linear ease keeps the
            // spin speed even across loop boundaries.
            duckDanceRotation = _modelTransform.DOLocalRotate(new Vector3(0, 360, 0), 3.0f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
            yield return Timing.WaitForSeconds(15.0f);

            lightsSequence.Kill();
            duckDanceMovement.Kill();
            duckDanceRotation.Kill();
            // Cleared before the descent tweens start, so from here on OnStreamableDisable leaves
            // the descent and the final EnableInteraction to the tween.
            isPartying = false;

            DisableLights();

            _modelTransform.DOLocalRotateQuaternion(startingRotation, 1);
            _modelTransform.DOLocalMoveY(defaultHeight, 1.0f).OnComplete(() => {
                _clickable.EnableInteraction();
            });
        }

        void EnableLights() {
            for (int i = 0; i < _discoLights.Length; ++i) {
                _discoLights[i].enabled = true;
            }
        }

        void DisableLights() {
            for (int i = 0; i < _discoLights.Length; ++i) {
                _discoLights[i].enabled = false;
            }
        }

        /// <summary>
        /// Stops the coroutine and, if a party is running, ends its tweens, settles the duck at its
        /// rest height and lets it be clicked again.
        /// </summary>
        public override void OnStreamableDisable() {
            // Stops the coroutine at its current wait so it never reaches its own ending; the
            // reset below takes its place.
            partyRoutine.IsRunning = false;
            if (isPartying) {
                lightsSequence?.Kill();
                duckDanceMovement?.Kill();
                duckDanceRotation?.Kill();
                // DOKill also stops the lift and any other tweens on the model transform, which
                // the three stored handles don't cover.
                _modelTransform.DOKill();
                var restPosition = _modelTransform.localPosition;
                restPosition.y = defaultHeight;
                // Only the height snaps back; the model's rotation stays wherever the spin left
                // it.
                _modelTransform.localPosition = restPosition;
                DisableLights();
                isPartying = false;
                _clickable.EnableInteraction();
            }
        }

        Sequence DoStandardLightsRotation() {
            Sequence lightSequence = DOTween.Sequence();

            for(int i = 0; i <  _discoLights.Length; ++i) {
                // Each light adds 900 degrees of yaw over 7 seconds, about 128.6 degrees per
                // second. Join runs all the lights in parallel, and SetLoops(-1) on the returned
                // sequence repeats it forever.
                lightSequence.Join(_discoLights[i].transform.DOLocalRotate(new Vector3(0, 900, 0), 7.0f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear)).SetLoops(-1);
            }

            lightSequence.Play();
            return lightSequence;
        }
    }
}
