namespace GALRANIA.Audio
{
    /// <summary>
    /// The user data of an FMOD timeline callback. SoundEventData only declares a field of it, as it
    /// registers no timeline callback, so nothing fills or reads it.
    /// </summary>
    public class FMODEventTimelineInfo
    {
    }
}
