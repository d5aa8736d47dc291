/*
 * Runs a one-time discovery sequence for the core room as a saved state machine: NOT_STARTED,
 * IN_LOBBY, IN_OUTER_RING, LEFT_OUTER_RING and DONE. OnMapGeometryCreated keeps the map and
 * registers with the game saver. _PostStreamContent then finds the lights controller, the ring
 * triggers and the lobby hallway. Each trigger callback moves the state and starts, stops or
 * advances one music cue. LoadMapService restores the saved state and resumes the music for
 * mid-sequence states, and Save writes the state back under one key.
 */
using System.Collections.Generic;
using System.Linq;
using GALRANIA.Animations;
using GALRANIA.Messages;
using GALRANIA.Utils;
using GALRANIA.WorldGen;
using GALRANIA.WorldGen.RadialGridMap;
using MEC;
using UnityEngine;
using GALRANIA.Audio;
using GALRANIA.Events;

public class CoreRoomDiscoveryEventService : SimpleMapService, ISerializeOnGameSave
{
    [SerializeField]
    private CoreRoomDiscoveryState _currentState;

    [SerializeField]
    private RoomIdReference _lobbyHallwayRef;
    [SerializeField]
    private MusicCueData _discoveryMusic;

    GeneratedRadialGridMap generatedMap;
    CoreRoomPrefab coreRoomPrefab;

    RoomPrefab lobbyHallway;
    /// <summary>
    /// Both fields are filled by name match each time the hallway is enabled, and kept so
    /// OnLobbyHallwayDisabled can detach from the same instances.
    /// </summary>
    EventTrigger startLobbyHallwayMusic;
    EventTrigger stopLobbyHallwayMusic;

    SimpleTimelineController lightsController;

    const string EnterLobbyTriggerName = "CoreRoomEventStartTrigger";
    const string ExitLobbyTriggerName = "CoreRoomEventStopTrigger";
    const string OuterRingTriggerName = "LCZCoreRoomDiscoveryOuterRing";
    const string InnerRingTriggerName = "LCZCoreRoomDiscoveryInnerRing";
    const string MusicCue = "CoreRoomDiscoveryMusic";
    const string SAVE_KEY = "CoreRoomDiscoveryEventState";
    const string LightsControllerLabel = "CoreRoomLightsController";

    public override void OnMapGeometryCreated(GeneratedMap generatedMap)
    {
        this.generatedMap = generatedMap as GeneratedRadialGridMap;
        GameServices.gameSaver.AddObjectToSerialize(this);
    }

    public override IEnumerator<float> _PostStreamContent()
    {
        yield return float.NegativeInfinity;

        coreRoomPrefab = generatedMap.coreRoomPrefab;
        // Picks the first timeline controller whose label matches, or null if none does; the
        // lights calls below need a match.
        lightsController = coreRoomPrefab.GetComponentsInChildren<SimpleTimelineController>().FirstOrDefault(x => x.controllerLabel.Equals(LightsControllerLabel));

        //No more event, just set the lights.
        if(_currentState == CoreRoomDiscoveryState.DONE)
        {
            // Returning here leaves every ring and lobby trigger unsubscribed, so a DONE save
            // never replays the sequence.
            lightsController.CompleteInstantly();
            yield break;
        }

        //Our core room only has the outer and inner ring event triggers
        EventTrigger[] triggers = coreRoomPrefab.GetComponentsInChildren<EventTrigger>();
        for(int i=0; i<triggers.Length; i++)
        {
            // The outer ring both advances and retreats the state, so it needs enter and exit
            // handlers; the inner ring only needs enter.
            if(triggers[i].triggerName.Equals(OuterRingTriggerName))
            {
                triggers[i].onEnterTrigger += OnEnterCoreRoomOuterRing;
                triggers[i].onExitTrigger += OnExitCoreRoomOuterRing;
            }

            if(triggers[i].triggerName.Equals(InnerRingTriggerName))
            {
                triggers[i].onEnterTrigger += OnEnterCentralCoreRoom;
            }
        }

        //Find the lobby hallway
        List<RoomPrefab> rooms = generatedMap.GetInstancesOfRoomMatchingId(_lobbyHallwayRef.serializedRoomId);

        //There are multiple hallways, but all point to tje same core room
        lobbyHallway = rooms[0];
        // The hallway's precombine events drive subscribing to its triggers. Reading rooms[0]
        // above requires at least one room with the matching id.
        lobbyHallway.onPrecombineEnabled += OnLobbyHallwayEnabled;
        lobbyHallway.onPrecombineDisabled += OnLobbyHallwayDisabled;

        if(lobbyHallway.precombineEnabled)
        {
            OnLobbyHallwayEnabled();
        }
    }

    //Register trigger listeners, if this is the lobby hallway.
    void OnLobbyHallwayEnabled()
    {
        // Searches on every enable. The hallway must contain both named triggers, or the
        // subscriptions below dereference null.
        EventTrigger[] triggers = lobbyHallway.GetComponentsInChildren<EventTrigger>();
        for (int i = 0; i < triggers.Length; i++)
        {
            if (triggers[i].triggerName.Equals(EnterLobbyTriggerName))
            {
                startLobbyHallwayMusic = triggers[i];
            }

            if (triggers[i].triggerName.Equals(ExitLobbyTriggerName))
            {
                stopLobbyHallwayMusic = triggers[i];
            }
        }

        startLobbyHallwayMusic.onEnterTrigger += OnEnterLobbyStartTrigger;
        stopLobbyHallwayMusic.onEnterTrigger += OnEnterLobbyStopTrigger;
        // Passes the core room to the hallway's handler; the hallway must contain a
        // LobbyHallwayTriggerHandler.
        lobbyHallway.GetComponentInChildren<LobbyHallwayTriggerHandler>().CheckRotationDirection(coreRoomPrefab);
    }

