using UnityEngine;

//creates events that can be broadcasted and listened to by other classes using the message system.
namespace GALRANIA.Messages
{
	//InteractionEvents are sent when the player enters or exits interaction areas.
	public static class InteractionEvents
	{
		//sent by entering or exiting an interaction area, with the interaction data as a payload.
		public static string OnEnterInteractableArea = "OnEnterInteractableArea";
		/// <summary>
		/// Sent on leaving the area, with the same kind of interaction data as the enter event.
		/// </summary>
		public static string OnExitInteractableArea = "OnExitInteractableArea";
	}
}
