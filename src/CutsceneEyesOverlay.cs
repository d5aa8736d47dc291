/*
 * Plays a waking-up effect by fading an overlay image's alpha through several steps, then resets
 * the overlay and invokes the caller's callback. WakeUp sets isWakingUp and starts the sequence;
 * each tween step is awaited before the next one starts.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using MEC;

public class CutsceneEyesOverlay : MonoBehaviour
{
    [SerializeField] private Image _overlayImage;

    public bool isWakingUp { get; private set; }

    float firstOpen = 2.5f;

    float finalOpen = 2.5f;

    float closeAfterOption = 0.75f;

    float waitShut = 1.95f;

    public void WakeUp(Action onPlayerWakeup)
    {
        isWakingUp = true;
        _overlayImage.enabled = true;

        Timing.RunCoroutine(_WakeUp(onPlayerWakeup));
    }

    /// <summary>
    /// Half opens to 0.6 alpha over 2.5 s, shuts over 0.75 s, stays shut 1.95 s, then opens over
    /// 2.5 s.
    /// </summary>
    IEnumerator<float> _WakeUp(Action onPlayerWakeup)
    {
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(_TweenEyes(0.60f, firstOpen)));

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(_TweenEyes(1f, closeAfterOption)));

        yield return Timing.WaitForSeconds(waitShut);

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(_TweenEyes(0, finalOpen)));

        Timing.RunCoroutine(_FullyOpenEyes(onPlayerWakeup));
    }

    IEnumerator<float> _TweenEyes(float targetAlpha, float time)
    {
        yield return Timing.WaitUntilDone(DOTween.ToAlpha(() => _overlayImage.color, x => _overlayImage.color = x, targetAlpha, time).WaitForCompletion(true));
    }

    /// <summary>
    /// With the default timings the callback fires about 2.5 + 0.75 + 1.95 + 2.5 + 1.0 = 8.7
    /// seconds after WakeUp.
    /// </summary>
    IEnumerator<float> _FullyOpenEyes(Action onPlayerWakeup)
    {
        yield return Timing.WaitForSeconds(1.0f);
        ResetOverlay();
        isWakingUp = false;
        onPlayerWakeup();
    }

    /// <summary>
    /// Restoring alpha to 1 while disabling the image leaves the overlay fully opaque, so the next
    /// WakeUp starts from closed eyes.
    /// </summary>
    private void ResetOverlay()
    {
        _overlayImage.enabled = false;

        Color color = _overlayImage.color;
        color.a = 1;

        _overlayImage.color = color;
    }
}
