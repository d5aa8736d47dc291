using UnityEngine;

//creates events that can be broadcasted and listened to by other classes using the message system.
namespace GALRANIA.Messages
{
	//SaveEvents are involved in saving and loading the game
	public static class SaveEvents
	{
		//when the game starts saving
		public static string GameSaveBegin = "OnGameSaveBegin";
		//when the game finishes its save (success or fail)
		public static string GameSaveEnd = "GameSaveEnd";

		//called when the game fails to quicksave, we can use this to broadcast a message across the game, notifying the player that it failed. 
		public static string QuicksaveFailedEvent = "QuicksaveFailedEvent";
	}
}
