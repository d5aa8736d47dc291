/*
 * Runs a one-time room sequence. A button press locks the room and plays the vent sound, bell, gas
 * sounds and pipe particles on fixed waits, then an announcement. The announcement's completion
 * callback stores the shared auxVentsOnline flag, fades the lights and unlocks the room. On chunk
 * load the button is wired, and a frame later the lights are set from that flag, jumping straight
 * to the finished state if it is already true. Disabling while the coroutine runs kills it and
 * releases the room, so the button can be pressed again.
 */
using System.Collections.Generic;
using GALRANIA;
using GALRANIA.Audio;
using GALRANIA.Interactables;
using GALRANIA.Interactables.Components;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using DG.Tweening;
using MEC;
using UnityEngine;

public class VentRoomController : SimpleStreamableObject
{
    private RoomPrefab parent;
    public ActionDrivenButton activateButton;
    [SerializeField]
    private List<SoundEventData> _pipes;
    [SerializeField]
    private SoundEventData _ventRoom;
    [SerializeField]
    private SoundEventData _bell;
    [SerializeField]
    private SoundEventData _announcement;

    [SerializeField] private List<DimmableLight> _emergencyLights;
    [SerializeField] private List<DimmableLight> _normalLights;
    [SerializeField] private Light[] _fakeGiLights;
    
    ToggleEmissiveComponent activateButtonEmissive;
    [SerializeField] MappedEmissive _ventsOnEmissive;
    [SerializeField] MappedEmissive _ventsOffEmissive;

    [SerializeField] StreamedSECTR_Member particleBounds;
    [SerializeField] List<ParticleSystem> pipeParticles;

    /// <summary>
    /// Reads the shared store on every access, so it reflects a change made anywhere.
    /// </summary>
    private bool ventsAreOnline
    {
        get
        {
            return GameServices.stateStore.GetBool("auxVentsOnline").Get();
        }
    }

    /// <summary>
    /// Set by the first press or by loading the completed state; after that, presses return at
    /// once.
    /// </summary>
    private bool isActivated;
    private bool sequenceInProgress;
    private CoroutineHandle activationRoutine;

    float currentParticleRate;
    
    private void OnButtonPressed()
    {
        if (isActivated)
        {
            return;
        }

        isActivated = true;

        activationRoutine = Timing.RunCoroutine(_ActivationSequence());
    }

    /// <summary>
    /// Timeline from the press: vent sound at 0 s, bell at 18 s, gas sounds at 19 s, particles at
    /// 19.1 s and announcement at 30.1 s. The room stays locked until CompleteSequence runs when
    /// the announcement ends.
    /// </summary>
    private IEnumerator<float> _ActivationSequence()
    {
        Messenger.Broadcast(GameEvents.EventSequenceBegin);

        sequenceInProgress = true;
        parent.CloseAllExits();
        parent.LockRoom();

        // Start by turning on the emissive on the button, disabling the button, and starting the sound; then wait for the sound to play and complete
        activateButtonEmissive.ToggleEmissive(_ventsOnEmissive);
        activateButton.DisableInteraction();
        _ventRoom.Play();
        yield return Timing.WaitForSeconds(2f);
        yield return Timing.WaitForSeconds(16f);
        
        // Okay, now we should play gas escaping sound and particle FX, but also play our warning bell
        _bell.Play();

        yield return Timing.WaitForSeconds(1f);
        
        PlayGasReleaseSounds();

        yield return Timing.WaitForSeconds(0.1f);
        EnableParticleSystems();
        particleBounds.ForceUpdate();
        
        // Okay, enable sectr bounds particle controller and delay; then release emergency lighting.
        yield return Timing.WaitForSeconds(8f);
        
        // Let the gas fill the room for a little bit before releasing emergency lighting and announcement
        yield return Timing.WaitForSeconds(3f);

        // Start playing announcement, and then change the lights when the announcement is playing, and raise the doors.
        _announcement.Play(null, false, CompleteSequence);
    }
    
