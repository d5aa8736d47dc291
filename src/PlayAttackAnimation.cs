/*
 * Plays an attack clip through Animancer. The hit lands when the clip's animation event fires.
 * When the clip ends, the character fades back to idle and the task succeeds. While it runs, the
 * attacker can turn toward the target. An interrupted stop halts the clip and returns to idle.
 */
using UnityEngine;
using NodeCanvas.Framework;
using Animancer;
using GALRANIA.Animations;
using GALRANIA.Utils;
using GALRANIA.Audio;

public class PlayAttackAnimation : ActionTask
{
    public BBParameter<AnimancerComponent> animancerController;
    public BBParameter<SimpleEventReceiver> animationEventReceiver;
    public BBParameter<AnimationData> attackAnimation;
    public BBParameter<AnimationData> idleAnimation;
    public BBParameter<AttackingUnit> attacker;
    public BBParameter<IDamageReceiver> attackTarget;
    public BBParameter<Transform> attackPoint;
    public BBParameter<bool> lookAtTarget;

    public BBParameter<SoundEventData> attackSound;
    public BBParameter<GameObject> playSoundAt;

    AnimancerState animationState;

    protected override void OnExecute()
    {
        animationState = animancerController.value.Play(attackAnimation.value.clip);
        animationState.Speed = attackAnimation.value.speed;


        // Binds OnAttackEvent to this state through the event receiver. The clip's event, not
        // elapsed time, decides when damage and the sound happen.
        animationEventReceiver.value.onEvent.Set(animationState, OnAttackEvent);
        animationState.Events.OnEnd += OnAnimationEnd;
    }

    void OnAttackEvent(AnimationEvent animationEvent)
    {
        attacker.value.AttackTarget(attackPoint.value, attackTarget.value);

        if (attackSound.value != null)
        {
            attackSound.value.Play(playSoundAt.value);
        }
    }

    void OnAnimationEnd()
    {
        PlayIdleAnimation();
        EndAction(true);
    }

    protected override void OnUpdate()
    {
        if (lookAtTarget.value)
        {
            LookAtTarget();
        }
    }

    /// <summary>
    /// A normal finish has already played idle in OnAnimationEnd, so only an interruption does it
    /// here.
    /// </summary>
    protected override void OnStop(bool interrupted)
    {
        if (interrupted)
        {
            animationState.Stop();
            PlayIdleAnimation();
        }
    }

    void PlayIdleAnimation()
    {
        // Fades the idle clip in to full weight over 0.45 seconds.
        animancerController.value.Play(idleAnimation.value.clip).StartFade(1, 0.45f);
    }

    void LookAtTarget()
    {
        Transform myTransform = attacker.value.transform;
        Vector3 directionToTarget = attackTarget.value.receiverTransform.position - myTransform.position;
        // Zeroing the height difference keeps the turn horizontal, so the attacker never tilts
        // toward a higher or lower target.
        directionToTarget.y = 0f;

        Quaternion desiredRotation = Quaternion.LookRotation(directionToTarget, myTransform.up);

        // With a Lerp factor of 5 times deltaTime at 60 fps, each frame closes about 8% of the
        // remaining rotation, which eases into the facing.
        myTransform.rotation = Quaternion.Lerp(myTransform.rotation, desiredRotation, 5f * Time.deltaTime);

    }


}
