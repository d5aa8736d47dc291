using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using FMODUnity;
using FMOD.Studio;
using GaltaRa;
using GaltaRa.Core;
using GaltaRa.Objects;
using GALRANIA.Objects;
using GALRANIA.Audio;
using GALRANIA.Save;
using GALRANIA.Streaming;
namespace GALRANIA.Audio
{
    /// <summary>
    /// Saved flag showing that a one-off trigger has already fired.
    /// </summary>
    [System.Serializable]
    public class TriggeredSoundSaveData
    {
        public bool hasTriggered;
    }
}
