// Stand-in for More Effective Coroutines (MEC): a frame-driven scheduler of IEnumerator<float> coroutines per segment.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    /// <summary>
    /// MEC's enum also has FixedUpdate and SlowUpdate, which this stub lacks.
    /// </summary>
    public enum Segment
    {
        Update,
        LateUpdate,
        RealtimeUpdate,
        EditorUpdate
    }

    public enum SingletonBehavior
    {
        Abort,
        Overwrite
    }

    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        private readonly int id;

        internal CoroutineHandle(int id)
        {
            this.id = id;
        }

        internal int Id => id;

        /// <summary>False for the default handle and for ended coroutines; setting false kills the coroutine.</summary>
        public bool IsRunning
        {
            get => Timing.IsRunning(this);
            set
            {
                if (!value)
                {
                    Timing.KillCoroutines(this);
                }
            }
        }

        public bool Equals(CoroutineHandle other) => id == other.id;

        public override bool Equals(object obj) => obj is CoroutineHandle other && Equals(other);

        public override int GetHashCode() => id;

        public static bool operator ==(CoroutineHandle a, CoroutineHandle b) => a.id == b.id;

        public static bool operator !=(CoroutineHandle a, CoroutineHandle b) => a.id != b.id;
    }

    /// <summary>
    /// Lives on a hidden "[Timing]" object created on first use. A yield of t resumes the coroutine on the
    /// first frame its segment's clock reaches t (so negative infinity means the next frame); NaN means it is
    /// held by WaitUntilDone or continues at once (GetMyHandle, an already finished target).
    /// </summary>
    public class Timing : MonoBehaviour
    {
        public const float WaitForOneFrame = float.NegativeInfinity;

        private const double ClockEpsilon = 1e-4;
        private const int MaxImmediateResumes = 10000;

        private sealed class Routine
        {
            public int id;
            public IEnumerator<float> body;
            public Segment segment;
            public float resumeAt = float.NegativeInfinity;
            public Routine awaited;
            public Func<bool> holdWhile;
            public bool resumeNow;
            public bool done;
            public int lastFrame = int.MinValue;
            public List<Routine> waiters;
        }

        private static Timing instance;
        private static int nextId = 1;
        private static Routine current;
        private static readonly Dictionary<int, Routine> running = new Dictionary<int, Routine>();
        private static readonly List<Routine>[] segments = { new List<Routine>(), new List<Routine>(), new List<Routine>() };

        static Timing()
        {
            UnityPlayer.onReset += () =>
            {
                ClearAll();
                instance = null;
            };
        }

        private static void EnsureInstance()
        {
            if (instance == null)
            {
                var go = new GameObject("[Timing]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Timing>();
            }
        }

        private void Update()
        {
            Process(Segment.Update);
            Process(Segment.RealtimeUpdate);
        }

        private void LateUpdate()
        {
            Process(Segment.LateUpdate);
        }

        private void OnDestroy()
        {
            if (instance == this || instance == null)
            {
                ClearAll();
                instance = null;
            }
        }

        private static void ClearAll()
        {
            foreach (var r in running.Values)
            {
                r.done = true;
            }
            running.Clear();
            foreach (var list in segments)
            {
                list.Clear();
            }
            current = null;
        }

        /// <summary>The segment's clock: scaled game time, or unscaled time for RealtimeUpdate (runs at timeScale 0).</summary>
        private static double Clock(Segment segment)
        {
            return segment == Segment.RealtimeUpdate ? Time.unscaledTime : Time.time;
        }

        private static void Process(Segment segment)
        {
            var list = segments[(int)segment];
            double clock = Clock(segment);
            int frame = Time.frameCount;
            int count = list.Count;
            for (int i = 0; i < count && i < list.Count; i++)
            {
                var r = list[i];
                if (r.done || r.awaited != null || r.lastFrame == frame)
                {
                    continue;
                }
                if (r.holdWhile != null)
                {
                    bool hold;
                    try
                    {
                        hold = r.holdWhile();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        hold = false;
                    }
                    if (hold)
                    {
                        continue;
                    }
                    r.holdWhile = null;
                }
                else if (clock + ClockEpsilon < r.resumeAt)
                {
                    continue;
                }
                Step(r);
            }
            list.RemoveAll(r => r.done);
        }

        /// <summary>Runs the coroutine up to its next yield; an exception ends only this coroutine.</summary>
        private static void Step(Routine r)
        {
            var previous = current;
            current = r;
            r.lastFrame = Time.frameCount;
            try
            {
                int immediate = 0;
                while (!r.done)
                {
                    bool more;
                    try
                    {
                        more = r.body.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        more = false;
                    }
                    if (r.done)
                    {
                        return;
                    }
                    if (!more)
                    {
                        Finish(r);
                        return;
                    }
                    if (r.resumeNow)
                    {
                        r.resumeNow = false;
                        if (++immediate < MaxImmediateResumes)
                        {
                            continue;
                        }
                    }
                    float value = r.body.Current;
                    r.resumeAt = float.IsNaN(value) ? float.NegativeInfinity : value;
                    return;
                }
            }
            finally
            {
                current = previous;
            }
        }

        /// <summary>A coroutine that ran to its end (or threw) lets the coroutines waiting on it go on at once.</summary>
        private static void Finish(Routine r)
        {
            r.done = true;
            running.Remove(r.id);
            if (r.waiters == null)
            {
                return;
            }
            foreach (var waiter in r.waiters)
            {
                if (!waiter.done && waiter.awaited == r)
                {
                    waiter.awaited = null;
                    Step(waiter);
                }
            }
            r.waiters = null;
        }

        /// <summary>
        /// A killed coroutine stops at once. Coroutines waiting on it stay held, as the game expects
        /// (e.g. PrecombineHandler: a stopped routine leaves the state at enabling).
        /// </summary>
        private static bool Kill(CoroutineHandle handle)
        {
            if (!running.TryGetValue(handle.Id, out var r))
            {
                return false;
            }
            r.done = true;
            running.Remove(r.id);
            return true;
        }

        internal static bool IsRunning(CoroutineHandle handle) => running.ContainsKey(handle.Id);

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            return RunCoroutine(coroutine, Segment.Update);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment)
        {
            if (coroutine == null)
            {
                return default;
            }
            EnsureInstance();
            // EditorUpdate coroutines run in the Update segment here, unlike MEC, which drives
            // that segment from the editor's update callback. The mapping also keeps the index
            // inside the three segment lists.
            if (segment == Segment.EditorUpdate)
            {
                segment = Segment.Update;
            }
            var r = new Routine { id = nextId++, body = coroutine, segment = segment };
            running.Add(r.id, r);
            segments[(int)segment].Add(r);
            Step(r);
            return new CoroutineHandle(r.id);
        }

        public static CoroutineHandle RunCoroutineSingleton(IEnumerator<float> coroutine, CoroutineHandle handle, SingletonBehavior behavior)
        {
            return RunCoroutineSingleton(coroutine, handle, Segment.Update, behavior);
        }

        public static CoroutineHandle RunCoroutineSingleton(IEnumerator<float> coroutine, CoroutineHandle handle, Segment segment, SingletonBehavior behavior)
        {
            if (IsRunning(handle))
            {
                if (behavior == SingletonBehavior.Abort)
                {
                    return handle;
                }
                Kill(handle);
            }
            return RunCoroutine(coroutine, segment);
        }

        public static float WaitForSeconds(float waitTime)
        {
            return (float)(Clock(current != null ? current.segment : Segment.Update) + waitTime);
        }

        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            if (current == null)
            {
                return WaitForOneFrame;
            }
            if (!running.TryGetValue(otherCoroutine.Id, out var target) || target == current)
            {
                current.resumeNow = true;
                return float.NaN;
            }
            if (target.waiters == null)
            {
                target.waiters = new List<Routine>();
            }
            target.waiters.Add(current);
            current.awaited = target;
            return float.NaN;
        }

        /// <summary>Starts the coroutine in the caller's segment and waits for it.</summary>
        public static float WaitUntilDone(IEnumerator<float> newCoroutine)
        {
            return WaitUntilDone(RunCoroutine(newCoroutine, current != null ? current.segment : Segment.Update));
        }

        public static float WaitUntilDone(AsyncOperation operation)
        {
            return HoldWhile(() => operation != null && !operation.isDone);
        }

        /// <summary>Also what DOTween's WaitForCompletion returns.</summary>
        public static float WaitUntilDone(CustomYieldInstruction operation)
        {
            return HoldWhile(() => operation != null && operation.keepWaiting);
        }

        private static float HoldWhile(Func<bool> hold)
        {
            if (current == null)
            {
                return WaitForOneFrame;
            }
            if (hold())
            {
                current.holdWhile = hold;
            }
            else
            {
                current.resumeNow = true;
            }
            return float.NaN;
        }

        /// <summary>Hands the running coroutine's handle to the receiver and continues in the same frame.</summary>
        public static float GetMyHandle(Action<CoroutineHandle> receiver)
        {
            if (current == null)
            {
                return WaitForOneFrame;
            }
            receiver?.Invoke(new CoroutineHandle(current.id));
            current.resumeNow = true;
            return float.NaN;
        }

        public static int KillCoroutines()
        {
            int count = running.Count;
            foreach (var r in running.Values)
            {
                r.done = true;
            }
            running.Clear();
            return count;
        }

        public static int KillCoroutines(CoroutineHandle handle)
        {
            return Kill(handle) ? 1 : 0;
        }

        public static int KillCoroutines(params CoroutineHandle[] handles)
        {
            int count = 0;
            foreach (var handle in handles)
            {
                if (Kill(handle))
                {
                    count++;
                }
            }
            return count;
        }
    }
}
