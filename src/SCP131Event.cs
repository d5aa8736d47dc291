/*
 * Runs the SCP131 room's music and freed state. On streaming enable it subscribes to the
 * containment door unlocker and two triggers and keeps the parent rotation for GetSpawnBounds. It
 * also restores a per-instance first-sighting flag from the save cache to set the progression
 * parameter. The first sighting plays a one-shot cue once and saves the flag, leaving the room
 * stops that cue, and unlocking the door plays the freed cue and sets the shared "131freed" state.
 * OnStreamableDisable removes the same subscriptions.
 */
using GALRANIA.AI;
using GALRANIA.Audio;
using GALRANIA.GameData;
using GALRANIA.Interactables;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using GALRANIA.WorldGen;
using UnityEngine;

[RequireComponent(typeof(SerializedIDComponent))]
public class SCP131Event : SimpleStreamableObject, ISpawnArea
{
    [SerializeField]
    private DoorUnlocker _scp131ContainmentUnlocker;

    [SerializeField]
    //This is already rotated by PrefabStreamerComponent
    private RelativeBounds _scp131ContainmentBounds;

    [SerializeField]
    private MusicCueData _firstSightingCue;
    [SerializeField]
    private EventTrigger _firstSightingTrigger;
    [SerializeField]
    private EventTrigger _roomLeaveTrigger;
    /// <summary>
    /// The key joins a fixed prefix with this object's serialized id, so each instance keeps its
    /// own flag; changing the text would orphan flags already saved.
    /// </summary>
    private string firstSightingSaveKey => "131firstSighting_ " + _sightingCueId.id;
    private bool hasFirstSightingMusicTriggered;

    [SerializeField]
    private MusicCueData _freedCue;

    //These are both in SCP131Script, which also has SerializedID.
    [SerializeField]
    private string _progressionParameter;
    [SerializeField]
    private SerializedIDComponent _sightingCueId;

    private StateVariable<bool> scp131Freed;
    /// <summary>
    /// Captured on enable, so GetSpawnBounds has a meaningful rotation only after the first enable.
    /// </summary>
    private RotateAngle parentAngle;

    public Bounds GetSpawnBounds()
    {
        return Utilities.RotateBounds(_scp131ContainmentBounds.GetBounds(), parentAngle);
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, which wires the id to
    /// the required SerializedIDComponent.
    /// </summary>
    void Reset()
    {
        _sightingCueId = Utilities.FindOrCreateComponent<SerializedIDComponent>(gameObject);
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        _scp131ContainmentUnlocker.onDoorUnlock += OnDoorUnlock;

        scp131Freed = GameServices.stateStore.GetBool("131freed");

        //Save the angle, since streaming content doesn't keep a parent reference
        parentAngle = parent.parentAngle;

        if(_firstSightingTrigger != null)
        {
            _firstSightingTrigger.onEnterTrigger += OnEnterSightingTrigger;
        }

        if (_roomLeaveTrigger != null)
        {
            _roomLeaveTrigger.onExitTrigger += OnLeaveRoomTrigger;
        }

        // When the key is absent, the default object is returned and the flag reads false.
        TriggeredSoundSaveData t = GameServices.gameSaver.cachedFile.Load(firstSightingSaveKey, new TriggeredSoundSaveData() { hasTriggered = false });

        if (t != null)
        {
            hasFirstSightingMusicTriggered = t.hasTriggered;
        }

        // Value 2 reflects a sighting that has already happened; 0 sets the parameter for a room
        // not yet seen.
        if(hasFirstSightingMusicTriggered)
        {
            GameServices.musicController.SetGlobalParameter(_progressionParameter, 2);
        }
        else
        {
            GameServices.musicController.SetGlobalParameter(_progressionParameter, 0);
        }
    }

    public override void OnStreamableDisable()
    {
        _scp131ContainmentUnlocker.onDoorUnlock -= OnDoorUnlock;

        if (_firstSightingTrigger != null)
        {
            _firstSightingTrigger.onEnterTrigger -= OnEnterSightingTrigger;
        }

        if (_roomLeaveTrigger != null)
        {
            _roomLeaveTrigger.onExitTrigger -= OnLeaveRoomTrigger;
        }
    }

    void OnEnterSightingTrigger(Collider c)
    {
        if(!hasFirstSightingMusicTriggered)
        {
            // The flag is set and saved before the cue plays, so entering the trigger again does
            // nothing.
            hasFirstSightingMusicTriggered = true;
            GameServices.gameSaver.cachedFile.Save(firstSightingSaveKey, new TriggeredSoundSaveData() { hasTriggered = true });

            GameServices.musicController.PlayCue("131oneshots", _firstSightingCue);
            GameServices.musicController.SetGlobalParameter(_progressionParameter, 2);
        }
    }

    void OnLeaveRoomTrigger(Collider c)
    {
        // Before the first sighting there is no cue to stop.
        if(hasFirstSightingMusicTriggered)
        {
            //Stop the sighting music when they leave the room.
            GameServices.musicController.StopCue("131oneshots");
        }
    }

    private void OnDoorUnlock()
    {
        Debug.Log("Yay! 131 is free!!");
        GameServices.musicController.PlayCue("131oneshots", _freedCue);
        scp131Freed.Set(true);
    }
}
