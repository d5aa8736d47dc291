using Pathfinding;
using UnityEngine;
using Sirenix.OdinInspector;
using GALRANIA.Utils;

namespace GALRANIA.AI.Pathfinding {
	public class Patrol : MonoBehaviour {
		protected float switchTime = float.PositiveInfinity;

		public Transform[] targets;

		public float delay;
		
		protected int index;
		protected IAstarAI agent;
		
		void Awake () {
			agent = GetComponent<IAstarAI>();
		}
		
		void Update () {
			if (targets.Length == 0) { return; }

			var search = false;
			
			// Infinity means no switch is scheduled; this arms it once per arrival so the delay
			// isn't pushed back every frame.
			if (agent.reachedEndOfPath && !agent.pathPending && float.IsPositiveInfinity(switchTime)) {
				switchTime = Time.time + delay;
			}

			// Note: using reachedEndOfPath and pathPending instead of reachedDestination here
			// because if the destination cannot be reached by the agent, we don't want it to get stuck, we just want it to get as close as possible and then move on.
			if (Time.time >= switchTime) {
				index = index + 1;
				search = true;
				switchTime = float.PositiveInfinity;
			}

			// Wraps the index, e.g. with 3 targets 2+1=3 becomes 0.
			index = index % targets.Length;
			agent.destination = targets[index].position;

			if (search) {
				agent.SearchPath();
			}
		}
	}
}
