/*
 * Plays a zone-name banner: it sets the zone and area text, plays a sound and a list of Animancer
 * clips one after another, and raises start and stop events around the whole sequence. The
 * sequence runs as an MEC coroutine, so callers get the end through the onComplete callback.
 */
using System;
using System.Collections.Generic;
using Animancer;
using GALRANIA.Audio;
using MEC;
using TMPro;
using UnityEngine;

namespace GALRANIA.UI {
    
    [Serializable]
    public class ZoneTransitionText {
        public string zoneTopText = "";
        public string areaBottomText = "";
    }
    
    public class ZoneTransition : MonoBehaviour {
        
        [SerializeField] private AnimancerComponent _animancer;

        [SerializeField] private SoundEventData _transitionSound;

        [SerializeField] private TextMeshProUGUI _zoneText;
        
        [SerializeField] private TextMeshProUGUI _areaText;

        public ZoneTransitionEvent onTransitionStart;
        public ZoneTransitionEvent onTransitionStop;

        [SerializeField] private List<ClipState.Transition> _animations;

        public bool isPlaying { get; private set; }

        IEnumerator<float> _PlayTransitionSequence() {
            _transitionSound.Play();
            foreach (var animation in _animations) {
                _animancer.Play(animation);
                // Each step waits for the clip's length divided by its playback speed. For
                // example, a 2-second clip at speed 2 waits 1 second before the next clip starts.
                yield return Timing.WaitForSeconds(animation.Clip.length / animation.Speed);
            }
        }

        public void PlayWithDelay(float delay, string zoneText, string areaText, System.Action onComplete = null) {
            Timing.RunCoroutine(_PlayWithDelay(delay, zoneText, areaText, onComplete));
        }
        
        /// <summary>
        /// onTransitionStart fires before the delay and before the text changes. The same delay is
        /// also applied after the animations finish, so a delay of 1 with clips totalling 3 seconds
        /// takes 5 seconds. onComplete runs before onTransitionStop.
        /// </summary>
        private IEnumerator<float> _PlayWithDelay(float delay, string zoneText, string areaText, System.Action onComplete) {
            onTransitionStart?.Invoke();
            yield return Timing.WaitForSeconds(delay);
            _zoneText.SetText(zoneText);
            _areaText.SetText(areaText);
            yield return Timing.WaitUntilDone(_PlayTransitionSequence());
            yield return Timing.WaitForSeconds(delay);
            onComplete?.Invoke();
            onTransitionStop?.Invoke();
        }

    }
}
