// creates events that can be broadcasted and listened to by other classes using the message system.
namespace GALRANIA.Messages
{
    // World Events occur during many different pieces of gameplay, and they aren't exclusive to player or AI events. 
    public static class WorldEvents
    {
        // Sent from DimensionSwitchTrigger when a Dimension Switch takes place
        // Sent from BlinkDimensionController after a dimension switch
        public static string BeginDimensionSwitch = "beginDimensionSwitch";
        /// <summary>
        /// Closes the switch opened by BeginDimensionSwitch, so state held during a switch can be
        /// released here.
        /// </summary>
        public static string EndDimensionSwitch = "endDimensionSwitch";

        // Sent from ElevatorController when the elevator reaches a new destination
        public static string ElevatorArrivesAtFloor = "elevatorArrives";

        // Sent from StreamedCluster and AdditiveSceneStreamer when their load state is changed
        public static string StreamedClusterChanged = "StreamedClusterChanged";
    }
}
