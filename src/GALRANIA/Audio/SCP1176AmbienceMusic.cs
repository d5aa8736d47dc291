/*
 * Drives a music cue and a sarcophagus sound from player triggers while the object is streamed in.
 * Entering the main trigger starts both and leaving it stops both; the left-area and entered-area
 * triggers set one shared parameter to 0 or 1. Enable subscribes and runs the enter handlers for
 * triggers that already hold the player, and Disable removes the same handlers.
 */
using System.Collections.Generic;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.Audio
{
	[AddComponentMenu("CB Audio/Unique/Facility/LCZ/SL3-1176C/SCP-1176 Ambience Music")]
	public class SCP1176AmbienceMusic : SimpleStreamableObject
	{
		/// <summary>
		/// Built from the serialized ID, so each instance drives its own cue in the music
		/// controller.
		/// </summary>
		public string musicKey
		{
			get
			{
				return "1176AmbienceMusic_ " + _musicID.id;
			}
		}

		public override void OnStreamableEnable(IStreamableParent parent)
		{
			if (trigger != null)
			{
				trigger.onEnterTrigger += OnEnterMainTrigger;
				trigger.onExitTrigger += OnExitMainTrigger;
			}
			// Starts music if the player is already inside when streamed in; an unassigned
			// trigger is skipped.
			if (trigger != null && trigger.PlayerInCollider())
			{
				HandleEnterMainTrigger();
			}
			// Runs after the main-trigger check. If the player is already in both triggers, the
			// sound is started before its parameter is set, because SetParameter does nothing on a
			// stopped sound.
			if (leftAreaTrigger != null)
			{
				leftAreaTrigger.onEnterTrigger += OnEnterLeftTrigger;
			}
			if (leftAreaTrigger != null && leftAreaTrigger.PlayerInCollider())
			{
				HandleEnterLeftTrigger();
			}
			// If several area triggers already hold the player, the handler runs once for each of
			// them, and each run sets the same value, 1.
			foreach (EventTrigger item in enteredAreaTrigger)
			{
				if (item != null)
				{
					item.onEnterTrigger += OnEnterAreaTrigger;
				}
				// Null entries are skipped.
				if (item != null && item.PlayerInCollider())
				{
					HandleEnterAreaTrigger();
				}
			}
		}

		/// <summary>
		/// Mirrors OnStreamableEnable handler for handler, so each one stays attached only while
		/// the object is streamed in.
		/// </summary>
		public override void OnStreamableDisable()
		{
			if (trigger != null)
			{
				trigger.onEnterTrigger -= OnEnterMainTrigger;
				trigger.onExitTrigger -= OnExitMainTrigger;
			}
			if (leftAreaTrigger != null)
			{
				leftAreaTrigger.onEnterTrigger -= OnEnterLeftTrigger;
			}
			foreach (EventTrigger item in enteredAreaTrigger)
			{
				if (item != null)
				{
					item.onEnterTrigger -= OnEnterAreaTrigger;
				}
			}
		}

		private void OnEnterMainTrigger(Collider collider)
		{
			if (Utilities.IsColliderPlayer(collider))
			{
				HandleEnterMainTrigger();
			}
		}

		private void OnEnterLeftTrigger(Collider collider)
		{
			if (Utilities.IsColliderPlayer(collider))
			{
				HandleEnterLeftTrigger();
			}
		}

		private void OnEnterAreaTrigger(Collider collider)
		{
			if (Utilities.IsColliderPlayer(collider))
			{
				HandleEnterAreaTrigger();
			}
		}

		private void HandleEnterMainTrigger()
		{
			GameServices.musicController.PlayCue(musicKey, cueData, null, true);
			sarcophagusSound.Play();
		}

		/// <summary>
		/// The left trigger has only an enter handler. The parameter drops to 0 on entering it and
		/// returns to 1 only when an area trigger is entered.
		/// </summary>
		private void HandleEnterLeftTrigger()
		{
			GameServices.musicController.SetCueParameter(musicKey, param, 0f);
			sarcophagusSound.SetParameter(param, 0f);
		}

		private void HandleEnterAreaTrigger()
		{
			GameServices.musicController.SetCueParameter(musicKey, param, 1f);
			sarcophagusSound.SetParameter(param, 1f);
		}

		private void OnExitMainTrigger(Collider collider)
		{
			if (Utilities.IsColliderPlayer(collider))
			{
				HandleExitMainTrigger();
			}
		}

		private void HandleExitMainTrigger()
		{
			GameServices.musicController.StopCue(musicKey, true);
			// Stop(true) lets the FMOD fade-out play instead of cutting the sound.
			sarcophagusSound.Stop(true);
		}

		private void OnDrawGizmos()
		{
			Gizmos.DrawIcon(base.transform.position, "CBComponents/MusicTrigger.png");
		}

		[SerializeField]
		private MusicCueData cueData;

		[SerializeField]
		private SoundEventData sarcophagusSound;

		[SerializeField]
		private EventTrigger trigger;

		[SerializeField]
		private EventTrigger leftAreaTrigger;

		[SerializeField]
		private List<EventTrigger> enteredAreaTrigger = new List<EventTrigger>();

		[SerializeField]
		private string param = "1176_music_inarea";

		[SerializeField]
		private SerializedIDComponent _musicID;
	}
}
