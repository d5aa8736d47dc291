/*
 * Plays a spawn clip and succeeds when it finishes. When startRenderingLate is set, the listed
 * renderers are switched off at the start. They come back on once the clip's time reaches
 * enableRenderingAtTime, so the entity appears partway through the animation.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;
using Animancer;
using GALRANIA.Animations;

public class SpawnWithAnimation : ActionTask
{
    public BBParameter<AnimationData> spawnAnimationParameter;
    public BBParameter<AnimancerComponent> animancerControllerParameter;

    public BBParameter<bool> startRenderingLate;
    public BBParameter<float> enableRenderingAtTime;
    public BBParameter<List<Renderer>> renderersToEnable;

    AnimancerState playingState;
    /// <summary>
    /// Ensures EnableRenderers runs only once per execution rather than every later frame.
    /// </summary>
    bool renderersEnabled = false;


    protected override void OnExecute()
    {
        playingState = animancerControllerParameter.value.Play(spawnAnimationParameter.value.clip);

        // Checked before Speed is set on the state.
        if (playingState == null)
        {
            Debug.LogError("SpawnWithAnimation: Error, AnimancerState is null");
            EndAction(false);
            return;
        }
        playingState.Speed = spawnAnimationParameter.value.speed;

        if (startRenderingLate.value)
        {
            DisableRenderers();
            renderersEnabled = false;
        }

        playingState.Events.OnEnd += OnAnimationEnd;
    }

    protected override void OnUpdate()
    {
        // playingState.Time counts seconds on the state. With enableRenderingAtTime at 0.3, the
        // renderers appear on the first update at or after 0.3 s. If startRenderingLate is off,
        // nothing here runs.
        if (startRenderingLate.value && playingState != null && !renderersEnabled && playingState.Time >= enableRenderingAtTime.value)
        {
            EnableRenderers();
            renderersEnabled = true;
        }
    }

    void DisableRenderers()
    {
        for (int i = 0; i < renderersToEnable.value.Count; i++)
        {
            renderersToEnable.value[i].enabled = false;
        }
    }

    void EnableRenderers()
    {
        for (int i = 0; i < renderersToEnable.value.Count; i++)
        {
            renderersToEnable.value[i].enabled = true;
        }
    }

    void OnAnimationEnd()
    {
        EndAction(true);
    }
}
