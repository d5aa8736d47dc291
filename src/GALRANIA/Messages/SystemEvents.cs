using UnityEngine;

//creates events that can be broadcasted and listened to by other classes using the message system.
namespace GALRANIA.Messages
{
	//System Events are either saved by the system, or are used by the computer, i think.
	public static class SystemEvents
	{
		//used when the volumetrics are toggled on or off.
		public static string VolumetricOptionChanged = "VolumetricOptionChanged";

        //Used when a streamed scene has changed it's load state
        public static string RoomStreamingOptionChanged = "RoomStreamingOptionChanged";
    }
}
