//creates events that can be broadcasted and listened to by other classes using the message system.
namespace GALRANIA.Messages
{
	//SCPEvents are related eith either specific SCP objects (like 173) or specific SCP types (inanimate SCPs)
	public static class SCPEvents
	{
        // SCP 330 Messages

        // This sends the 330 pickup reference
        public static string candyPickedUp = "SCP330CandyPickedUp";

        // SCP 178 Messages

        // Both of these send Scp178ProgressIndicator
        public static string begin178Collision = "begin178Collision";
        /// <summary>
        /// Closes the collision opened by begin178Collision and carries the same
        /// Scp178ProgressIndicator.
        /// </summary>
        public static string end178Collision = "end178Collision";

        // SCP 983 Messages

        // Sends Scp983Pickup reference
        public static string scp983candyEaten = "SCP983CandyEaten";

        // SCP 1079 Messages

        // Sends Scp1079Reference
        public static string begin1079Effect = "Begin1079Effect";
        public static string end1079Effect = "End1079Effect";
		/// <summary>
		/// Sits under the 1079 heading but is a separate event with its own key.
		/// </summary>
		public static string anniversaryWeekActivated = "anniversaryWeekActivated";


		//SCP 914 Messages
		public static string SCP914ItemConverted = "SCP914ItemConverted";

		/// <summary>
		/// The spotted and lost keys form a pair.
		/// </summary>
		public static string SCP173SpottedByPlayer = "SCP173SpottedByPlayer";
		public static string SCP173LostTrackOfPlayer = "SCP173LostTrackOfPlayer";
	}
}
