// Stand-in for Animancer (Animancer): states whose time runs by their clip's length and speed, with fades, end events and animation events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Animancer
{
    public enum FadeMode
    {
        FixedSpeed,
        FromStart
    }

    public struct AnimancerEvent
    {
        public class Sequence
        {
            public Action OnEnd;
        }
    }

    // Advances the states it plays in Update, by Time.deltaTime times each state's Speed.
    public class AnimancerComponent : MonoBehaviour
    {
        private readonly List<AnimancerState> states = new List<AnimancerState>();
        private readonly Dictionary<AnimationClip, ClipState> clipStates = new Dictionary<AnimationClip, ClipState>();

        public AnimancerState Play(AnimationClip clip)
        {
            return Play(GetState(clip), 0f);
        }

        public AnimancerState Play(AnimationClip clip, float fadeDuration, FadeMode mode = FadeMode.FixedSpeed)
        {
            return Play(GetState(clip), fadeDuration, mode);
        }

        public AnimancerState Play(ClipState.Transition transition)
        {
            // This plays with no fade, while Animancer plays a transition with the transition's
            // own fade duration; this Transition carries only a clip and a speed.
            return Play(transition, 0f);
        }

        public AnimancerState Play(ClipState.Transition transition, float fadeDuration, FadeMode mode = FadeMode.FixedSpeed)
        {
            var state = Play(GetState(transition.Clip), fadeDuration, mode);
            state.Speed = transition.Speed;
            return state;
        }

        // Fades the state in and every other state out over fadeDuration. Playing a state clears its end event, as
        // Animancer does; it continues from its current time unless mode is FromStart.
        public AnimancerState Play(AnimancerState state, float fadeDuration, FadeMode mode = FadeMode.FixedSpeed)
        {
            if (!states.Contains(state))
            {
                states.Add(state);
            }
            if (mode == FadeMode.FromStart)
            {
                state.Time = 0f;
            }
            state.Events.OnEnd = null;
            state.Begin();
            state.StartFade(1f, fadeDuration);
            foreach (var other in states)
            {
                if (other != state)
                {
                    other.StartFade(0f, fadeDuration);
                }
            }
            return state;
        }

        public void Stop()
        {
            foreach (var state in states)
            {
                state.Stop();
            }
        }

        private ClipState GetState(AnimationClip clip)
        {
            ClipState state;
            if (!clipStates.TryGetValue(clip, out state))
            {
                state = new ClipState(clip);
                clipStates.Add(clip, state);
            }
            return state;
        }

        private void Update()
        {
            foreach (var state in states.ToArray())
            {
                state.Advance(Time.deltaTime);
            }
        }
    }

    public abstract class AnimancerState
    {
        private float time;
        private bool endFired;
        private float fadeTarget;
        private float fadeSpeed;
        internal readonly List<AnimationEventReceiver> receivers = new List<AnimationEventReceiver>();

        public AnimancerEvent.Sequence Events { get; } = new AnimancerEvent.Sequence();
        public float Speed { get; set; } = 1f;
        public float Weight { get; set; }
        public bool IsPlaying { get; private set; }

        public abstract float Length { get; }

        public float Time
        {
            get { return time; }
            set
            {
                time = value;
                endFired &= value >= Length;
            }
        }

        internal void Begin()
        {
            IsPlaying = true;
            endFired = false;
        }

        public void Stop()
        {
            IsPlaying = false;
            Weight = 0f;
            fadeSpeed = 0f;
            Time = 0f;
        }

        // Moves Weight to targetWeight over fadeDuration; a state faded out to 0 stops.
        public void StartFade(float targetWeight, float fadeDuration)
        {
            fadeTarget = targetWeight;
            if (fadeDuration <= 0f)
            {
                Weight = targetWeight;
                fadeSpeed = 0f;
                if (targetWeight <= 0f)
                {
                    Stop();
                }
                return;
            }
            fadeSpeed = Mathf.Abs(targetWeight - Weight) / fadeDuration;
        }

        // The callbacks set on event receivers fire for each of the clip's events whose time this step passes; the end event
        // once per play.
        internal void Advance(float deltaTime)
        {
            if (fadeSpeed > 0f)
            {
                var step = fadeSpeed * deltaTime;
                Weight = Math.Abs(fadeTarget - Weight) <= step ? fadeTarget : Weight + Math.Sign(fadeTarget - Weight) * step;
                if (Weight == fadeTarget)
                {
                    StartFade(fadeTarget, 0f);
                }
            }
            if (!IsPlaying)
            {
                return;
            }
            var before = time;
            time += deltaTime * Speed;
            foreach (var animationEvent in (this as ClipState)?.Clip?.events ?? new AnimationEvent[0])
            {
                if (before <= animationEvent.time && animationEvent.time < time)
                {
                    foreach (var receiver in receivers.ToArray())
                    {
                        receiver.Fire(this, animationEvent);
                    }
                }
            }
            // This end event fires once per play and only when time reaches Length. Animancer
            // instead keeps invoking an end event every frame after its time has passed. With a
            // negative Speed, Animancer ends the state at time 0, so a state played backwards here
            // never ends.
            if (!endFired && time >= Length)
            {
                endFired = true;
                Events.OnEnd?.Invoke();
            }
        }
    }

    public class ClipState : AnimancerState
    {
        public ClipState(AnimationClip clip)
        {
            Clip = clip;
        }

        public AnimationClip Clip { get; }

        public override float Length
        {
            get { return Clip != null ? Clip.length : 0f; }
        }

        [Serializable]
        public class Transition
        {
            public AnimationClip Clip { get; set; }
            public float Speed { get; set; } = 1f;
        }
    }

    // Blends two clips by Parameter between their thresholds; its length is the blend of theirs.
    public class LinearMixerState : AnimancerState
    {
        private AnimationClip clipA;
        private AnimationClip clipB;
        private float thresholdA;
        private float thresholdB;

        public float Parameter { get; set; }

        public void Initialise(AnimationClip clipA, AnimationClip clipB, float thresholdA, float thresholdB)
        {
            this.clipA = clipA;
            this.clipB = clipB;
            this.thresholdA = thresholdA;
            this.thresholdB = thresholdB;
        }

        public override float Length
        {
            get
            {
                var t = thresholdB != thresholdA ? Mathf.Clamp01((Parameter - thresholdA) / (thresholdB - thresholdA)) : 0f;
                return Mathf.Lerp(clipA != null ? clipA.length : 0f, clipB != null ? clipB.length : 0f, t);
            }
        }
    }

    public class AnimationEventReceiver
    {
        private AnimancerState state;
        private Action<AnimationEvent> callback;

        // The callback fires only for events of this state.
        public void Set(AnimancerState state, Action<AnimationEvent> callback)
        {
            if (this.state != null)
            {
                this.state.receivers.Remove(this);
            }
            this.state = state;
            this.callback = callback;
            state.receivers.Add(this);
        }

        internal void Fire(AnimancerState source, AnimationEvent animationEvent)
        {
            if (source == state && callback != null)
            {
                callback(animationEvent);
            }
        }
    }

    public class SimpleEventReceiver : MonoBehaviour
    {
        public AnimationEventReceiver onEvent = new AnimationEventReceiver();
    }
}
