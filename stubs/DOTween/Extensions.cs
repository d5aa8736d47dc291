// Stand-in for DOTween's extension methods (DG.Tweening): tween settings, tween control and the shortcuts on Unity components.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Chained settings; a null tween passes through, as in DOTween's safe mode.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t.ease = ease;
                t.easeCurve = null;
            }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null)
            {
                t.easeCurve = animCurve;
            }
            return t;
        }

        /// <summary>-1 loops forever; a nested tween cannot loop forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null && !t.startupDone)
            {
                t.loops = loops < 0 ? -1 : Math.Max(1, loops);
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.startupDone && t.sequenceParent == null)
            {
                t.delay = delay;
            }
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null)
            {
                t.id = id;
            }
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null)
            {
                t.target = target;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onUpdate = action;
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            return s?.DoAppend(t);
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            return s?.DoJoin(t);
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            return s?.DoInsert(atPosition, t);
        }
    }

    /// <summary>Control and state queries; all accept a null or killed tween.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.DoKill(complete);
        }

        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            // withCallbacks is ignored here. Completing a Sequence renders its nested tweens to
            // their ends, so their OnUpdate and OnComplete run whatever the argument is. In
            // DOTween, this flag decides whether a Sequence's internal callbacks fire.
            t?.DoComplete();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active)
            {
                t.playing = true;
            }
            return t;
        }

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing && !t.isComplete;

        public static bool IsComplete(this Tween t) => t != null && t.isComplete;

        /// <summary>Something Timing.WaitUntilDone (MEC) waits on until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t, bool returnCustomYieldInstruction = false)
        {
            // returnCustomYieldInstruction is ignored, so this stub always gives a
            // CustomYieldInstruction. DOTween's overload without that flag returns a
            // YieldInstruction.
            return t?.DoWaitForCompletion();
        }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        private static float Lerp(float a, float b, float t) => a + (b - a) * t;

        /// <summary>Kills every tween whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                Vector3 start = target.position;
                return e => target.position = Lerp(start, endValue, e);
            }).SetTarget(target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(duration, () =>
            {
                float start = target.position.y;
                return e =>
                {
                    Vector3 p = target.position;
                    p.y = Lerp(start, endValue, e);
                    if (snapping)
                    {
                        p.y = (float)Math.Round(p.y);
                    }
                    target.position = p;
                };
            }).SetTarget(target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                Vector3 start = target.localPosition;
                return e => target.localPosition = Lerp(start, endValue, e);
            }).SetTarget(target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                float start = target.localPosition.y;
                return e =>
                {
                    Vector3 p = target.localPosition;
                    p.y = Lerp(start, endValue, e);
                    target.localPosition = p;
                };
            }).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                Vector3 start = target.localScale;
                return e => target.localScale = Lerp(start, endValue, e);
            }).SetTarget(target);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, false, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, true, endValue, duration, mode);
        }

        /// <summary>
        /// Fast: from the current Euler angles to endValue, each axis the short way round.
        /// LocalAxisAdd: turns by endValue about the object's own axes, however many degrees.
        /// </summary>
        private static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
        {
            return new Tweener(duration, () =>
            {
                Quaternion startRotation = local ? target.localRotation : target.rotation;
                Action<Quaternion> set = q =>
                {
                    if (local)
                    {
                        target.localRotation = q;
                    }
                    else
                    {
                        target.rotation = q;
                    }
                };
                if (mode == RotateMode.LocalAxisAdd)
                {
                    return e => set(startRotation * Quaternion.Euler(endValue * e));
                }
                Vector3 start = startRotation.eulerAngles;
                Vector3 end = new Vector3(ShortWay(start.x, endValue.x), ShortWay(start.y, endValue.y), ShortWay(start.z, endValue.z));
                return e => set(Quaternion.Euler(Lerp(start, end, e)));
            }).SetTarget(target);
        }

        private static float ShortWay(float from, float to)
        {
            float delta = (to - from) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return from + delta;
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                Quaternion start = target.localRotation;
                return e => target.localRotation = Quaternion.Slerp(start, endValue, e);
            }).SetTarget(target);
        }

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
        {
            return DOTween.To(() => target.intensity, x => target.intensity = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOColor(this Light target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOOffset(this Material target, Vector2 endValue, string property, float duration)
        {
            return new Tweener(duration, () =>
            {
                Vector2 start = target.GetTextureOffset(property);
                return e => target.SetTextureOffset(property, start + (endValue - start) * e);
            }).SetTarget(target);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                float start = target.anchoredPosition.x;
                return e =>
                {
                    Vector2 p = target.anchoredPosition;
                    p.x = start + (endValue - start) * e;
                    target.anchoredPosition = p;
                };
            }).SetTarget(target);
        }
    }
}
