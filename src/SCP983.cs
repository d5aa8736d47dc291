/*
 * Runs a one-time scripted event in which a monkey backflips and sings verses while the screen
 * darkens. From the third verse on, the player must click it during a short window to get candy;
 * otherwise the player is killed after the last verse. A saved state flag decides at start whether
 * the event is armed. Approaching the trigger starts _DoSequence, and OnVerseStart and OnVerseEnd
 * advance verseCount. Eating the candy undoes the visual effects, releases the player and sets the
 * flag.
 */
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using GALRANIA.UI;
using GALRANIA.Utils;
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;
using static MEC.Timing;

public class SCP983 : SimpleStreamableObject
{
    [SerializeField] private int maxVerses = 5;
    /// <summary>
    /// Key in the state store; once it is true, the event stays disabled on later loads.
    /// </summary>
    string STATE_FLAG = "983done";

    [SerializeField] private EventTrigger _notifier;
    [SerializeField] private ClickableObject _clickable;
    [SerializeField] private AnimationClip _backflip;
    [SerializeField] private AnimationClip _songLoop;
    [SerializeField] private AnimationClip _produceCandy;
    [SerializeField] private ItemReference regularCandy;
    [SerializeField] private ItemReference specialCandy;
    [SerializeField] private Transform produceCandyHere;
    [SerializeField] private Animancer.AnimancerComponent _animancerComponent;
    [SerializeField] private SoundEventData _backflipSound;
    [SerializeField] private SoundEventData _normalVerse;
    [SerializeField] private SoundEventData _distortedVerse1;
    [SerializeField] private SoundEventData _distortedVerse2;
    [SerializeField] private MusicCueData[] _cues;
    [SerializeField] private SoundEventData _humming;
    [SerializeField, Tooltip("Block the player while the event is playing")]
    private BoxCollider _blockPlayerCollider;

    [SerializeField] private DisplayMessageOnCollider _detectPlayerLeavingTrigger;
    [SerializeField] private Light _spookyLight;

    private bool isSinging;
    private bool songComplete;
    private int verseCount;
    /// <summary>
    /// Length of one song loop, used as the duration of a verse for tweens and for the click
    /// window.
    /// </summary>
    private float verseLength;

    [SerializeField] private AttackerData _attackData;

    private GameObject playerCameraObject { get { return Engine.player.PlayerCamera.gameObject; } }
    private CoroutineHandle _verseRoutine;

    private CameraFilterPack_Colors_DarkColor _darkenScreenEffect;
    Tween darkenTween;

    private CameraFilterPack_TV_WideScreenCircle darkenCornersEffect;
    private AudioChorusFilter _chorusFilter;
    Tween cornerDarkenTween;

