/*
 * Receives animation events and plays walk and run footstep sounds.
 */
using GALRANIA.Audio;
using UnityEngine;

namespace GALRANIA.AI {
public class SCP939AnimationEvents : MonoBehaviour {

	[SerializeField] private SoundEventData _walkSound;
	[SerializeField] private SoundEventData _runSound;

	private float lastPlayedTime;

	private void WalkFootstep() {
		_walkSound.Play();
	}

	private void RunFootstep() {
		// A second run-footstep call within the same frame time is logged and skipped, so stacked
		// events play only one sound.
		if (Mathf.Approximately(lastPlayedTime, Time.time)) {
			Debug.LogError($"Not playing run footsteps as they are getting spammed at {Time.time}");
			return;
		}

		lastPlayedTime = Time.time;
		_runSound.Play();
	}

	}
}