    /// <summary>
    /// Stores completion so a reload goes straight to SetCompletedState, then ends the event
    /// sequence opened when the sequence started.
    /// </summary>
    private void CompleteSequence()
    {
        GameServices.stateStore.SetBool("auxVentsOnline", true);
        Messenger.Broadcast(QuestEvents.ObjectiveCompleted, "ventRoom");
        DisableEmergencyLights(1);
        EnableCeilingLights(2);
        parent.UnlockRoom();
        sequenceInProgress = false;
        Messenger.Broadcast(GameEvents.EventSequenceEnd);
    }

    /// <summary>
    /// Assumes at least four pipe sounds; each one gets its index, 0 to 3, as the gas-number
    /// parameter.
    /// </summary>
    private void PlayGasReleaseSounds()
    {
        for (int i = 0; i < 4; i++)
        {
            _pipes[i].StoreParameter("auxvent_gasnumber", i);
            _pipes[i].Play();
        }
    }

    private void DisableEmergencyLights(float time)
    {
        for (int i = 0; i < _emergencyLights.Count; i++)
        {
            _emergencyLights[i].TurnOff(time);
        }
    }

    /// <summary>
    /// time is the fade length in seconds; passing 0 applies the finished lighting at once.
    /// </summary>
    private void EnableCeilingLights(float time = 2)
    {
        for (int i = 0; i < _normalLights.Count; i++)
        {
            _normalLights[i].TurnOn(time);
        }

        var color = Color.white;
        for (int i = 0; i < _fakeGiLights.Length; i++)
        {
            _fakeGiLights[i].enabled = true;
            _fakeGiLights[i].DOColor(color, time);
        }
    }

    private void EnableParticleSystems()
    {
        for (int i = 0; i<pipeParticles.Count; i++)
        {
            pipeParticles[i].Play();
        }
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        activateButtonEmissive = activateButton.GetComponent<ToggleEmissiveComponent>();
        // The streaming parent must be a PrecombineLoader, since its room supplies the exit, lock
        // and unlock calls.
        this.parent = ((parent as PrecombineLoader).thisRoom);
    }
    public override void OnStreamableDisable()
    {
        // A sequence cut short frees the room and can be started again.
        if (activationRoutine.IsRunning)
        {
            Timing.KillCoroutines(activationRoutine);
            parent.UnlockRoom();
            activateButton.EnableInteraction();
            isActivated = false;
            Messenger.Broadcast(GameEvents.EventSequenceEnd);
        }
    }

    /// <summary>
    /// Wires the button and shows the off emissive on every load; SetInitialState may then switch
    /// it to the on emissive.
    /// </summary>
    public override void OnChunkLoaded()
    {
        activateButton.SetAction(OnButtonPressed);
        activateButtonEmissive.ToggleEmissive(_ventsOffEmissive);

        Timing.RunCoroutine(_SetStateAsync());
    }

    /// <summary>
    /// Defers SetInitialState by one frame after chunk load.
    /// </summary>
    IEnumerator<float> _SetStateAsync()
    {
        yield return Timing.WaitForOneFrame;
        SetInitialState();
    }

    private void SetInitialState()
    {
        // While the vents are not online, the ceiling lights are switched off and set to black at
        // once.
        if (!ventsAreOnline)
        {
            for (int i = 0; i < _normalLights.Count; i++)
            {
                _normalLights[i].TurnOff(0);
                _normalLights[i].ChangeColor(Color.black, 0);
            }
        }
        else
        {
            SetCompletedState();
        }
    }

    /// <summary>
    /// Restores the finished look with zero-length fades, restarts the vent sound with its active
    /// parameter at 1, and marks the room activated so the button cannot rerun the sequence.
    /// </summary>
    private void SetCompletedState()
    {
        DisableEmergencyLights(0f);
        EnableCeilingLights(0f);
        EnableParticleSystems();

        activateButtonEmissive.ToggleEmissive(_ventsOnEmissive);
        activateButton.DisableInteraction();
        _ventRoom.StoreParameter("auxvent_active", 1f);
        _ventRoom.Play();
        isActivated = true;
    }
}
