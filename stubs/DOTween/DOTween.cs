// Stand-in for DOTween (DG.Tweening): a tween engine ticked each frame by a hidden "[DOTween]" object, with eases, loops, sequences and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Linear,
        InSine,
        InOutSine,
        OutQuad,
        InOutQuad,
        InCubic,
        InQuint,
        InCirc,
        OutCirc
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent component;

        static DOTween()
        {
            UnityPlayer.onReset += Clear;
        }

        internal static void Add(Tween t)
        {
            if (component == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                component = go.AddComponent<DOTweenComponent>();
            }
            t.createdFrame = Time.frameCount;
            tweens.Add(t);
        }

        /// <summary>Advances every live top-level tween; tweens created during this frame start next frame.</summary>
        internal static void Update(float deltaTime)
        {
            int frame = Time.frameCount;
            int count = tweens.Count;
            for (int i = 0; i < count && i < tweens.Count; i++)
            {
                var t = tweens[i];
                if (t.sequenceParent != null || t.createdFrame == frame)
                {
                    continue;
                }
                try
                {
                    t.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.DoKill(false);
                }
            }
            tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }

        internal static void Clear()
        {
            foreach (var t in tweens)
            {
                t.active = false;
            }
            tweens.Clear();
            component = null;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                float start = getter();
                return e => setter(start + (endValue - start) * e);
            });
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                Vector3 start = getter();
                return e => setter(start + (endValue - start) * e);
            });
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                Color start = getter();
                return e => setter(Lerp(start, endValue, e));
            });
        }

        /// <summary>A virtual tween: calls the setter with values from startValue to endValue.</summary>
        public static Tweener To(TweenCallback<float> setter, float startValue, float endValue, float duration)
        {
            return new Tweener(duration, () => e => setter(startValue + (endValue - startValue) * e));
        }

        /// <summary>Tweens only the alpha of a colour.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                float start = getter().a;
                return e =>
                {
                    Color c = getter();
                    c.a = start + (endValue - start) * e;
                    setter(c);
                };
            });
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Kills every tween whose id or target equals targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.active && t.sequenceParent == null && (Equals(t.id, targetOrId) || Equals(t.target, targetOrId)))
                {
                    t.DoKill(complete);
                    count++;
                }
            }
            return count;
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>Eased fraction for a fraction t of the duration.</summary>
        internal static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (curve != null)
            {
                var keys = curve.keys;
                float length = keys != null && keys.Length > 0 ? keys[keys.Length - 1].time : 1f;
                return curve.Evaluate(t * length);
            }
            switch (ease)
            {
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.InQuint:
                    return t * t * t * t * t;
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCirc:
                    return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
                default:
                    return t;
            }
        }
    }

    /// <summary>
    /// A tween's clock: the delay runs first, then the position moves over duration * loops (loops -1:
    /// forever). Reaching the end fires OnComplete once and kills the tween.
    /// </summary>
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal AnimationCurve easeCurve;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal bool active = true;
        internal bool playing = true;
        internal bool isComplete;
        internal bool startupDone;
        internal float elapsedDelay;
        internal float position;
        internal int createdFrame;
        internal Sequence sequenceParent;
        internal float sequencedStart;

        internal Tween(Ease ease)
        {
            this.ease = ease;
            DOTween.Add(this);
        }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>Reads the start values, once, when the tween first reaches a position.</summary>
        protected abstract void Startup();

        /// <summary>Shows the tween at a position inside one loop (0..duration).</summary>
        protected abstract void Render(float loopPosition, int loop);

        internal float EasedFraction(float loopPosition)
        {
            return duration <= 0f ? 1f : DOTween.Evaluate(ease, easeCurve, Math.Min(1f, Math.Max(0f, loopPosition / duration)));
        }

        internal void Advance(float deltaTime)
        {
            if (!active || !playing || isComplete)
            {
                return;
            }
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                {
                    return;
                }
                deltaTime = elapsedDelay - delay;
            }
            Goto(position + deltaTime);
            if (isComplete)
            {
                // Every tween that completes is killed here. DOTween does the same under its
                // default auto-kill, but it also offers SetAutoKill(false) to keep a tween for
                // replay.
                active = false;
                playing = false;
            }
        }

        /// <summary>Moves to a position over all loops, firing OnUpdate and, at the end, OnComplete.</summary>
        internal void Goto(float to)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            float full = FullDuration;
            // A tiny tolerance, so float sums of frame steps end on the frame the duration is reached.
            bool completes = to + 1e-4f >= full;
            if (!completes)
            {
                isComplete = false;
            }
            position = completes ? full : Math.Max(0f, to);
            int loop = 0;
            float loopPosition = duration;
            if (duration > 0f && !float.IsInfinity(position))
            {
                loop = (int)(position / duration);
                loopPosition = position - loop * duration;
                if (completes && loop > 0 && loopPosition <= 0f)
                {
                    loop--;
                    loopPosition = duration;
                }
            }
            else if (completes)
            {
                loop = Math.Max(loops, 1) - 1;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                loopPosition = duration - loopPosition;
            }
            Render(loopPosition, loop);
            onUpdate?.Invoke();
            if (completes && !isComplete)
            {
                isComplete = true;
                onComplete?.Invoke();
            }
        }

        internal void DoKill(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                DoComplete();
            }
            active = false;
            playing = false;
            if (this is Sequence s)
            {
                foreach (var child in s.children)
                {
                    child.active = false;
                }
            }
        }

        /// <summary>Jumps to the end and fires the callbacks; no effect on infinite loops or nested tweens.</summary>
        internal void DoComplete()
        {
            if (!active || isComplete || loops < 0 || sequenceParent != null)
            {
                return;
            }
            elapsedDelay = delay;
            Goto(FullDuration);
            active = false;
            playing = false;
        }

        private sealed class CompletionWait : CustomYieldInstruction
        {
            private readonly Tween tween;

            public CompletionWait(Tween tween)
            {
                this.tween = tween;
            }

            public override bool keepWaiting => tween.active && !tween.isComplete;
        }

        internal CustomYieldInstruction DoWaitForCompletion()
        {
            return new CompletionWait(this);
        }
    }

    /// <summary>Tweens one value: the startup reads the start value and returns what applies an eased fraction.</summary>
    public class Tweener : Tween
    {
        private readonly Func<Action<float>> startup;
        private Action<float> apply;

        internal Tweener(float duration, Func<Action<float>> startup) : base(Ease.OutQuad)
        {
            this.duration = Math.Max(0f, duration);
            this.startup = startup;
        }

        protected override void Startup()
        {
            apply = startup();
        }

        protected override void Render(float loopPosition, int loop)
        {
            apply(EasedFraction(loopPosition));
        }
    }

    /// <summary>Nested tweens placed on a timeline: Append after the end, Join with the last one, Insert at a time.</summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> children = new List<Tween>();
        private float lastInsertTime;
        private int renderedLoop;

        internal Sequence() : base(Ease.Linear)
        {
        }

        internal Sequence DoInsert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || t.startupDone)
            {
                return this;
            }
            // A nested tween's delay becomes time before it on the timeline.
            atPosition += t.delay;
            lastInsertTime = atPosition;
            t.sequenceParent = this;
            t.sequencedStart = atPosition;
            t.delay = t.elapsedDelay = 0f;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            duration = Math.Max(duration, atPosition + t.FullDuration);
            children.Add(t);
            return this;
        }

        internal Sequence DoAppend(Tween t) => DoInsert(duration, t);

        internal Sequence DoJoin(Tween t) => DoInsert(lastInsertTime, t);

        protected override void Startup()
        {
        }

        protected override void Render(float loopPosition, int loop)
        {
            if (loop != renderedLoop)
            {
                // Finish the previous loop so its nested callbacks fire, then rewind for the new one.
                bool wasBackwards = loopType == LoopType.Yoyo && renderedLoop % 2 == 1;
                RenderChildren(wasBackwards ? 0f : duration);
                renderedLoop = loop;
                if (loopType == LoopType.Restart)
                {
                    RenderChildren(0f, true);
                }
            }
            RenderChildren(duration <= 0f ? 0f : EasedFraction(loopPosition) * duration);
        }

        private void RenderChildren(float at, bool rewind = false)
        {
            foreach (var child in children)
            {
                if (!child.active)
                {
                    continue;
                }
                float local = at - child.sequencedStart;
                float full = child.FullDuration;
                if (local < 0f)
                {
                    // Only a nested tween already reached goes back to its start.
                    if (child.startupDone && (child.position > 0f || rewind))
                    {
                        child.Goto(0f);
                    }
                }
                else if (!(child.isComplete && local >= full))
                {
                    child.Goto(Math.Min(local, full));
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }

        private void OnDestroy()
        {
            DOTween.Clear();
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
}
