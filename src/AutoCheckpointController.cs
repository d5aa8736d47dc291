/*
 * Runs a sanitizing sequence whenever a collider enters the checkpoint trigger. The sequence runs
 * as a MEC coroutine: it closes the doors, waits until every door is closed and not moving, then
 * starts the fans. After a quarter second it plays the fog and vent sound for five seconds, then
 * reopens the doors and waits until they are open before stopping the fans. isSanitizing keeps a
 * second run from starting while one is active. The trigger subscription is only added once game
 * load completes. Disabling the streamable removes the subscription and stops any running
 * sequence, and chunk load opens all doors instantly.
 */
using MEC;
using GALRANIA.Streaming;
using UnityEngine;
using GALRANIA.Audio;
using System.Collections.Generic;

public class AutoCheckpointController : SimpleStreamableObject
{
    public EventTrigger checkpointArea;
    [SerializeField]
    private List<Door> doors;
    /// <summary>
    /// Guards against overlapping runs; set at the start of _Sanitize and cleared at its end or on
    /// disable.
    /// </summary>
    private bool isSanitizing;
    /// <summary>
    /// Kept so OnStreamableDisable can stop a sequence midway.
    /// </summary>
    private CoroutineHandle sanitizeRoutine;
    [SerializeField]
    private List<ParticleSystem> fogs;
    [SerializeField]
    private SECTR_Member _fogSectrMember;
    [SerializeField]
    private List<RotatingFan> fans;
    [SerializeField]
    private SoundEventData ventSound;

    /// <summary>
    /// True only after the deferred trigger subscription has happened, so disable never
    /// unsubscribes a handler that was never added.
    /// </summary>
    private bool isInitialized;

    void OnEnterCheckpoint(Collider collider)
    {
        // The collider is not inspected, so any entering object starts the sequence; entries
        // during a run are ignored.
        if (isSanitizing == false)
        {
            sanitizeRoutine = Timing.RunCoroutine(_Sanitize());
        }
    }

    IEnumerator<float> _Sanitize()
    {
        isSanitizing = true;

        CloseDoors();

        // The sequence does not advance until the door poll below finishes, so fog never starts
        // while a door is still open or moving.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(_WaitForDoorsToClose(doors)));

        for (int i = 0; i < fans.Count; i++)
        {
            fans[i].ActivateFan(false);
        }

        yield return Timing.WaitForSeconds(.25f);

        //Turn fogs on
        for (int i = 0; i < fogs.Count; i++)
        {
            fogs[i].Play();
        }

        ventSound.Play(null);
        _fogSectrMember.ForceUpdate();

        // Fog runs for five seconds before the doors reopen.
        yield return Timing.WaitForSeconds(5.0f);

        //Turn fogs off
        for (int i = 0; i < fogs.Count; i++)
        {
            fogs[i].Stop();
        }

        OpenDoors();

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(_WaitForDoorsToOpen(doors)));

        for (int i = 0; i < fans.Count; i++)
        {
            fans[i].DeactivateFan();
        }

        // Reached only if the coroutine completes; an interrupted run is cleared in
        // OnStreamableDisable instead.
        isSanitizing = false;
    }

    /// <summary>
    /// Polls once per frame (a MEC yield of NegativeInfinity waits one frame). It always yields
    /// once more after the check passes, so it ends at least one frame later; with an empty list it
    /// ends after that first yield.
    /// </summary>
    IEnumerator<float> _WaitForDoorsToClose(List<Door> doors)
    {
        bool doorsClosed = false;
        while (doorsClosed == false)
        {
            doorsClosed = true;
            for (int i = 0; i < doors.Count; i++)
            {
                // A door still switching counts as not closed even if IsOpen already reads false.
                if (doors[i].IsOpen == true || doors[i].switchingStates == true)
                {
                    doorsClosed = false;
                    break;
                }
            }
            yield return float.NegativeInfinity;
        }
    }

    IEnumerator<float> _WaitForDoorsToOpen(List<Door> doors)
    {
        bool doorsOpen = false;
        while (doorsOpen == false)
        {
            doorsOpen = true;
            for (int i = 0; i < doors.Count; i++)
            {
                // A door still switching counts as not open even if IsOpen already reads true.
                if (doors[i].IsOpen == false || doors[i].switchingStates == true)
                {
                    doorsOpen = false;
                    break;
                }
            }

            yield return float.NegativeInfinity;
        }
    }

    void CloseDoors()
    {
        // Only doors reported open are toggled; closed ones are left alone.
        for (int i = 0; i < doors.Count; i++)
        {
            if (doors[i].IsOpen == true)
            {
                doors[i].ToggleDoor(true);
            }
        }
    }

    /// <summary>
    /// completeInstantly is false during sanitizing so doors animate, and true on chunk load.
    /// </summary>
    void OpenDoors(bool completeInstantly = false)
    {
        for (int i = 0; i < doors.Count; i++)
        {
            if (doors[i].IsOpen == false)
            {
                doors[i].ToggleDoor(true, completeInstantly);
            }
        }
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        // Subscription waits until the game has loaded, and isInitialized is set at the same time.
        GameLoadCallback gameLoadCallback = new GameLoadCallback();
        gameLoadCallback.WaitForGameLoad(() =>
        {
            checkpointArea.onEnterTrigger += OnEnterCheckpoint;
            isInitialized = true;
        });
    }

    public override void OnStreamableDisable()
    {
        if(isInitialized == true)
        {
            checkpointArea.onEnterTrigger -= OnEnterCheckpoint;
            isInitialized = false;
            // Clearing IsRunning on the MEC handle stops the coroutine; doors, fans and fogs stay
            // in whatever state they had reached.
            sanitizeRoutine.IsRunning = false;
            isSanitizing = false;
        }
    }

    public override void OnChunkLoaded()
    {
        OpenDoors(true);
    }
}
