/*
 * Drives an Animancer blend between an idle clip and a move clip for a unit moved by an AIPath. In
 * Awake, each MovingUnitState in _animations builds its own LinearMixerState. PlayState selects
 * one by name and plays its mixer with a 0.25 second fade. While isActive is true, Update sets
 * that mixer's parameter and speed from the pathfinder velocity, and StopAnimating clears
 * isActive, optionally settling on idle first.
 */
using System;
using Animancer;
using GALRANIA.Animations;
using Pathfinding;
using UnityEngine;

namespace GALRANIA.AI
{
    [Serializable]
    public class MovingUnitState
    {
        public string stateName;
        
        public AnimationData idleAnimation;
        public AnimationData moveAnimation;
        [SerializeField] private float _minAnimationSpeed = 1.0f;
        [SerializeField] private float _maxAnimationSpeed = 2.0f;
        [SerializeField] private bool _scaleMovementLinearly;
        [SerializeField] private float _maxStateMovingSpeed;

        public bool scaleMovementLinearly => _scaleMovementLinearly;
        public float minAnimationSpeed => _minAnimationSpeed;
        public float maxAnimationSpeed => _maxAnimationSpeed;

        /// <summary>
        /// Set once by AddStateToController; a second call logs an error and keeps the existing
        /// mixer.
        /// </summary>
        public LinearMixerState stateMixer { get; private set; }

        public void AddStateToController(AnimancerComponent controller, string stateKey)
        {
            if (stateMixer != null)
            {
                Debug.LogError("MovingAnimationData: mixer has already been initialized and cannot be reused");
                return;
            }
            
            stateMixer = new LinearMixerState();
            // Threshold 0 is the idle clip and threshold 1 is the move clip, so parameter values
            // between them blend the two.
            stateMixer.Initialise(idleAnimation.clip, moveAnimation.clip, 0.0f, 1.0f);
        }

        public float GetAnimationSpeed(float currentMoveSpeed)
        {
            // Linear map from move speed to playback speed, with no clamping. Example: min 1, max
            // 2 and _maxStateMovingSpeed 4 at speed 2 give 0.5 * 1 + 1 = 1.5, while speed 8 gives
            // 3.
            return (currentMoveSpeed/_maxStateMovingSpeed) * (_maxAnimationSpeed - _minAnimationSpeed) + _minAnimationSpeed;
        }

    }

    public class MovingUnitAnimator : MonoBehaviour
    {
        [SerializeField] private AnimancerComponent _animancer;
        [SerializeField] private AIPath _pathfinder;
        [SerializeField] private MovingUnitState[] _animations;

        private string stateKey = "Idle Walk Mixer";
        private bool isInitialized;
        public bool isActive { get; private set; }

        private MovingUnitState currentState;

        /// <summary>
        /// Each state gets its mixer here, before PlayState can play it.
        /// </summary>
        private void Awake()
        {
            for (int i = 0; i < _animations.Length; ++i)
            {
                _animations[i].AddStateToController(_animancer, stateKey);
            }
        }

        private void Update()
        {
            if (isActive)
            {
                // Near-zero velocity snaps to the idle clip at idle speed and skips the move
                // branch.
                if (Mathf.Approximately(_pathfinder.velocity.magnitude, 0.0f))
                {
                    currentState.stateMixer.Parameter = 0;
                    currentState.stateMixer.Speed = currentState.idleAnimation.speed;
                    return;
                }

                // Example: magnitude 0.4 gives parameter 0.4, weighting idle 0.6 and move 0.4. Any
                // magnitude of 1 or more plays the move clip alone.
                currentState.stateMixer.Parameter = Mathf.Clamp(_pathfinder.velocity.magnitude, 0, 1.0f);
                currentState.stateMixer.Speed = currentState.moveAnimation.speed;
            }
        }

        public void PlayState(string stateName)
        {
            // Returning here avoids restarting the fade for a state that is already playing.
            if (currentState != null && currentState.stateName.Equals(stateName) && isActive)
            {
                Debug.Log("Already playing state, returning");
                return;
            }
            
            // The first state whose name matches exactly wins. An unknown name logs an error and
            // leaves currentState unchanged.
            for (int i = 0; i < _animations.Length; ++i)
            {
                if (_animations[i].stateName.Equals(stateName))
                {
                    currentState = _animations[i];
                    StartAnimating();
                    return;
                }
            }
            
            Debug.LogError("MovingUnitAnimator: Cannot set state to one that does not exist ; '" + stateName + "'");
        }

        /// <summary>
        /// Requires a state chosen by PlayState; currentState is null until then.
        /// </summary>
        public void StartAnimating()
        {
            Debug.Log("Starting MovingUnityAnimator");
            isActive = true;
            _animancer.Play(currentState.stateMixer, 0.25f);
            // Starts from pure idle, and Update overwrites this on the next active frame.
            currentState.stateMixer.Parameter = 0.0f;
        }

        public void StopAnimating(bool playIdle = false)
        {
            // The idle values set here persist, because isActive becomes false below and Update no
            // longer overrides the mixer.
            if (isActive && playIdle)
            {
                Debug.Log("MovingUnitAnimator: Starting fade to idle");
                currentState.stateMixer.Parameter = 0.0f;
                currentState.stateMixer.Speed = currentState.idleAnimation.speed;
            }

            isActive = false;
        }
    }
}
