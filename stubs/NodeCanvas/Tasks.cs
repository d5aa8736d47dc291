// Stand-in for NodeCanvas tasks (NodeCanvas.Framework): ActionTask and ConditionTask hooks run on an agent with a blackboard.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class Task
    {
        public Component agent { get; private set; }
        public IBlackboard blackboard { get; private set; }

        protected virtual string info
        {
            get { return GetType().Name; }
        }

        public override string ToString()
        {
            return info;
        }

        // Binds the task to its agent and points every BBParameter field at the blackboard, creating the null ones.
        protected void Set(Component agent, IBlackboard blackboard)
        {
            this.agent = agent;
            if (ReferenceEquals(this.blackboard, blackboard) && blackboard != null)
            {
                return;
            }
            this.blackboard = blackboard;
            for (var type = GetType(); type != typeof(Task); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(BBParameter).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    var parameter = (BBParameter)field.GetValue(this);
                    if (parameter == null && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        parameter = (BBParameter)Activator.CreateInstance(field.FieldType);
                        field.SetValue(this, parameter);
                    }
                    if (parameter != null)
                    {
                        parameter.bb = blackboard;
                    }
                }
            }
        }
    }

    public abstract class ActionTask : Task
    {
        private float startTime;
        private int lastUpdateFrame;

        public Status status { get; private set; } = Status.Resting;

        public bool isRunning
        {
            get { return status == Status.Running; }
        }

        protected float elapsedTime
        {
            get { return isRunning ? Time.time - startTime : 0f; }
        }

        // Starts the action: OnExecute now, then OnUpdate once per later frame until EndAction.
        public Status Execute(Component agent, IBlackboard blackboard)
        {
            if (isRunning)
            {
                return status;
            }
            Set(agent, blackboard);
            status = Status.Running;
            startTime = Time.time;
            lastUpdateFrame = Time.frameCount;
            OnExecute();
            if (isRunning)
            {
                TaskRunner.Add(this);
            }
            return status;
        }

        internal void Tick()
        {
            if (!isRunning || lastUpdateFrame == Time.frameCount)
            {
                return;
            }
            lastUpdateFrame = Time.frameCount;
            OnUpdate();
        }

        // Interrupts a running action.
        public void Stop()
        {
            if (!isRunning)
            {
                return;
            }
            status = Status.Resting;
            OnStop(true);
        }

        protected void EndAction()
        {
            EndAction(true);
        }

        protected void EndAction(bool success)
        {
            if (!isRunning)
            {
                return;
            }
            status = success ? Status.Success : Status.Failure;
            OnStop(false);
        }

        protected virtual void OnExecute()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnStop(bool interrupted)
        {
            OnStop();
        }

        protected virtual void OnStop()
        {
        }
    }

    /// <summary>
    /// There is no invert flag, so Check returns OnCheck's result unchanged, while a NodeCanvas
    /// condition can be set to invert it.
    /// </summary>
    public abstract class ConditionTask : Task
    {
        private int yieldResult = -1;

        public bool isActive { get; private set; }

        public void Enable(Component agent, IBlackboard blackboard)
        {
            Set(agent, blackboard);
            if (isActive)
            {
                return;
            }
            isActive = true;
            yieldResult = -1;
            OnEnable();
        }

        public void Disable()
        {
            if (!isActive)
            {
                return;
            }
            isActive = false;
            yieldResult = -1;
            OnDisable();
        }

        // A result given with YieldReturn is returned once, before OnCheck is asked again.
        public bool Check(Component agent, IBlackboard blackboard)
        {
            Enable(agent, blackboard);
            if (yieldResult >= 0)
            {
                var result = yieldResult == 1;
                yieldResult = -1;
                return result;
            }
            return OnCheck();
        }

        protected void YieldReturn(bool value)
        {
            if (isActive)
            {
                yieldResult = value ? 1 : 0;
            }
        }

        protected virtual bool OnCheck()
        {
            return true;
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }

    // Ticks running actions once per frame from a hidden "[NodeCanvas]" object, as NodeCanvas's MonoManager does.
    internal class TaskRunner : MonoBehaviour
    {
        private static readonly List<ActionTask> running = new List<ActionTask>();
        private static TaskRunner current;

        static TaskRunner()
        {
            UnityPlayer.onReset += () =>
            {
                running.Clear();
                current = null;
            };
        }

        internal static void Add(ActionTask task)
        {
            if (current == null)
            {
                var go = new GameObject("[NodeCanvas]");
                DontDestroyOnLoad(go);
                current = go.AddComponent<TaskRunner>();
            }
            if (!running.Contains(task))
            {
                running.Add(task);
            }
        }

        private void Update()
        {
            foreach (var task in running.ToArray())
            {
                task.Tick();
            }
            running.RemoveAll(t => !t.isRunning);
        }

        private void OnDestroy()
        {
            if (current == this)
            {
                running.Clear();
                current = null;
            }
        }
    }
}
