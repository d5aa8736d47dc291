/*
 * Stores a route of patrol points set in the inspector and draws a sphere of radius 1 at each one
 * as a scene gizmo.
 */
using UnityEngine;

namespace GALRANIA.AI.Pathfinding {
	public class PatrolRoute : MonoBehaviour {
		[SerializeField]
		private Transform[] _patrolPoints;

		private void OnDrawGizmos() {
			for (var i = 0; i < _patrolPoints.Length; i++) {
				Gizmos.DrawSphere(_patrolPoints[i].position, 1f);
			}
		}

		public Transform[] GetRoute() {
			// Copies into a new array, so a caller changing it leaves _patrolPoints unchanged,
			// though the Transforms themselves are shared.
			var points = new Transform[_patrolPoints.Length];
			for (var i = 0; i < _patrolPoints.Length; i++) {
				points[i] = _patrolPoints[i];
			}

			return points;
		}
	}
}
