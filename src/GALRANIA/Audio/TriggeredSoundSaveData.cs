/*
 * Save record holding whether a one-time sound trigger has already fired, stored under that
 * trigger's own key.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using FMODUnity;
using FMOD.Studio;
using GALRANIA.Audio;
using GALRANIA.Streaming;
namespace GALRANIA.Audio
{
    [System.Serializable]
    public class TriggeredSoundSaveData
    {
        public bool hasTriggered;
    }
}
