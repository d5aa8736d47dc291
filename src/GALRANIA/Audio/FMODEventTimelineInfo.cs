using System.Runtime.InteropServices;

namespace GALRANIA.Audio
{
    /// <summary>
    /// The user data an FMOD timeline callback fills, pinned through a GCHandle while the event
    /// plays: the current bar and beat and the last marker passed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class FMODEventTimelineInfo
    {
        public int currentBar;
        public int currentBeat;
        public string lastMarker;
    }
}
