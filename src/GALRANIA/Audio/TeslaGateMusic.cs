/*
 * Controls the shared "teslaGateCue" music cue while the object is streamed in. Entering the room
 * trigger starts the cue and sets its power parameter from the "teslaGatesTurnedOff" state;
 * leaving the room stops the cue. The control room trigger and zooming on the document each raise
 * their own parameter to 1 and drop it back to 0 on the way out. Later state changes reach the
 * power parameter through a subscription that Enable adds and Disable removes.
 */
using GALRANIA.GameData;
using GALRANIA.Interactables;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.Audio
{
	[AddComponentMenu("CB Audio/Unique/Facility/LCZ/SL1-TeslaGate/Tesla Gate Music")]
	public class TeslaGateMusic : SimpleStreamableObject
	{
		public override void OnStreamableEnable(IStreamableParent parent)
		{
			// Fetched on each enable; the subscription is added only when the store returns a
			// variable.
			teslaGatesTurnedOff = GameServices.stateStore.GetBool("teslaGatesTurnedOff");
			if (teslaGatesTurnedOff != null)
			{
				teslaGatesTurnedOff.onVariableChanged += OnTeslaGateOperationalChange;
			}
			if (roomTrigger != null)
			{
				roomTrigger.onEnterTrigger += OnEnterRoomTrigger;
				roomTrigger.onExitTrigger += OnExitRoomTrigger;
			}
			// Catches a player who is already inside when the object streams in and so never fires
			// an enter event.
			if (roomTrigger != null && roomTrigger.PlayerInCollider())
			{
				HandleEnterRoom();
			}
			if (controlRoomTrigger != null)
			{
				controlRoomTrigger.onEnterTrigger += OnEnterControlTrigger;
				controlRoomTrigger.onExitTrigger += OnExitControlTrigger;
			}
			// Same already-inside check for the control room.
			if (controlRoomTrigger != null && controlRoomTrigger.PlayerInCollider())
			{
				HandleEnterControl();
			}
			// The document parameter is 1 from zoom begin until zoom end.
			if (_document != null)
			{
				_document.onZoomBegin += OnDocumentEnter;
				_document.onZoomEnd += OnDocumentExit;
			}
		}

		/// <summary>
		/// Removes the same handler references added on enable, so none remain after the object
		/// streams out.
		/// </summary>
		public override void OnStreamableDisable()
		{
			if (teslaGatesTurnedOff != null)
			{
				teslaGatesTurnedOff.onVariableChanged -= OnTeslaGateOperationalChange;
			}
			if (roomTrigger != null)
			{
				roomTrigger.onEnterTrigger -= OnEnterRoomTrigger;
				roomTrigger.onExitTrigger -= OnExitRoomTrigger;
			}
			if (controlRoomTrigger != null)
			{
				controlRoomTrigger.onEnterTrigger -= OnEnterControlTrigger;
				controlRoomTrigger.onExitTrigger -= OnExitControlTrigger;
			}
			if (_document != null)
			{
				_document.onZoomBegin -= OnDocumentEnter;
				_document.onZoomEnd -= OnDocumentExit;
			}
		}

		[SerializeField]
		private MusicCueData cueData;

		[SerializeField]
		private string controlRoomParameter;

		[SerializeField]
		private string powerParameter;

		[SerializeField]
		private string documentParameter;

		[SerializeField]
		private EventTrigger roomTrigger;

		[SerializeField]
		private EventTrigger controlRoomTrigger;

		[SerializeField]
		private ZoomableObject _document;

		/// <summary>
		/// Kept so OnStreamableDisable can unsubscribe from the same variable it subscribed to.
		/// </summary>
		private StateVariable<bool> teslaGatesTurnedOff;

		/// <summary>
		/// The mapping is inverted: gates turned off (true) gives power 0, and gates running
		/// (false) gives power 1.
		/// </summary>
		private void OnTeslaGateOperationalChange(bool value)
		{
			if (value)
			{
				GameServices.musicController.SetCueParameter("teslaGateCue", powerParameter, 0f);
			}
			else
			{
				GameServices.musicController.SetCueParameter("teslaGateCue", powerParameter, 1f);
			}
		}

		private void OnEnterRoomTrigger(Collider collider)
		{
			if (Utilities.IsColliderPlayer(collider))
			{
				HandleEnterRoom();
			}
		}

		private void HandleEnterRoom()
		{
			GameServices.musicController.PlayCue("teslaGateCue", cueData, null, true);
			// Reads the state store directly, so the cue starts with the current power value
			// instead of waiting for the next change.
			OnTeslaGateOperationalChange(GameServices.stateStore.GetBool("teslaGatesTurnedOff").Get());
		}

		private void OnExitRoomTrigger(Collider collider)
		{
			if (Utilities.IsColliderPlayer(collider))
			{
				HandleExitRoom();
			}
		}

		private void HandleExitRoom()
		{
			GameServices.musicController.StopCue("teslaGateCue", true);
		}

		private void OnEnterControlTrigger(Collider collider)
		{
			if (Utilities.IsColliderPlayer(collider))
			{
				HandleEnterControl();
			}
		}

		private void HandleEnterControl()
		{
			GameServices.musicController.SetCueParameter("teslaGateCue", controlRoomParameter, 1f);
		}

		private void OnExitControlTrigger(Collider collider)
		{
			if (Utilities.IsColliderPlayer(collider))
			{
				HandleExitControl();
			}
		}

		private void HandleExitControl()
		{
			GameServices.musicController.SetCueParameter("teslaGateCue", controlRoomParameter, 0f);
		}

		private void OnDocumentEnter()
		{
			GameServices.musicController.SetCueParameter("teslaGateCue", documentParameter, 1f);
		}

		private void OnDocumentExit()
		{
			GameServices.musicController.SetCueParameter("teslaGateCue", documentParameter, 0f);
		}

		private void OnDrawGizmos()
		{
			Gizmos.DrawIcon(base.transform.position, "CBComponents/MusicTrigger.png");
		}
	}
}
