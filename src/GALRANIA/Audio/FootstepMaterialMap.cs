using System;

namespace GALRANIA.Audio
{
    /// <summary>
    /// One entry of MappedAudio: the footstep sound of a surface material.
    /// </summary>
    [Serializable]
    public class FootstepMaterialMap
    {
        public string materialName;
        public SoundEventData materialSound;
    }
}
