using UnityEngine;

//creates events that can be broadcasted and listened to by other classes using the message system.
namespace GALRANIA.Messages
{
	//UI events are boths UI events like opening and closing the pda, and @dmin events used by mediaview and the internal computer.
	public static class UIEvents
	{
		//sent when pda is opened
		public static string PDAOpened = "Open PDA";
		//sent when pda is closed
		public static string PDAClosed = "Close PDA";
		//sent when a console is opened or closed, the bool shows the state of the console.
		public static string OnConsoleStateChange = "ActivateConsole";
		//sent when pause menu is opened or closed
		public static string PauseMenuOpened = "OpenPauseMenu";
		public static string PauseMenuClosed = "ClosePauseMenu";
		//sent when an options menu is opened or closed
		public static string OptionsMenuOpened = "OptionsMenuOpened";
		public static string OptionsMenuClosed = "OptionsMenuClosed";
		//sent when an item inside a menu is opened or closed, for instance the notes page or status screen.
		public static string MenuItemOpened = "MenuItemOpened";
		public static string MenuItemClosed = "MenuItemClosed";

        /// <summary>
        /// The Loaded keys announce that a UI part is ready.
        /// </summary>
        public static string OptionsUILoaded = "OptionsUILoaded";
        public static string PauseMenuLoaded = "PauseMenuLoaded";
        public static string FPSCounterLoaded = "FPSCounterLoaded";
        public static string PDALoaded = "PDALoaded";
        public static string HUDLoaded = "HUDLoaded";
        /// <summary>
        /// This key is raised when the screen is enabled, not when it loads.
        /// </summary>
        public static string GameOverScreenEnabled = "GameOverScreenEnabled";

        public static string ControlMapperClosed = "ControlMapperClosed";
        public static string ControlMapperOpened = "ControlMapperOpened";

        /// <summary>
        /// Listeners must use the spelled-out value OnMemoryAccessViolation, not OnMAV.
        /// </summary>
        public static string OnMAV = "OnMemoryAccessViolation";

        public static string OnResolutionChanged = "OnResolutionChanged";
	}
}
