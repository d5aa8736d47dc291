/*
 * Pressing F11 toggles streaming of Unity Profiler binary logs into a profilerData folder under
 * the persistent data path; Awake deletes that folder first. Starting launches an MEC coroutine
 * that enables the profiler and moves to a new log file every 300 frames. Stopping turns off the
 * binary log, clears logFile, and sets the handle's IsRunning to false, which ends the coroutine.
 * The status text shows which state is active.
 */
using System.Collections.Generic;
using System.IO;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.Profiling;

public class EnableProfileData : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _statusText;

    private bool isActive => recordingRoutine.IsRunning;
    private CoroutineHandle recordingRoutine;
    /// <summary>
    /// Counts recording sessions and is part of every log file name, so a new session starts new
    /// files instead of reusing old names.
    /// </summary>
    private int records;

    private void Awake()
    {
        ClearRecordStorage();
    }

    private void Update()
    {

        if (Input.GetKeyDown(KeyCode.F11))
        {
            if (!isActive)
            {
                StartRecording();
            }
            else
            {
                StopRecording();
            }
        }

    }

    private void StartRecording()
    {
        recordingRoutine = Timing.RunCoroutine(_RecordStream());
        _statusText.text = "STREAMING - Press F11 to stop streaming profile data";
    }

    private void StopRecording()
    {

        Profiler.enableBinaryLog = false;
        Profiler.logFile = "";

        recordingRoutine.IsRunning = false;

        _statusText.text = "NOT STREAMING - Press F11 to start streaming profile data";
    }

    private string profilerDirectory => Application.persistentDataPath + "/profilerData/";

    private void ClearRecordStorage()
    {
        if (Directory.Exists(profilerDirectory))
        {
            Directory.Delete( profilerDirectory, true );
        }
    }

    private IEnumerator<float> _RecordStream()
    {
        int frames = 0;
        records += 1;

        string directory = profilerDirectory;

        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        Profiler.logFile = directory + "findTheBugForRobin_" + records + "_" + frames + ".log";
        Profiler.enableBinaryLog = true;
        Profiler.enabled = true;

        while (true)
        {
            // float.NegativeInfinity is MEC's one-frame wait, so the loop body runs once per
            // frame.
            yield return float.NegativeInfinity;

            // Turns the profiler back on if something switched it off during streaming.
            if (!Profiler.enabled)
            {
                Profiler.enabled = true;
            }

            // Starts a new file at frames 0, 300, 600 and so on; frame 0 repeats the name already
            // set. In the second session, frame 600 switches to a name ending in "_2_600.log".
            if (frames % 300 == 0)
            {
                Profiler.logFile = directory + "findTheBugForRobin_" + records + "_" + frames + ".log";
            }

            frames++;
        }
    }
}
