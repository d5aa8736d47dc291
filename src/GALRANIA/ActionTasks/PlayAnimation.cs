/*
 * Plays the clip through the Animancer component and sets that state's speed from the animation
 * data. The action never ends on its own, so it runs until stopped.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Animancer;
using GALRANIA.Animations;

namespace GALRANIA.ActionTasks
{
    [Category("Animation (Animancer)")]
    public class PlayAnimation : ActionTask
    {
        public BBParameter<AnimancerComponent> animancerController;
        public BBParameter<AnimationData> animation;

        protected override void OnExecute()
        {
            var state = animancerController.value.Play(animation.value.clip);
            state.Speed = animation.value.speed;
        }
    }
}
