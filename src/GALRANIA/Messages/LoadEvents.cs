/*
 * Static string names for game-loading, map and streaming, cleanup and reload events.
 */
namespace GALRANIA.Messages
{
	public static class LoadEvents
	{

        /// <summary>
        /// These fields are static but neither readonly nor const, so any code can reassign them at
        /// runtime.
        /// </summary>
        public static string MainMenuActive = "mainMenuActive";
        public static string SettingsLoaded = "settingsLoaded";

        /// <summary>
        /// Field names and string values differ here: GameLoadBegin is "startLoading",
        /// GameLoadComplete is "endLoading" and ReadyToPlay is "gameInitialized". Refer to the
        /// field rather than writing the string by hand.
        /// </summary>
        public static string GameLoadBegin = "startLoading";
        public static string PlayerInitialized = "PlayerInitialized";
        public static string GameLoadComplete = "endLoading";
        public static string PlayerPressedStart = "playerPressedStart";
        public static string ReadyToPlay = "gameInitialized";

        public static string DimensionInitialized = "dimensionInitialized";
        public static string MapLoadComplete = "MapLoadComplete";
        public static string RoomPrecombineStreamed = "RoomPrecombineStreamed";

        public static string GameCleanedUp = "GameCleanedUp";

        // reload events
        public static string ReloadBegin = "ReloadBegin";
        public static string AssetsLoaded = "AssetsLoaded";
        public static string ClusterLoadBegin = "ClusterLoadBegin";
        public static string ClusterLoadComplete = "ClusterLoadComplete";
        public static string ActiveLocationsChanged = "ActiveLocationsChanged";
        public static string PrecombineAssetStreamed = "PrecombineAssetStreamed";
        public static string ClusterPrecombinesStreamed = "ClusterPrecombinesStreamed";
    }
}
