// Stand-in for NodeCanvas graphs and state machines (NodeCanvas.Framework, NodeCanvas.StateMachines): an FSM built in code, run by FSMOwner.
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public interface ITaskAssignable<T> : ITaskAssignable where T : Task
    {
    }

    public abstract class Graph
    {
        public Node primeNode;

        public Component agent { get; private set; }
        public IBlackboard blackboard { get; private set; }
        public bool isRunning { get; private set; }

        public void StartGraph(Component agent, IBlackboard blackboard)
        {
            if (isRunning)
            {
                return;
            }
            this.agent = agent;
            this.blackboard = blackboard;
            isRunning = true;
            OnGraphStarted();
        }

        public void UpdateGraph()
        {
            if (isRunning)
            {
                OnGraphUpdate();
            }
        }

        /// <summary>
        /// The success flag is ignored here, unlike NodeCanvas, which passes it to the callbacks
        /// waiting on the graph's finish.
        /// </summary>
        public void Stop(bool success = true)
        {
            if (!isRunning)
            {
                return;
            }
            isRunning = false;
            OnGraphStopped();
        }

        protected abstract void OnGraphStarted();
        protected abstract void OnGraphUpdate();
        protected abstract void OnGraphStopped();
    }

    public abstract class Node
    {
        public string name;
        public readonly List<Connection> outConnections = new List<Connection>();

        public Graph graph { get; internal set; }
    }

    public abstract class Connection
    {
        public Node sourceNode { get; internal set; }
        public Node targetNode { get; internal set; }

        public Graph graph
        {
            get { return sourceNode != null ? sourceNode.graph : null; }
        }
    }
}

namespace NodeCanvas.StateMachines
{
    public class FSM : Graph
    {
        public FSMState currentState { get; private set; }

        public FSMState AddState(string name, params ActionTask[] actions)
        {
            var state = new FSMState { name = name, graph = this };
            state.actions.AddRange(actions);
            if (primeNode == null)
            {
                primeNode = state;
            }
            return state;
        }

        // A null condition makes the transition fire when the source state's actions have finished.
        public FSMConnection AddConnection(FSMState source, FSMState target, ConditionTask condition)
        {
            var connection = new FSMConnection { condition = condition, sourceNode = source, targetNode = target };
            source.outConnections.Add(connection);
            return connection;
        }

        public void EnterState(FSMState state)
        {
            if (!isRunning || state == null)
            {
                return;
            }
            if (currentState != null)
            {
                currentState.Exit();
            }
            currentState = state;
            state.Enter();
        }

        protected override void OnGraphStarted()
        {
            EnterState(primeNode as FSMState);
        }

        protected override void OnGraphUpdate()
        {
            var state = currentState;
            if (state == null)
            {
                return;
            }
            state.RunActions();
            if (currentState != state)
            {
                return;
            }
            foreach (var connection in state.outConnections.ToArray())
            {
                var fsmConnection = (FSMConnection)connection;
                var condition = fsmConnection.condition;
                if (condition == null ? state.finished : condition.Check(agent, blackboard))
                {
                    fsmConnection.PerformTransition();
                    return;
                }
            }
        }

        protected override void OnGraphStopped()
        {
            if (currentState != null)
            {
                currentState.Exit();
            }
            currentState = null;
        }
    }

    // Runs its actions in sequence on enter (a failure ends the sequence), and enables its outgoing conditions while current.
    public class FSMState : Node
    {
        public readonly List<ActionTask> actions = new List<ActionTask>();
        private int index;
        private bool started;

        public bool finished { get; private set; }

        internal void Enter()
        {
            index = 0;
            started = false;
            finished = false;
            foreach (FSMConnection connection in outConnections)
            {
                if (connection.condition != null)
                {
                    connection.condition.Enable(graph.agent, graph.blackboard);
                }
            }
            RunActions();
        }

        internal void RunActions()
        {
            while (!finished && index < actions.Count)
            {
                var action = actions[index];
                if (!started)
                {
                    started = true;
                    action.Execute(graph.agent, graph.blackboard);
                }
                if (action.isRunning)
                {
                    return;
                }
                started = false;
                index = action.status == Status.Failure ? actions.Count : index + 1;
            }
            finished = true;
        }

        internal void Exit()
        {
            if (started && index < actions.Count)
            {
                actions[index].Stop();
            }
            started = false;
            foreach (FSMConnection connection in outConnections)
            {
                if (connection.condition != null)
                {
                    connection.condition.Disable();
                }
            }
        }
    }

    /// <summary>
    /// Nothing here starts the behaviour on enable or start, so StartBehaviour must be called.
    /// NodeCanvas's owner, by contrast, starts its graph by default when it is enabled.
    /// </summary>
    public class FSMOwner : MonoBehaviour
    {
        public FSM behaviour;
        public Blackboard blackboard;

        public bool isRunning
        {
            get { return behaviour != null && behaviour.isRunning; }
        }

        // The agent is this owner; the blackboard is the one set, or the Blackboard on this GameObject.
        public void StartBehaviour()
        {
            if (behaviour == null)
            {
                return;
            }
            if (blackboard == null)
            {
                blackboard = GetComponent<Blackboard>();
            }
            behaviour.StartGraph(this, blackboard);
        }

        public void StopBehaviour(bool success = true)
        {
            if (behaviour != null)
            {
                behaviour.Stop(success);
            }
        }

        private void Update()
        {
            if (isRunning)
            {
                behaviour.UpdateGraph();
            }
        }

        private void OnDisable()
        {
            StopBehaviour();
        }
    }
}

namespace NodeCanvas.BehaviourTrees
{
}
