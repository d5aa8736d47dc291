// Stand-in for Unity's Mecanim and Timeline players (UnityEngine.Animator, AnimationClip, StateMachineBehaviour, Playables.PlayableDirector): no poses; states, parameters and time as the game reads them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Seconds; set by whoever builds the clip, as the imported asset would hold it.</summary>
        public float length { get; set; } = 1f;

        /// <summary>The clip's animation events, set by whoever builds the clip.</summary>
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public class AnimationEvent
    {
        /// <summary>Seconds into the clip at which the event fires.</summary>
        public float time { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>The clips of the controller's states, each named as its state.</summary>
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            _name = name;
            this.length = length;
            this.normalizedTime = normalizedTime;
        }

        public float length { get; }

        /// <summary>Loops played so far: 0 at the start, 1 at the end of the first.</summary>
        public float normalizedTime { get; }

        /// <summary>Matches the state name alone or with its layer path ("Base Layer.Name").</summary>
        public bool IsName(string name) => _name != null && (name == _name || name == "Base Layer." + _name);
    }

    /// <summary>
    /// Plays the state last named in Play; its time runs with scaled time times speed while the
    /// animator is enabled. Leaving a state calls OnStateExit on the controller's behaviours.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();
        private string _state;
        private float _stateTime;
        private float _since;
        private bool _paused;
        private float _speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public float speed
        {
            get => _speed;
            set
            {
                Rebase();
                _speed = value;
            }
        }

        public void Play(string stateName)
        {
            if (_state == stateName)
            {
                return;
            }
            if (_state != null)
            {
                AnimatorStateInfo left = GetCurrentAnimatorStateInfo(0);
                foreach (StateMachineBehaviour behaviour in _behaviours.ToArray())
                {
                    behaviour.OnStateExit(this, left, 0);
                }
            }
            _state = stateName;
            _stateTime = 0f;
            _since = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = StateLength();
            return new AnimatorStateInfo(_state, length, StateTime() / length);
        }

        /// <summary>Transitions come from controller assets, which are absent: there is never a next state.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default(AnimatorStateInfo);

        public bool IsInTransition(int layerIndex) => false;

        public void SetBool(string name, bool value) => _parameters[name] = value;

        public void SetFloat(string name, float value) => _parameters[name] = value;

        /// <summary>The controller's behaviour of type T; one is made the first time it is asked for.</summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateMachineBehaviour behaviour in _behaviours)
            {
                if (behaviour is T found)
                {
                    return found;
                }
            }
            T made = ScriptableObject.CreateInstance<T>();
            _behaviours.Add(made);
            return made;
        }

        private float StateLength()
        {
            if (runtimeAnimatorController != null)
            {
                foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
                {
                    if (clip != null && clip.name == _state)
                    {
                        return Math.Max(clip.length, 1e-4f);
                    }
                }
            }
            return 1f;
        }

        private float StateTime() => _paused ? _stateTime : _stateTime + (Time.time - _since) * _speed;

        private void Rebase()
        {
            _stateTime = StateTime();
            _since = Time.time;
        }

        private void OnEnable()
        {
            _since = Time.time;
            _paused = false;
        }

        private void OnDisable()
        {
            Rebase();
            _paused = true;
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    /// <summary>Runs its timeline's clock in scaled time: Play starts it, it stops by itself at duration.</summary>
    public class PlayableDirector : Behaviour
    {
        private double _time;
        private float _playedAt;
        private bool _playing;

        /// <summary>Seconds; the timeline asset's length, set by whoever builds the director.</summary>
        public double duration { get; set; }

        public double time
        {
            get => _playing ? Math.Min(_time + (Time.time - _playedAt), duration) : _time;
            set
            {
                _time = value;
                _playedAt = Time.time;
            }
        }

        public PlayState state => _playing && time < duration ? PlayState.Playing : PlayState.Paused;

        public void Play()
        {
            if (state == PlayState.Playing)
            {
                return;
            }
            if (time >= duration)
            {
                _time = 0;
            }
            _playedAt = Time.time;
            _playing = true;
        }

        public void Stop()
        {
            _time = time;
            _playing = false;
        }

        /// <summary>Applies the timeline at time to its bindings: there are none without the asset.</summary>
        public void Evaluate()
        {
        }
    }
}
