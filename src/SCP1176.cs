/*
 * Lets the player turn a valve to take a consumable effect, up to four times across saves.
 * OnStreamableEnable hooks the click and loads the use count from the state store. OnClick checks
 * the shared 1176active flag and the count, then either runs _Activate or shows a warning.
 * _Activate locks clicking, spins the valve, records the use, applies the effect and spins the
 * valve back.
 */
using GALRANIA.Animations;
using GALRANIA.Audio;
using GALRANIA.Streaming;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;
using DG.Tweening;

public class SCP1176 : SimpleStreamableObject
{
    [SerializeField]
    private Transform _valveTransform;
    [SerializeField]
    private ClickableObject _clickableObject;
    [SerializeField]
    private SingleAnimationPlayer _animationPlayer;
    [SerializeField]
    private SoundEventData _valveSound;
    [SerializeField]
    private SoundEventData _fluidSound;

    private CoroutineHandle activateCoroutine;
    private Tween valveRotation;

    [SerializeField]
    private ComplexConsumableReference complexEffect;

    /// <summary>
    /// Mirrors the 1176uses value in the state store; _Activate writes it back after each
    /// increment.
    /// </summary>
    private int numberOfUses = 0;

    private bool isActive()
    {
        if (GameServices.stateStore.GetBool("1176active").Get())
        {
            return true;
        }
        return false;
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        if (_clickableObject == null)
        {
            Debug.LogWarning("clickable is null");
        }
        _clickableObject.onClick += OnClick;

        numberOfUses = GameServices.stateStore.GetInt("1176uses").Get();
    }

    private void OnClick()
    {
        if (isActive() == false)
        {
            // Counts 0 to 3 allow a use, so any click after four uses only shows the refusal
            // message.
            if (numberOfUses < 4)
            {
                activateCoroutine = Timing.RunCoroutine(_Activate());
            }
            else
            {
                GameServices.ui.hud.messageDisplay.DisplayMessage(new GALRANIA.UI.GameInfoMessage("No way in hell.", "scp1176warning"));
                return;
            }
        }
        else
        {
            GameServices.ui.hud.messageDisplay.DisplayMessage(new GALRANIA.UI.GameInfoMessage("Any more would be a bad idea...", "scp1176warning"));
            return;
        }
    }

    /// <summary>
    /// The 2 s wait starts right after the 1 s forward spin begins, so the reverse spin starts
    /// about 1 s after the first ends. Clicking stays disabled until the reverse spin has been
    /// started.
    /// </summary>
    private IEnumerator<float> _Activate()
    {
        _clickableObject.DisableInteraction();
        valveRotation = _valveTransform.DOLocalRotate( new Vector3(0, 360f, 0), 1f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).OnComplete(() =>
        {
            _animationPlayer.Play();
            _fluidSound.Play();
        });
        _valveSound.Play();
        numberOfUses += 1;
        GameServices.stateStore.SetInt("1176uses", numberOfUses);
        
        Engine.player.playerComplexEffects.GetConsumableEffect(complexEffect).OnConsume();
        yield return Timing.WaitForSeconds(2f);
        valveRotation = _valveTransform.DOLocalRotate(new Vector3(0, -360f, 0), 1f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear);
        _valveSound.Play();
        _clickableObject.EnableInteraction();
    }
}
