using Pathfinding;
using UnityEngine;
using Sirenix.OdinInspector;
using GALRANIA.Utils;

namespace GALRANIA.AI.Pathfinding {
	public class BetterPatrol : Patrol {
		[SerializeField]
		private Transform[] _targets;

		[SerializeField]
		private bool _canPatrol;
		public bool canPatrol {
			get { return _canPatrol; }
			private set { _canPatrol = value; }
		}
		
		/// <summary>
		/// Setting only logs an error; routes go through SetPatrolRoute.
		/// </summary>
		public new Transform[] targets {
			set { Debug.LogError("Do not set targets array directly on BetterPatrol"); }
		}
		
		private bool trySearchingPath = false;

		private bool forcePatrolRouteUpdate = false;
		
		void Update () {
			// Does nothing while disabled or without a route.
			if (!_canPatrol || _targets.Length == 0) {
				return;
			}
			// This happens when we're at the end of the patrol route, but nothing says BetterPatrol is terminated yet.
			// This is our chance to recover.
			if (trySearchingPath) {
				// Movement stays off until the agent is back on the graph.
				if (PathfindingUtilities.IsOnGraph(transform.position)) {
					agent.canMove = true;
					// index was already advanced, so this is the next waypoint.
					agent.destination = _targets[index].position;
					agent.SearchPath();
					trySearchingPath = false;
				} else {
					agent.destination = transform.position;
					agent.canMove = false;
				}
				return;
			}

			// Note: using reachedEndOfPath and pathPending instead of reachedDestination here
			// because if the destination cannot be reached by the agent, we don't want it to get stuck, we just want it to get as close as possible and then move on.
			if (forcePatrolRouteUpdate || agent.reachedEndOfPath && !agent.pathPending && float.IsPositiveInfinity(switchTime)) {
				switchTime = Time.time + delay;
				forcePatrolRouteUpdate = false;
			}

			if (Time.time >= switchTime) {
				// With 3 points index runs 0,1,2,0; an index past a shortened route also resets to
				// 0.
				index = index >= _targets.Length - 1 ? 0 : index + 1;

				trySearchingPath = true;

				switchTime = float.PositiveInfinity;
			}
		}

		/// <summary>
		/// This is to keep the interface the same across all enemies in the future when/if we inherit them from a base
		/// class with these methods
		/// </summary>
		public void SetPatrolRoute(Transform[] points, bool startPatrolling = true) {
			// The array is stored as given, not copied.
			_targets = points;
			forcePatrolRouteUpdate = true;
			if (startPatrolling) {
				_canPatrol = true;
			}
		}

		/// <summary>
		/// Stops the agent by targeting its own position; canMove is left as is.
		/// </summary>
		public void StopPatrolling(bool clearPatrolRoute = false) {
			canPatrol = false;
			agent.destination = transform.position;

			if (clearPatrolRoute) {
				_targets = new Transform[0];
			}
		}

		public void StartPatrolling() {
			canPatrol = true;
		}
	}
}
