/*
 * A clickable trigger for a timed camera effect. Once the chunk has loaded, a click while idle
 * disables clicking and runs _DoSequence. The sequence starts a music cue, then after fadeInLength
 * adds a CameraFilterPack_Edge_Sobel component to the player camera. After the rest of
 * sequenceLength it calls StopEffect, which destroys that component, stops the cue and re-enables
 * clicking.
 */
using GALRANIA.Audio;
using GALRANIA.Streaming;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Ducks {
    public class SkeletonDuckEffect : MonoBehaviour, IStreamableDependent {

        [SerializeField] private float sequenceLength = 30f;
        [SerializeField] private float fadeInLength = 0.6f;

        CameraFilterPack_Edge_Sobel skeletonEffect;

        [SerializeField] MusicCueData _duckLoop;
        [SerializeField] ActionDrivenClickable _clickable;

        bool isPlaying = false;
        CoroutineHandle spookyHandle;

        public void OnChunkLoaded() {
            _clickable.Register(AddEffect);
        }

        void AddEffect() {
            if (isPlaying) return;
            isPlaying = true;
            _clickable.DisableInteraction();
            Timing.RunCoroutine(_DoSequence());
        }

        void StopEffect() {
            Destroy(skeletonEffect);

            _duckLoop.Stop();
            // Stops before touching the clickable if this object was destroyed.
            if (this == null) return;
            isPlaying = false;
            _clickable.EnableInteraction();
        }

        IEnumerator<float> _DoSequence() {
            GameServices.musicController.PlayCue("spookyScarySkeletons", _duckLoop);

            yield return Timing.WaitForSeconds(fadeInLength);
            // The component is added after fadeInLength, not when the music starts.
            skeletonEffect = Engine.player.PlayerCamera.gameObject.AddComponent<CameraFilterPack_Edge_Sobel>();

            // With the defaults the camera component stays for 30 - 0.6 = 29.4 seconds.
            yield return Timing.WaitForSeconds(sequenceLength - fadeInLength);
            StopEffect();
        }
    }
}
