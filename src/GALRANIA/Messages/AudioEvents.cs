using UnityEngine;

// creates events that can be broadcasted and listened to by other classes using the message system.
namespace GALRANIA.Messages
{
	// AudioEvents are involved in altering properties on audio emitters, possibly changing the audio graph, possibly changing the way AudioSources are being used, as well as possible audio networking events.
	public static class AudioEvents
	{
        //event listener EnvironmentalAudioCollectionTrigger, most likely triggers a collection change about the incoming AudioCollectionData
		public static string EnvironmentalAudioTriggerEntered = "EnvironmentalAudioTriggerEntered";
		/// <summary>
		/// Sent on leaving the trigger whose entry raised EnvironmentalAudioTriggerEntered.
		/// </summary>
		public static string EnvironmentalAudioTriggerLeft = "EnvironmentalAudioTriggerLeft";
	}
}
