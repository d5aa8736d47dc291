/*
 * Plays one configured clip through the required AnimancerComponent, optionally each time the
 * object is enabled, starting from the beginning at the configured speed on every Play.
 */
using UnityEngine;
using Animancer;

namespace GALRANIA.Animations
{
    [RequireComponent(typeof(AnimancerComponent))]
    public class SingleAnimationPlayer : MonoBehaviour
    {
        [SerializeField] AnimationData _animation;
        [SerializeField] bool _playAutomatically = true;
        [SerializeField] private AnimancerComponent _animancerController;

        void Reset()
        {
            // Reset runs in the editor when the component is added or reset, and it fills in the
            // reference automatically.
            _animancerController = GetComponent<AnimancerComponent>();
        }

        private void OnEnable()
        {
            if (_playAutomatically)
            {
                Play();
            }
        }

        public void Play()
        {
            var state = _animancerController.Play(_animation.clip);
            state.Speed = _animation.speed;
            state.Time = 0;
        }

        public void Stop()
        {
            _animancerController.Stop();
        }
    }
}
