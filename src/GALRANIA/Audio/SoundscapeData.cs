using System;
using System.Collections.Generic;
using FMODUnity;

namespace GALRANIA.Audio
{
    /// <summary>
    /// One acoustic environment: the reverb pair, room tone, soundscape bed and distant FX that
    /// AudioController plays as its ambience layers. An empty path silences its layer, so a new,
    /// all-empty instance means silence.
    /// </summary>
    [Serializable]
    public class SoundscapeData
    {
        [EventRef]
        public string reverbER = "";
        [EventRef]
        public string reverbTail = "";

        [EventRef]
        public string roomtone = "";
        /// <summary>
        /// Restarts the room tone on entry even when the same event is already playing.
        /// </summary>
        public bool restartRoomtone;
        /// <summary>
        /// Parameter values set on the room tone before it starts.
        /// </summary>
        public List<ParamRef> roomtoneOverride = new List<ParamRef>();

        [EventRef]
        public string soundscape = "";
        public bool restartSoundscape;
        public List<ParamRef> soundscapeOverride = new List<ParamRef>();

        [EventRef]
        public string distantFX = "";
        public bool restartDistantFX;
        public List<ParamRef> distantFXOverride = new List<ParamRef>();
    }
}
