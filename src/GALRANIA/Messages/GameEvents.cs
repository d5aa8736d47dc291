using UnityEngine;

//creates events that can be broadcasted and listened to by other classes using the message system.
namespace GALRANIA.Messages
{
	//"Game Events" mean something specific to the game world, no matter the current environment
	public static class GameEvents
	{
		/// <summary>
		/// Each value is the key the message system matches on, so broadcaster and listener must
		/// use the same string. These are static fields, not const, so they cannot be switch case
		/// labels.
		/// </summary>
		public static string PLAYER_BLINKED = "playerBlinked";
		/// <summary>
		/// The key is eyesOpen, not the field name.
		/// </summary>
		public static string PLAYER_OPENED_EYES = "eyesOpen";
		public static string BlinkSystemActive = "BlinkSystemActive";
		public static string BlinkSystemDisabled = "BlinkSystemDisabled";
        /// <summary>
        /// Values mix camelCase and PascalCase, so copy the string exactly rather than rebuilding
        /// it from the field name.
        /// </summary>
        public static string PLAYER_DEAD = "playerDead";

		// Sent when the crosshair hits an object with an Interactable or ComplexInteractableComponent attached
		// Sends component or null
		public static string OnInteractableTarget = "lookObject";
		//Sent when the crosshair stops hitting that object
		public static string OnInteractableUntarget = "lookEmpty";

		// this is sent when we've picked up a ItemActor.
		public static string ItemPickedUp = "ItemPickedUp";
		public static string ItemSpawned = "ItemSpawned";

		//Pausing the game frees the mouse and stops the main gameTime, although ui and game animations will continue.
		public static string GamePaused = "pauseGame";
		/// <summary>
		/// Pairs with GamePaused; state changed on pause can be restored here.
		/// </summary>
		public static string GameUnpaused = "unpauseGame";

		public static string OnLookAtNPC = "lookNPC";

		//Colliders entering and leaving interaction radius.
		public static string InteractableInRange = "interactableInRange";
		public static string InteractableOutOfRange = "noInteractablesInRange";

		// When the player collides with a Location Grid, or Location Grid Volume
		public static string PlayerEnteredGrid = "playerEnteredGrid";
		public static string PlayerLeftGrid = "playerLeftGrid";
		//When the player changes movement state.
		public static string PlayerStanceChanged = "playerStanceChanged";
		//When the player Raycast hits an InteractableItem, I.E. Anything that can be held in the Player's hand
		public static string PlayerEquippedItem = "playerEquippedItem";
		public static string PlayerUnequippedItem = "playerUnequippedItem";

		//When player walks into a trigger
		public static string PlayerEnteredTrigger = "playerEnteredTrigger";
		public static string PlayerLeftTrigger = "playerLeftTrigger";

		public static string PlayerHealthChanged = "playerHealthChanged";
		public static string PlayerMaxHealthChanged = "playerMaxHealthChanged";
		public static string PlayerStatChanged = "playerStatChanged";
		public static string PlayerSprintStart = "playerSprintStart";
		public static string PlayerSprintEnd = "playerSprintEnd";
		public static string PlayerLostHands = "playerLostHands";

		public static string DoorStateChangeBegin = "doorStateChangeBegin";
		public static string DoorStateChangeEnd = "doorStateChangeEnd";

        // Sends AVariableHolder
        public static string GameVariableChanged = "GameStateChanged";

        // Sends GridActor
        public static string PlayerLeftRoom = "PlayerLeftRoom";

        // Sends a VertexPropertyData after convereted from a LocationChange. 
        public static string PlayerRoomChanged = "PlayerRoomChanged";

        // Sends generic game location, like MAIN_OFFICE, GAMMA_HALLWAY, SECTOR_JL, it IS NOT the GridActor name and is a string for flexiblity
        public static string PlayerLocationChanged = "PlayerLocationChanged";

        /// <summary>
        /// Pairs with PlayerCantSeeLayer below; the int mask comment there does not cover this
        /// field.
        /// </summary>
        public static string PlayerCanSeeLayer = "PlayerCanSeeLayer";

        // Sends int mask 
        public static string PlayerCantSeeLayer = "PlayerCantSeeLayer";

        // Sends Cutscene being played
        public static string OnCutsceneBegin = "OnCutsceneBegin";
        public static string OnCutsceneEnd = "OnCutsceneEnd";

        // Sends Animation name
        public static string OnPlayerAnimationBegin = "OnPlayerAnimationBegin";
        public static string OnPlayerAnimationEnd = "OnPlayerAnimationEnd";

        // Sends Interactable ID string, dragged object
        public static string OnInteractableDragBegin = "OnInteractableDragBegin";
        public static string OnInteractableDragEnd = "OnInteractableDragEnd";

        // Sends Interactable ID
        public static string OnInteractableZoomBegin = "OnInteractableZoomBegin";
        /// <summary>
        /// Sent when the zoom exit is asked for; OnInteractableZoomExitEnd is sent later, from the
        /// target object.
        /// </summary>
        public static string OnInteractableZoomExitButton = "OnInteractableZoomExitButton";

        // Comes from the target object
        public static string OnInteractableZoomExitEnd = "OnInteractableZoomEnd";

        // Sends TriggerData or TriggerData array
        public static string PlayerEnteredLocation = "OnEnterLocation";
        public static string PlayerExitedLocation = "OnExitLocation";

        public static string OnEnterSafeArea = "OnEnterSafeArea";
        public static string OnLeaveSafeArea = "OnLeaveSafeArea";

        public static string EventSequenceBegin = "OnEventSequenceBegin"; // The sequence as a whole. It's not one animation or cutscene alone, it's like several of them
        public static string EventSequenceEnd = "OnEventSequenceEnd";

        /// <summary>
        /// Each Begin in these pairs is closed by its matching End, which lets listeners track
        /// whether a sequence is running.
        /// </summary>
        public static string ChaseSequenceBegin = "OnChaseSequenceBegin";
        public static string ChaseSequenceEnd = "OnChaseSequenceEnd";

        public static string AtmosphericSequenceBegin = "OnAtmosphericSequenceBegin";
        public static string AtmosphericSequenceEnd = "OnAtmosphericSequenceEnd";
        public static string SCP106TrapTriggered = "SCP106TrapTriggered";

        // Sends StreamedCluster component
        public static string PlayerEnteredStreamedClusterTrigger = "PlayerEnteredStreamedClusterTrigger";
    }
}