    bool eventEnabled;
    bool playerSangAlong;
    private Animancer.AnimancerState backflipState;

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        verseLength = _songLoop.length;
        RunCoroutine(_OnStart());
    }

    IEnumerator<float> _OnStart()
    {
        // Waits one frame before resetting the light and blocker and reading the saved flag.
        yield return float.NegativeInfinity;
        _spookyLight.enabled = false;
        DisablePlayerBlocker();
        if (GameServices.stateStore.GetBool(STATE_FLAG).Get()) {
            Disable983Event();
        } else {
            Enable983Event();
        }
        
    }

    void EnablePlayerBlocker()
    {
        _blockPlayerCollider.enabled = true;
        _detectPlayerLeavingTrigger.Enable();
    }

    void DisablePlayerBlocker()
    {
        _blockPlayerCollider.enabled = false;
        _detectPlayerLeavingTrigger.Disable();
    }

    /// <summary>
    /// isSinging and songComplete keep the sequence from starting a second time.
    /// </summary>
    void OnPlayerApproach(Collider coll)
    {
        if (!isSinging && !songComplete)
        {
            RunCoroutine(_DoSequence());
        }
    }

    void Enable983Event()
    {
        // Clicking stays off until the third verse; the handler is subscribed now so that
        // OnVerseStart only has to enable interaction.
        _clickable.DisableInteraction();
        _clickable.onClick += OnPlayerInteraction;
        _notifier.onEnterTrigger += OnPlayerApproach;
        eventEnabled = true;
    }

    void Disable983Event()
    {
        _clickable.DisableInteraction();
        eventEnabled = false;
    }

    void OnPlayerInteraction()
    {
        isSinging = false;
        // The click ends the song: the next OnVerseEnd produces candy instead of advancing or
        // killing.
        songComplete = true;
        _clickable.DisableInteraction();
        playerSangAlong = true;
        _humming.SetParameter("singing", 1);
    }

    /// <summary>
    /// Starts the event: blocks the player, plays the backflip sound and first music cue, sets
    /// verseCount to 1 and announces the sequence. After 0.26 seconds it plays the backflip
    /// animation, whose end switches to the song loop.
    /// </summary>
    IEnumerator<float> _DoSequence()
    {
        this.EnablePlayerBlocker();
        
        this._backflipSound.Play();
        GameServices.musicController.PlayCue("983cues", _cues[0]);
        isSinging = true;
        this.verseCount = 1;
        
        Messenger.Broadcast(GameEvents.EventSequenceBegin);
        yield return Timing.WaitForSeconds(0.26f);
        backflipState = _animancerComponent.Play(_backflip);
        backflipState.Events.OnEnd += OnBackflipEnd;
        
        // Both camera filters are added to the player camera here and destroyed in OnCandyEaten
        // once they have faded out.
        _darkenScreenEffect  = playerCameraObject.AddComponent<CameraFilterPack_Colors_DarkColor>();
        _darkenScreenEffect.Alpha = 0f;
        
        darkenCornersEffect = playerCameraObject.AddComponent<CameraFilterPack_TV_WideScreenCircle>();
        darkenCornersEffect.Size = 1f;
        darkenCornersEffect.Smooth = 0.01f;
        // Softens the corner mask edge from 0.01 to 0.4 over 3 seconds; OnVerseStart completes
        // this tween before starting its own.
        cornerDarkenTween = DOTween.To(() => darkenCornersEffect.Smooth, x => darkenCornersEffect.Smooth = x, 0.4f, 3f);
    }

    void OnBackflipEnd()
    {
        backflipState.Events.OnEnd -= OnBackflipEnd;
        _animancerComponent.Play(_songLoop);
    }

    void OnVerseStart()
    {
        // Beyond maxVerses nothing runs, so the cue index below stays in range.
        if (this.verseCount > maxVerses)
        {
            Debug.LogError("SCP983: Error, trying to do more than max # of verses");
            return;
        }

        Debug.Log("At start, verse count: " + verseCount);
        // On verse 2 the light fades in from 0 to its configured intensity over two and a half
        // verses.
        if (this.verseCount == 2)
        {
            var intensity = _spookyLight.intensity;
            _spookyLight.intensity = 0f;
            _spookyLight.enabled = true;
            DOTween.To(() => _spookyLight.intensity, x => _spookyLight.intensity = x, intensity, verseLength * 2.5f).SetEase(Ease.InCubic);
        }

        // From verse 3 on, each verse opens a click window of half a verse and starts the humming;
        // with an 8 second loop, the player has 4 seconds.
        if (this.verseCount >= 3)
        {
            _clickable.EnableInteraction();
            RunCoroutine(_ConstrainInteractionTime(this.verseLength / 2f));
            _humming.Play();
        }

        // Completing snaps the previous darken tween to its end value, so each verse starts from
        // the last target.
        if (darkenTween != null)
        {
            darkenTween.Complete();
        }
        
        // With maxVerses 5, verse 1 targets alpha 0.6, verse 3 targets 1.2 and verse 5 targets
        // 1.8.
        float targetBloom = ((verseCount + 1) * 1.5f) / this.maxVerses;
        Debug.Log("Trying to darken to: " + targetBloom);
        darkenTween = DOTween.To(() => _darkenScreenEffect.Alpha,
            x => _darkenScreenEffect.Alpha = x,
            targetBloom,
            verseLength);

        if (cornerDarkenTween != null)
        {
            cornerDarkenTween.Complete();
        }
        // With maxVerses 5, the corner mask shrinks from 0.72 on verse 1 to 0.4 on verse 5.
        float targetSize = 0.8f - (0.4f/this.maxVerses)*verseCount;
        cornerDarkenTween = DOTween.To(() => darkenCornersEffect.Size, x => darkenCornersEffect.Size = x, targetSize, verseLength);
        
        // Verse 1 plays the normal verse, verses 2 and 3 the first distorted one, and later verses
        // the second.
        if (this.verseCount < 2)
        {
            this._normalVerse.Play();
        }
        else if (this.verseCount < 4)
        {
            this._distortedVerse1.Play();
        }
        else
        {
            this._distortedVerse2.Play();
        }
        
        if (this.verseCount > 1)
        {
            // Cue 0 was played at the start, so verse n plays cue n-1; _cues needs at least
            // maxVerses entries.
            GameServices.musicController.PlayCue("983cues", _cues[verseCount - 1]);
        }
        
        PlayMessage(verseCount);
    }

    IEnumerator<float> _ConstrainInteractionTime(float time)
    {
        yield return Timing.WaitForSeconds(time);
        _clickable.DisableInteraction();
    }

    /// <summary>
    /// Decides after each verse: a click during the song yields candy, reaching maxVerses without a
    /// click kills the player, and otherwise the count moves on to the next verse.
    /// </summary>
    void OnVerseEnd()
    {
        if (this.songComplete)
        {
            ProduceCandy();
            return;
        }

        if (this.verseCount >= this.maxVerses)
        {
            KillPlayer();
            return;
        }

        this.verseCount++;
    }

    void KillPlayer()
    {
        // Kills through the player's InstaKill with this event's attacker data, then stops the
        // animation.
        Engine.player.InstaKill(this._attackData);
        this._animancerComponent.Stop();
    }

    void ProduceCandy()
    {
        _animancerComponent.Play(_produceCandy);
        // Listens for the candy being eaten; OnCandyEaten removes this listener.
        Messenger.AddListener(SCPEvents.scp983candyEaten, OnCandyEaten);
        GameObject createdCandy;
        // A click during verse 5 (verseCount above 4) earns the special candy; an earlier click
        // gives the regular one.
        if (this.verseCount > 4)
        {
            createdCandy = GameServices.pickupFactory.CreateInstance(specialCandy, true);
        }
        else
        {
            createdCandy = GameServices.pickupFactory.CreateInstance(regularCandy, true);
        }

        createdCandy.transform.position = this.produceCandyHere.position;

        // Completes the darkening so the screen holds its full effect while the candy waits.
        if (darkenTween != null)
        {
            darkenTween.Complete();
        }
        
        if (cornerDarkenTween != null)
        {
            cornerDarkenTween.Complete();
        }
        
        // Changes the text shown when the player tries to leave, since the blocker stays on until
        // the candy is eaten.
        _detectPlayerLeavingTrigger.UpdateMessage("That candy looks so enticing...");
    }

    void OnCandyEaten()
    {
        // Frees the player, then fades the corners open to 1 and the alpha to 0 over 5 seconds,
        // destroying each filter when its fade ends; the light fades out over 3 seconds and is
        // then disabled.
        DisablePlayerBlocker();
        //bring back to normal
        DOTween.To(() => darkenCornersEffect.Size, x => darkenCornersEffect.Size = x, 1f, 5f).OnComplete(
        () =>
        {
            Destroy(darkenCornersEffect);
        });

        DOTween.To(() => _darkenScreenEffect.Alpha, x => _darkenScreenEffect.Alpha = x, 0f, 5f).OnComplete(() =>
        {
            Destroy(_darkenScreenEffect);
        });
        
        DOTween.To(() => _spookyLight.intensity, x => _spookyLight.intensity = x, 0f, 3f).OnComplete(() =>
        {
            _spookyLight.enabled = false;
        });

        Messenger.RemoveListener(SCPEvents.scp983candyEaten, OnCandyEaten);
        Messenger.Broadcast(GameEvents.EventSequenceEnd);
        // With the flag set, _OnStart disables the event on later loads.
        GameServices.stateStore.SetBool(STATE_FLAG, true);
    }

    /// <summary>
    /// Shows a HUD message only on verses 2, 4 and 5; other verses show nothing.
    /// </summary>
    void PlayMessage(int verseNumber)
    {
        var sound = "monkeyMessage";
        if (verseNumber == 2)
        {
            GameServices.ui.hud.messageDisplay.DisplayMessage(new GameInfoMessage("You feel the urge to hum along with the monkey's song...", sound));
            return;
        }
        if (verseNumber == 4)
        {
            GameServices.ui.hud.messageDisplay.DisplayMessage(new GameInfoMessage("Did you always feel this old?", sound));
            return;
        }
        if (verseNumber == 5)
        {
            GameServices.ui.hud.messageDisplay.DisplayMessage(new GameInfoMessage("So...cold...", sound));
            return;
        }
    }
}
