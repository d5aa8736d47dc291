/*
 * A clickable duck that plays a music cue and blocks further clicks for playTime seconds before
 * allowing them again.
 */
using GALRANIA.Audio;
using GALRANIA.Streaming;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Ducks {
    public class Duckiplier : SimpleStreamableObject {

        /// <summary>
        /// Not serialized, so the lock-out length is fixed here at 38 seconds.
        /// </summary>
        private float playTime = 38.0f;

        [SerializeField] private MusicCueData _duckLoop;
        [SerializeField] private ActionDrivenClickable _clickable;

        private bool isPlaying = false;

        public override void OnStreamableEnable(IStreamableParent parent) {
            _clickable.Register(OnClick);
        }

        void OnClick() {
            if (isPlaying) {
                return;
            }

            // isPlaying is set inside the coroutine on its first step and guards against
            // overlapping runs.
            Timing.RunCoroutine(_DoSequence());
        }

        IEnumerator<float> _DoSequence() {
            isPlaying = true;
            _clickable.DisableInteraction();

            GameServices.musicController.PlayCue("bingBongBringItOn", _duckLoop);

            yield return Timing.WaitForSeconds(playTime);

            // Skips the reset if the duck was destroyed during the wait.
            if (this == null) {
                yield break;
            }
            _clickable.EnableInteraction();
            isPlaying = false;
        }
    }
}
