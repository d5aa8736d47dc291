/*
 * Turns a set of inspector-assigned parts of one entity on or off together. These are every listed
 * renderer and look object, plus the SCP173Lerp, the Seeker and the main collider. Enable and
 * Disable both go through ToggleComponents.
 */
using System.Collections.Generic;
using GALRANIA.LookObjects;
using Pathfinding;
using UnityEngine;

namespace GALRANIA.AI.Entities.SCP173 {

	public class Toggle173ComponentList : MonoBehaviour, IToggleEntityComponents {
		
		[SerializeField]
		private List<Renderer> renderers;

		[SerializeField]
		private List<LookObject> lookObjects;
		
		[SerializeField]
		private SCP173Lerp pathfinder;

		[SerializeField]
		private Seeker seeker;

		[SerializeField]
		private Collider mainCollider;
		
		public void Enable() {
			ToggleComponents(true);
		}

		public void Disable() {
			ToggleComponents(false);
		}

		/// <summary>
		/// Every list entry and all three single references must be assigned, since each is
		/// accessed without a check.
		/// </summary>
		private void ToggleComponents(bool value) {
			for (var i = 0; i < renderers.Count; i++) {
				renderers[i].enabled = value;
			}

			for (var i = 0; i < lookObjects.Count; i++) {
				lookObjects[i].enabled = value;
			}

			pathfinder.enabled = value;
			seeker.enabled = value;
			mainCollider.enabled = value;
		}
	}
}
