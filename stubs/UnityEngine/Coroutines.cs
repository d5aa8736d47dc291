// Stand-in for Unity's coroutines and yield instructions (UnityEngine): Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction and AsyncOperation, advanced by the player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        private object waitingFor;
        private int resumeFrame;
        private double resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool waitsForEndOfFrame => waitingFor is WaitForEndOfFrame;

        internal bool Ready()
        {
            if (Time.frameCount < resumeFrame)
            {
                return false;
            }
            switch (waitingFor)
            {
                case WaitForSeconds _:
                    return Time.timeD + 1e-6 >= resumeTime;
                case Coroutine nested:
                    return nested.done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return true;
            }
        }

        // Runs the routine up to its next yield; a yielded IEnumerator runs nested inside it.
        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    done = true;
                    Debug.LogException(e, owner);
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        done = true;
                        ResumeWaiters();
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = current;
                resumeFrame = current is WaitForEndOfFrame && !UnityPlayer.inEndOfFrame ? Time.frameCount
                    : current is Coroutine || current is AsyncOperation ? 0 : Time.frameCount + 1;
                if (current is WaitForSeconds wait)
                {
                    resumeTime = Time.timeD + wait.seconds;
                }
                return;
            }
        }

        // Coroutines that yielded this one go on as soon as it finishes.
        private void ResumeWaiters()
        {
            foreach (Coroutine waiter in UnityPlayer.coroutines.ToArray())
            {
                if (waiter.waitingFor == this && !waiter.done)
                {
                    waiter.Advance();
                }
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Unity runs a CustomYieldInstruction as a nested IEnumerator that yields null while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    // An operation that completes in the player loop after a number of frames, running its completion first.
    public class AsyncOperation : YieldInstruction
    {
        private int framesLeft;
        private readonly Action onFinish;
        private Action<AsyncOperation> completedHandlers;

        internal AsyncOperation(int frames, Action onFinish)
        {
            framesLeft = frames;
            this.onFinish = onFinish;
            UnityPlayer.operations.Add(this);
        }

        public bool isDone { get; private set; }

        /// <summary>
        /// This jumps from 0 straight to 0.9, while Unity's progress rises gradually; 0.9 is also
        /// where Unity's scene loads wait while allowSceneActivation is false.
        /// </summary>
        public float progress => isDone ? 1f : framesLeft > 0 ? 0f : 0.9f;

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value(this);
                }
                else
                {
                    completedHandlers += value;
                }
            }
            remove { completedHandlers -= value; }
        }

        // Called once per frame by the player loop; true when the operation has finished.
        internal bool Tick()
        {
            if (framesLeft > 0)
            {
                framesLeft--;
            }
            if (framesLeft > 0 || !allowSceneActivation)
            {
                return false;
            }
            isDone = true;
            try
            {
                onFinish?.Invoke();
                completedHandlers?.Invoke(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }
    }
}
