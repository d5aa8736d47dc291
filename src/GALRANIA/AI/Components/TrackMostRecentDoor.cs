/*
 * Remembers the last door whose state change began, and the Time.time when that happened,
 * listening only while enabled. Disabling clears the door but keeps the last change time.
 */
using UnityEngine;
using GALRANIA.Messages;

namespace GALRANIA.AI.Components {
	
	public class TrackMostRecentDoor : MonoBehaviour {
		
		private Door _latestDoor;
		public Door latestDoor {
			get { return _latestDoor; }
		}
		
		private float _lastDoorChangeTime;
		public float lastDoorChangeTime {
			get { return _lastDoorChangeTime; }
			private set { _lastDoorChangeTime = value; }
		}
		
		private void OnEnable() {
			Messenger.AddListener<Door>(GameEvents.DoorStateChangeBegin, OnDoorStateChange);
		}
		
		private void OnDisable () {
			Messenger.RemoveListener<Door>(GameEvents.DoorStateChangeBegin, OnDoorStateChange);
			_latestDoor = null;
		}

		private void OnDoorStateChange(Door d) {
			_latestDoor = d;
			lastDoorChangeTime = Time.time;
		}
	}
}
