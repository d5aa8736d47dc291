/*
 * Runs the blink mechanic that starts when the SCP173SpottedByPlayer event arrives. Activation
 * starts the blink interval and a heartbeat loop, and fades in a screen-edge darkening filter that
 * OnGameLoadComplete added to the player camera. While the system is active, Update switches
 * between eyes closed and eyes open using two BehaviorTimers and broadcasts each change. A manual
 * blink holds the eyes shut. Each spotting restarts one coroutine that, after
 * _blinkSystemDuration, tweens the filter away over 10 seconds and then deactivates the system.
 * Zooming into an interactable pauses the interval, and leaving the zoom resumes it.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using GALRANIA.Messages;
using GALRANIA.Audio;
using MEC;
using GALRANIA.Timers;
using System.Collections.Generic;
using GALRANIA.Interactables;
using DG.Tweening;

public class PlayerBlink : MonoBehaviour
{
    [SerializeField]
    private PlayerStats _playerStats;
    [SerializeField]
    private SoundEventData _blinkHeartbeatLoop;

    /// <summary>
    /// Seconds after the latest spotting before the fade-out and deactivation begin.
    /// </summary>
    [SerializeField]
    private float _blinkSystemDuration;

    /// <summary>
    /// Created only in OnGameLoadComplete, so activation and the tweens need that event to have
    /// fired first.
    /// </summary>
    private CameraFilterPack_TV_WideScreenCircle darkenCornersEffect;

    private bool blinkIntent;
    private BehaviorTimer blinkInterval;
    private BehaviorTimer blinkDuration;

    public float blinkFrequency
    {
        get { return blinkInterval.duration; }
    }

    public float timeUntilBlink
    {
        get { return blinkInterval.timeLeft; }
    }

    public bool IsBlinking { get { return eyesShut; } }

    private bool blinkPausedExternally;
    private bool eyesShut;
    public bool blinkSystemActive { get; private set; }

    private CoroutineHandle forgetBlinkingRoutine;

    private Sequence dampenEffectSequence;
    private Sequence fadeInSequence;

    /// <summary>
    /// The visible strength the filter fades to; the hidden pair below is the starting strength it
    /// snaps to on activation.
    /// </summary>
    private float darkenSize = 0.63f;
    private float darkenSmooth = 0.378f;

    private float hiddenDarkenSize = 0.8f;
    private float hiddenDarkenSmooth = 0.01f;

    /// <summary>
    /// These starting durations, an 8-second interval and a 0.2-second blink, are replaced by the
    /// BlinkTimer and EyesClosedDuration stat listeners in Start.
    /// </summary>
    void Awake()
    {
        blinkInterval = new BehaviorTimer("Blink interval", 8, gameObject, false);
        blinkDuration = new BehaviorTimer("Blink duration", 0.2f, gameObject, false);
        Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);

        Messenger.AddListener<ZoomableObject>(GameEvents.OnInteractableZoomBegin, OnInteractableScreenEnter);
        Messenger.AddListener(GameEvents.OnInteractableZoomExitEnd, OnInteractableScreenExit);
        Messenger.AddListener(SCPEvents.SCP173SpottedByPlayer, OnSCP173Spotted);
        Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
        Messenger.RemoveListener<ZoomableObject>(GameEvents.OnInteractableZoomBegin, OnInteractableScreenEnter);
        Messenger.RemoveListener(GameEvents.OnInteractableZoomExitEnd, OnInteractableScreenExit);
        Messenger.RemoveListener(SCPEvents.SCP173SpottedByPlayer, OnSCP173Spotted);
        Messenger.RemoveListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);
        Cleanup();
        Destroy(darkenCornersEffect);
    }

    private void Cleanup()
    {
        if (dampenEffectSequence != null)
        {
            dampenEffectSequence.Kill();
        }

        if (fadeInSequence != null)
        {
            fadeInSequence.Kill();
        }

        // Stops any pending fade-out coroutine.
        forgetBlinkingRoutine.IsRunning = false;
    }

    void OnPlayerDeath(AttackerData attacker)
    {
        Cleanup();
    }

    void Start()
    {
        _playerStats.AddStatListener("BlinkTimer", delegate (float f)
        {
            blinkInterval.UpdateDuration(f);
        });

        _playerStats.AddStatListener("EyesClosedDuration", delegate (float f)
        {
            blinkDuration.UpdateDuration(f);
        });
    }

    void OnGameLoadComplete()
    {
        darkenCornersEffect = Engine.player.PlayerCamera.gameObject.AddComponent<CameraFilterPack_TV_WideScreenCircle>();
        darkenCornersEffect.enabled = false;
    }

    void Update()
    {
        if (Engine.GameState == GameState.active)
        {
            UpdateBlink();
        }
    }

    /// <summary>
    /// Eyes close when the interval finishes or a manual blink is held, and reopen only once the
    /// blink duration is done and the manual blink is released. The return keeps the eyes shut for
    /// at least one frame. With the default timers, the eyes shut for 0.2 seconds about every 8.2
    /// seconds.
    /// </summary>
    private void UpdateBlink()
    {
        if (blinkSystemActive)
        {
            if (!eyesShut)
            {
                if (blinkInterval.Done() || blinkIntent)
                {
                    CloseEyes();
                    return;
                }
            }

            if (eyesShut)
            {
                if (blinkDuration.Done() && !blinkIntent)
                {
                    OpenEyes();
                }
            }
        }
    }

    /// <summary>
    /// Each spotting cancels a pending or running fade-out and restores full strength; the
    /// Overwrite singleton keeps only one fade-out routine alive.
    /// </summary>
    void OnSCP173Spotted()
    {
        forgetBlinkingRoutine.IsRunning = false;

        if(dampenEffectSequence != null)
        {
            dampenEffectSequence.Kill();
        }

        if (!blinkSystemActive)
        {
            ActivateBlinkSystem();
        }
        else
        {
            ResetEffectStrength();
        }

        forgetBlinkingRoutine = Timing.RunCoroutineSingleton(_ForgetAboutBlinking(), forgetBlinkingRoutine, SingletonBehavior.Overwrite);
    }

    IEnumerator<float> _ForgetAboutBlinking()
    {
        yield return Timing.WaitForSeconds(_blinkSystemDuration);
       

        if(dampenEffectSequence != null && dampenEffectSequence.IsPlaying())
        {
            dampenEffectSequence.Kill();
        }

        dampenEffectSequence = DOTween.Sequence();
        // Size tweens to 0.8 over 10 seconds while Smooth starts at 6 seconds and runs for 4, so
        // both end together. The wait below matches that length before deactivating.
        dampenEffectSequence.Join(DOTween.To(() => darkenCornersEffect.Size, x => darkenCornersEffect.Size = x, 0.8f, 10f));
        dampenEffectSequence.Insert(6f, DOTween.To(() => darkenCornersEffect.Smooth, x => darkenCornersEffect.Smooth = x, 0, 4f));
        dampenEffectSequence.SetEase(Ease.InCubic).Play();
        yield return Timing.WaitForSeconds(10f);

        DeactivateBlinkSystem();
    }

    /// <summary>
    /// Takes 0.25 seconds from the hidden values that ActivateBlinkSystem set just before.
    /// </summary>
    private void FadeInEffect()
    {
        float fadeInDur = 0.25f;
        fadeInSequence = DOTween.Sequence();
        fadeInSequence.Join(DOTween.To(() => darkenCornersEffect.Size, x => darkenCornersEffect.Size = x, darkenSize, fadeInDur));
        fadeInSequence.Join(DOTween.To(() => darkenCornersEffect.Smooth, x => darkenCornersEffect.Smooth = x, darkenSmooth, fadeInDur));
    }

    private void ResetEffectStrength()
    {
        darkenCornersEffect.Size = darkenSize;
        darkenCornersEffect.Smooth = darkenSmooth;
    }

    private void CloseEyes()
    {
        eyesShut = true;
        Messenger.Broadcast(GameEvents.PLAYER_BLINKED);
        // Resetting here makes the next interval count from when the eyes reopen.
        blinkInterval.StopAndReset();
        blinkDuration.Start();
    }

    private void OpenEyes()
    {
        eyesShut = false;
        Messenger.Broadcast(GameEvents.PLAYER_OPENED_EYES);
        blinkDuration.StopAndReset();
        if (!blinkPausedExternally)
        {
            blinkInterval.Start();
        }
    }

    /// <summary>
    /// Resetting the blink duration keeps it from running while the key is held.
    /// StopManuallyBlinking restarts it, so the eyes stay shut for one blink duration after
    /// release.
    /// </summary>
    public void ManuallyBlink()
    {
        if (blinkSystemActive)
        {
            blinkIntent = true;
            blinkDuration.StopAndReset();
        }
    }

    public void StopManuallyBlinking()
    {
        if (blinkSystemActive)
        {
            blinkIntent = false;
            blinkDuration.Start();
        }
    }

    /// <summary>
    /// Only stops the interval; eyes that are already shut still reopen through UpdateBlink.
    /// </summary>
    public void PauseBlinking()
    {
        if (blinkSystemActive)
        {
            blinkInterval.StopAndReset();
            blinkPausedExternally = true;
        }
    }

    public void ResumeBlinking()
    {
        // Cleared even while inactive, so a pause that outlived the system cannot stop the
        // interval when it activates again.
        blinkPausedExternally = false;
        if (blinkSystemActive)
        {
            blinkInterval.Start();
        }
    }

    void OnInteractableScreenEnter(ZoomableObject screen)
    {
        PauseBlinking();
    }

    void OnInteractableScreenExit()
    {
        ResumeBlinking();
    }

    private void ActivateBlinkSystem()
    {
        if (!blinkSystemActive)
        {
            blinkSystemActive = true;
            blinkInterval.Start(true);
            Messenger.Broadcast(GameEvents.BlinkSystemActive);
            _blinkHeartbeatLoop.Play();
            darkenCornersEffect.enabled = true;
            darkenCornersEffect.Size = hiddenDarkenSize;
            darkenCornersEffect.Smooth = hiddenDarkenSmooth;
            FadeInEffect();
        }
    }

    private void DeactivateBlinkSystem()
    {
        if (blinkSystemActive)
        {
            blinkSystemActive = false;
            blinkInterval.StopAndReset();
            _blinkHeartbeatLoop.Stop(allowFadeout: true);
            darkenCornersEffect.enabled = false;

            // Eyes that are shut at deactivation are opened here, and listeners are told, because
            // UpdateBlink stops running once the system is inactive.
            if (eyesShut)
            {
                eyesShut = false;
                blinkDuration.StopAndReset();
                Messenger.Broadcast(GameEvents.PLAYER_OPENED_EYES);
            }

            blinkIntent = false;
            Messenger.Broadcast(GameEvents.BlinkSystemDisabled);
        }
    }
}
