/*
 * Chooses which soundscape is active from two sources: the room the player is in and any
 * environmental audio triggers the player stands inside. A soundscape covers reverb, roomtone,
 * ambient soundscape and distant effects. It listens for location and trigger messages on the
 * Messenger from map load until map unload. Triggers win over rooms: while the trigger list is not
 * empty, room changes only update the remembered room, and when the last trigger is left it falls
 * back to the core room, then the current room, then an empty soundscape. ChangeSoundscape
 * compares each layer with the last one it sent and calls the audio controller only for layers
 * that changed or are flagged to restart.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.Serialization;
using Sirenix.OdinInspector;
using GALRANIA.WorldGen;
using GALRANIA.Audio;
using GALRANIA.Messages;
using MEC;
using GALRANIA.Utils;
using GALRANIA.UI;
using FMODUnity;
namespace GALRANIA.Audio
{
    [System.Serializable]
    public class EnvironmentalAudioService : SimpleMapService
    {
        [SerializeField]
        SoundscapeData coreRoomSoundscape;
        /// <summary>
        /// Last non-core room entered, kept so that leaving a trigger can restore that room's
        /// soundscape.
        /// </summary>
        RoomPrefab currentRoom;
        bool inCoreRoom;
        /// <summary>
        /// Set once the first-location listener removes itself, so that unload does not remove it a
        /// second time.
        /// </summary>
        bool removedFirst;
        /// <summary>
        /// Triggers the player is inside, in the order they were entered; the last element is the
        /// one whose soundscape applies.
        /// </summary>
        List<EnvironmentalAudioTrigger> triggers;

        /// <summary>
        /// Last layer names sent to the audio controller, one per layer, compared with each new
        /// soundscape to skip switches that would change nothing.
        /// </summary>
        string currentRevER = "";
        string currentRevTail = "";
        string currentRoomtone = "";
        string currentSoundscape = "";
        string currentDistantFX = "";

        public override void OnMapLoad(Map map)
        {
            triggers = new List<EnvironmentalAudioTrigger>();
            Messenger.AddListener<ILocation>(GameEvents.PlayerEnteredLocation, OnFirstLocation);
            Messenger.AddListener<ILocation>(GameEvents.PlayerLocationChanged, OnLocationChange);
            Messenger.AddListener<EnvironmentalAudioTrigger>(AudioEvents.EnvironmentalAudioTriggerEntered,
            OnScapeTriggerEntered);
            Messenger.AddListener<EnvironmentalAudioTrigger>(AudioEvents.EnvironmentalAudioTriggerLeft,
            OnScapeTriggerLeft);
        }
        public override void OnMapUnload()
        {
            if (!removedFirst)
            {
                Messenger.RemoveListener<ILocation>(GameEvents.PlayerEnteredLocation,
                OnFirstLocation);
            }
            Messenger.RemoveListener<ILocation>(GameEvents.PlayerLocationChanged, OnLocationChange);
            Messenger.RemoveListener<EnvironmentalAudioTrigger>(AudioEvents.EnvironmentalAudioTriggerEntered,
            OnScapeTriggerEntered);
            Messenger.RemoveListener<EnvironmentalAudioTrigger>(AudioEvents.EnvironmentalAudioTriggerLeft,
            OnScapeTriggerLeft);
        }
        bool IsInTrigger()
        {
            return triggers.Count > 0;
        }
        /// <summary>
        /// Drops triggers whose collider no longer contains the player, which covers exits that
        /// never sent a left message. Removal goes through a second list because a List cannot be
        /// changed while foreach is walking it.
        /// </summary>
        void CheckTriggers()
        {
            List<EnvironmentalAudioTrigger> toRemove = new List<EnvironmentalAudioTrigger>();
            foreach (EnvironmentalAudioTrigger trigger in triggers)
            {
                if (!trigger.Trigger.PlayerInCollider())
                {
                    toRemove.Add(trigger);
                }
            }
            foreach (EnvironmentalAudioTrigger trigger in toRemove)
            {
                triggers.Remove(trigger);
            }
        }
        /// <summary>
        /// Handles only the first PlayerEnteredLocation message and then unsubscribes; later moves
        /// arrive through OnLocationChange, which does the same work.
        /// </summary>
        void OnFirstLocation(ILocation location)
        {
            Messenger.RemoveListener<ILocation>(GameEvents.PlayerEnteredLocation, OnFirstLocation);
            removedFirst = true;
            CheckTriggers();
            if (location is WorldGen.RadialGridMap.CoreRoomPrefab)
            {
                inCoreRoom = true;
                if (!IsInTrigger())
                {
                    ChangeSoundscape(coreRoomSoundscape);
                }
            }
            else
            {
                inCoreRoom = false;
                // Any location other than the core room is expected to be a RoomPrefab, because
                // its room data supplies the soundscape below.
                currentRoom = location as RoomPrefab;
                if (!IsInTrigger())
                {
                    ChangeSoundscape(currentRoom.roomInstance.roomData.roomSoundscape);
                }
            }
        }
        void OnLocationChange(ILocation location)
        {
            CheckTriggers();
            if (location is WorldGen.RadialGridMap.CoreRoomPrefab)
            {
                inCoreRoom = true;
                if (!IsInTrigger())
                {
                    ChangeSoundscape(coreRoomSoundscape);
                }
            }
            else
            {
                inCoreRoom = false;
                currentRoom = location as RoomPrefab;
                if (!IsInTrigger())
                {
                    ChangeSoundscape(currentRoom.roomInstance.roomData.roomSoundscape);
                }
            }
        }
        void OnScapeTriggerEntered(EnvironmentalAudioTrigger trigger)
        {
            // Prunes stale triggers first, so the new one is added after them and becomes the
            // last, active entry. Entering always switches, even inside an outer trigger, because
            // the newest trigger wins.
            CheckTriggers();
            triggers.Add(trigger);
            ChangeSoundscape(trigger.SoundscapeData, trigger);
        }
        void OnScapeTriggerLeft(EnvironmentalAudioTrigger trigger)
        {
            // Removes the trigger before pruning, then picks a fallback in this order: the most
            // recently entered remaining trigger, the core room, the current room, then an empty
            // SoundscapeData.
            triggers.Remove(trigger);
            CheckTriggers();
            if (IsInTrigger())
            {
                ChangeSoundscape(triggers[triggers.Count - 1].SoundscapeData, triggers[triggers.Count - 1]);
            }
            else if (inCoreRoom)
            {
                ChangeSoundscape(coreRoomSoundscape);
            }
            else if (currentRoom != null)
            {
                ChangeSoundscape(currentRoom.roomInstance.roomData.roomSoundscape);
            }
            else
            {
                ChangeSoundscape(new SoundscapeData());
            }
        }
        /// <summary>
        /// For each layer, sends a switch only when the name differs from the last one sent and the
        /// trigger's keep flag for that layer is off. The restart flags force roomtone, soundscape
        /// and distant FX through in any case. Reverb has no restart flag, and its early and tail
        /// parts switch together. Example: a trigger with KeepRT set and a different roomtone
        /// leaves the room's roomtone playing and currentRoomtone unchanged, so leaving the trigger
        /// compares against the tone that is still playing.
        /// </summary>
        void ChangeSoundscape(SoundscapeData scape, EnvironmentalAudioTrigger trigger = null)
        {
            string newRevER = scape.reverbER;
            string newRevTail = scape.reverbTail;

            // A null trigger means a room soundscape, which never keeps any layer.
            bool keepRev = trigger != null && trigger.KeepRev;
            if (newRevER != currentRevER || newRevTail != currentRevTail)
            {
                if (!keepRev)
                {
                    // Null layer names are sent as empty strings.
                    GameServices.audioController.SwitchReverbZone((!string.IsNullOrEmpty(newRevER) ? newRevER : ""),
                (!string.IsNullOrEmpty(newRevTail) ? newRevTail : ""));
                    currentRevER = newRevER;
                    currentRevTail = newRevTail;
                }
            }
            string newRoomTone = scape.roomtone;
            bool keepRT = trigger != null && trigger.KeepRT;
            // restartRoomtone forces the switch even when the name matches and even when KeepRT is
            // set, because of the operator precedence in this condition.
            if ((newRoomTone != currentRoomtone && !keepRT) || scape.restartRoomtone)
            {
                GameServices.audioController.SwitchRoomtone((!string.IsNullOrEmpty(newRoomTone) ? newRoomTone : "")
                , scape.roomtoneOverride);
                currentRoomtone = newRoomTone;
            }
            string newSoundscape = scape.soundscape;
            bool keepSS = trigger != null && trigger.KeepSS;
            if ((newSoundscape != currentSoundscape && !keepSS) || scape.restartSoundscape)
            {
                GameServices.audioController.SwitchSoundscape((!string.IsNullOrEmpty(newSoundscape) ? newSoundscape : ""),
                scape.soundscapeOverride);
                currentSoundscape = newSoundscape;
            }
            string newDistantFX = scape.distantFX;
            bool keepFX = trigger != null && trigger.KeepDFX;
            if ((newDistantFX != currentDistantFX && !keepFX) || scape.restartDistantFX)
            {
                GameServices.audioController.SwitchDistantFX((!string.IsNullOrEmpty(newDistantFX) ? newDistantFX : ""),
                scape.distantFXOverride);
                currentDistantFX = newDistantFX;
            }
        }
    }
}