    //Stop listening, to conserve resources.
    void OnLobbyHallwayDisabled()
    {
        if(startLobbyHallwayMusic != null)
        {
            startLobbyHallwayMusic.onEnterTrigger -= OnEnterLobbyStartTrigger;
        }
        if(stopLobbyHallwayMusic != null)
        {
            stopLobbyHallwayMusic.onEnterTrigger -= OnEnterLobbyStopTrigger;
        }
    }

    void OnEnterLobbyStartTrigger(Collider collider)
    {
        //Only play it if we have no played it before
        if(_currentState == CoreRoomDiscoveryState.NOT_STARTED)
        {
            // Moving to IN_LOBBY is what lets the stop trigger and the outer ring react; entering
            // again in any other state does nothing.
            SetState(CoreRoomDiscoveryState.IN_LOBBY);
            GameServices.musicController.PlayCue(MusicCue, _discoveryMusic, null, true);
            Messenger.Broadcast(GameEvents.AtmosphericSequenceBegin);
        }
    }

    void OnEnterLobbyStopTrigger(Collider collider)
    {
        // Backing out through the stop trigger resets to NOT_STARTED, so the start trigger can
        // play the music again later.
        if (_currentState == CoreRoomDiscoveryState.IN_LOBBY)
        {
            SetState(CoreRoomDiscoveryState.NOT_STARTED);
            GameServices.musicController.StopCue(MusicCue, true);
            Messenger.Broadcast(GameEvents.AtmosphericSequenceEnd);
        }
    }

    void OnEnterCoreRoomOuterRing(Collider collider)
    {
        // Re-entry from LEFT_OUTER_RING lets a player who stepped back out resume. NOT_STARTED is
        // excluded, so the ring is inert until the lobby start trigger has fired; IN_LOBBY alone
        // does not mean the cue is playing.
        if(_currentState == CoreRoomDiscoveryState.IN_LOBBY || _currentState == CoreRoomDiscoveryState.LEFT_OUTER_RING)
        {
            SetState(CoreRoomDiscoveryState.IN_OUTER_RING);
            //Skip the lobby if necessary - If the player skips it in NewGame, or by fast-traveling, that's their loss.
            if(!GameServices.musicController.IsCuePlaying(MusicCue))
            {
                GameServices.musicController.PlayCue(MusicCue, _discoveryMusic, null, true);
            }

            // Value 1 marks the outer-ring stage; the inner ring sets 2, and LoadMapService
            // reapplies 1 for a saved outer-ring state.
            GameServices.musicController.SetCueParameter(MusicCue, "m_coreroom_discovery_progression", 1);
            Messenger.Broadcast(GameEvents.AtmosphericSequenceBegin);
        }
    }

    void OnExitCoreRoomOuterRing(Collider collider)
    {
        //Stop the music if they're not walking towards the center
        if(_currentState == CoreRoomDiscoveryState.IN_OUTER_RING)
        {
            SetState(CoreRoomDiscoveryState.LEFT_OUTER_RING);
        }
        // The cue stops on every exit, whatever the state. Only IN_OUTER_RING records
        // LEFT_OUTER_RING, so the next entry can restart the music.
        GameServices.musicController.StopCue(MusicCue, true);
    }

    void OnEnterCentralCoreRoom(Collider collider)
    {
        if (_currentState == CoreRoomDiscoveryState.IN_OUTER_RING)
        {
            // DONE is terminal: no handler moves out of it, and after a load _PostStreamContent
            // skips all trigger setup.
            SetState(CoreRoomDiscoveryState.DONE);
            Messenger.Broadcast(GameEvents.AtmosphericSequenceEnd);
            GameServices.musicController.SetCueParameter(MusicCue, "m_coreroom_discovery_progression", 2);
            Timing.RunCoroutine(_TurnOnLights());
        }
    }

    IEnumerator<float> _TurnOnLights()
    {
        // The lights come on two seconds after the centre is reached, through the timeline's
        // normal playback rather than CompleteInstantly.
        yield return Timing.WaitForSeconds(2);
        lightsController.PlayState();
    }

    void SetState(CoreRoomDiscoveryState newState) => _currentState = newState;

    public override void LoadMapService(string fileName)
    {
        _currentState = ES3.Load(SAVE_KEY, fileName, CoreRoomDiscoveryState.NOT_STARTED);

        // Only the two states with music in flight restart the cue. LEFT_OUTER_RING and the rest
        // load silent, matching the cue being stopped on leaving the outer ring.
        switch(_currentState)
        {
            case CoreRoomDiscoveryState.IN_LOBBY:
                GameServices.musicController.PlayCue(MusicCue, _discoveryMusic, null, true);
                break;
            case CoreRoomDiscoveryState.IN_OUTER_RING:
                GameServices.musicController.PlayCue(MusicCue, _discoveryMusic, null, true);
                GameServices.musicController.SetCueParameter(MusicCue, "m_coreroom_discovery_progression", 1);
                break;
        }
    }

    public void Save(ES3File cachedFile)
    {
        cachedFile.Save(SAVE_KEY, _currentState);
    }
}
