using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using MEC;
using UnityEngine;

namespace GALRANIA.Audio
{
    /// <summary>
    /// Owns the game-wide FMOD state that is not music: global parameters, mixer snapshots, the
    /// looping ambience layers that EnvironmentalAudioService switches, and the occlusion sources.
    /// </summary>
    [AddComponentMenu("CB Audio/Controllers/CB Audio Controller")]
    public class AudioController : MonoBehaviour
    {
        /// <summary>
        /// The event parameter that carries how occluded a sound is, from 0 (clear) to 1 (blocked).
        /// </summary>
        public const string occlusionParameter = "occlusion";

        EventInstance reverbER;
        EventInstance reverbTail;
        EventInstance roomtone;
        EventInstance soundscape;
        EventInstance distantFX;

        /// <summary>
        /// Playing snapshots by the id handed out when they started.
        /// </summary>
        Dictionary<string, EventInstance> snapshots = new Dictionary<string, EventInstance>();

        List<OcclusionSource> occlusionSources = new List<OcclusionSource>();

        /// <summary>
        /// Sources already set fully occluded while out of reach, so that is done once.
        /// </summary>
        HashSet<OcclusionSource> farSources = new HashSet<OcclusionSource>();

        /// <summary>
        /// Each source in reach gets a new occlusion pass once its last one has finished; a source
        /// out of reach is set fully occluded instead.
        /// </summary>
        void Update()
        {
            for (int i = 0; i < occlusionSources.Count; i++)
            {
                OcclusionSource source = occlusionSources[i];
                if (source.soundData == null || source.sourcePoints == null || source.Handle.IsRunning)
                {
                    continue;
                }
                if (source.CanOcclude())
                {
                    farSources.Remove(source);
                    Timing.RunCoroutine(source._DoOcclusion(source.FirstRun));
                }
                else if (source.IsTooFar() && farSources.Add(source))
                {
                    source.SetFullOccluded();
                }
            }
        }

        public void SetGlobalParameter(string name, float value, bool ignoreSeekSpeed = false)
        {
            RuntimeManager.StudioSystem.setParameterByName(name, value, ignoreSeekSpeed);
        }

        /// <summary>
        /// Starts the snapshot and hands out the id that stops it; a caller whose id still holds a
        /// playing snapshot keeps it and starts no second one. A snapshot that is not found still
        /// gets an id, which StopSnapshot then ignores.
        /// </summary>
        public void PlaySnapshot(string snapshotPath, ref SerializedID snapshotId)
        {
            if (snapshotId != null && snapshots.ContainsKey(snapshotId.id))
            {
                return;
            }
            snapshotId = new SerializedID();
            EventInstance snapshot = StartEvent(snapshotPath, null);
            if (snapshot.isValid())
            {
                snapshots.Add(snapshotId.id, snapshot);
            }
        }

        /// <summary>
        /// Ids that are null, never played or already stopped are ignored.
        /// </summary>
        public void StopSnapshot(SerializedID snapshotId)
        {
            EventInstance snapshot;
            if (snapshotId != null && snapshots.TryGetValue(snapshotId.id, out snapshot))
            {
                StopEvent(ref snapshot, STOP_MODE.ALLOWFADEOUT);
                snapshots.Remove(snapshotId.id);
            }
        }

        #region Ambience layers
        /// <summary>
        /// Each switch fades out the layer's playing event and starts the given one; an empty path
        /// leaves the layer silent. The caller decides when a layer needs switching, so the same
        /// path starts again.
        /// </summary>
        public void SwitchReverbZone(string earlyReflectionsEvent, string tailEvent)
        {
            SwitchLayer(ref reverbER, earlyReflectionsEvent, null);
            SwitchLayer(ref reverbTail, tailEvent, null);
        }

        public void SwitchRoomtone(string eventPath, List<ParamRef> roomtoneOverride)
        {
            SwitchLayer(ref roomtone, eventPath, roomtoneOverride);
        }

        public void SwitchSoundscape(string eventPath, List<ParamRef> soundscapeOverride)
        {
            SwitchLayer(ref soundscape, eventPath, soundscapeOverride);
        }

        public void SwitchDistantFX(string eventPath, List<ParamRef> distantFXOverride)
        {
            SwitchLayer(ref distantFX, eventPath, distantFXOverride);
        }

        void SwitchLayer(ref EventInstance layer, string eventPath, List<ParamRef> parameters)
        {
            StopEvent(ref layer, STOP_MODE.ALLOWFADEOUT);
            layer = StartEvent(eventPath, parameters);
        }
        #endregion

        #region Occlusion
        /// <summary>
        /// Sources register on start and on every streaming enable; each is kept once.
        /// </summary>
        public void RegisterOcclusionSource(OcclusionSource source)
        {
            if (!occlusionSources.Contains(source))
            {
                occlusionSources.Add(source);
            }
        }

        public void UnregisterOcclusionSource(OcclusionSource source)
        {
            occlusionSources.Remove(source);
            farSources.Remove(source);
        }
        #endregion

        /// <summary>
        /// Stops and releases every layer and snapshot at once, and forgets the occlusion sources.
        /// </summary>
        public void CleanupAndReset()
        {
            StopEvent(ref reverbER, STOP_MODE.IMMEDIATE);
            StopEvent(ref reverbTail, STOP_MODE.IMMEDIATE);
            StopEvent(ref roomtone, STOP_MODE.IMMEDIATE);
            StopEvent(ref soundscape, STOP_MODE.IMMEDIATE);
            StopEvent(ref distantFX, STOP_MODE.IMMEDIATE);
            foreach (EventInstance playing in snapshots.Values)
            {
                EventInstance snapshot = playing;
                StopEvent(ref snapshot, STOP_MODE.IMMEDIATE);
            }
            snapshots.Clear();
            foreach (OcclusionSource source in occlusionSources)
            {
                Timing.KillCoroutines(source.Handle);
            }
            occlusionSources.Clear();
            farSources.Clear();
        }

        /// <summary>
        /// Returns an invalid instance for an empty path or an event that is not found.
        /// </summary>
        static EventInstance StartEvent(string eventPath, List<ParamRef> parameters)
        {
            EventInstance instance = new EventInstance();
            if (string.IsNullOrEmpty(eventPath))
            {
                return instance;
            }
            try
            {
                instance = RuntimeManager.CreateInstance(RuntimeManager.PathToGUID(eventPath));
            }
            catch (EventNotFoundException)
            {
                Debug.LogWarning("[FMOD-SCP] Event not found: " + eventPath + ". Lookup failed");
                return instance;
            }
            if (parameters != null)
            {
                foreach (ParamRef param in parameters)
                {
                    instance.setParameterByName(param.Name, param.Value, true);
                }
            }
            instance.start();
            return instance;
        }

        static void StopEvent(ref EventInstance instance, STOP_MODE mode)
        {
            if (instance.isValid())
            {
                instance.stop(mode);
                instance.release();
            }
            instance.clearHandle();
        }
    }
}
