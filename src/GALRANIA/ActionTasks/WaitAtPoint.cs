/*
 * Plays an idle clip with a cross-fade at the clip's configured speed, then succeeds once the
 * task's elapsed time reaches waitTime. The animation is not stopped when the task finishes.
 */
using UnityEngine;

using Animancer;

using NodeCanvas.Framework;

using ParadoxNotion.Design;
using ParadoxNotion;
using GALRANIA.Animations;

namespace GALRANIA.ActionTasks
{
	[Category("Time")]
	public class WaitAtPoint : ActionTask 
	{

        public BBParameter<float> waitTime = 1f;

        [BlackboardOnly] public BBParameter<AnimancerComponent> animancerController;

        [Tooltip("The animation to play while idle")]
        [BlackboardOnly] public BBParameter<AnimationData> idleAnimation;
        [BlackboardOnly] public BBParameter<float> crossFadeDuration;

        protected override void OnExecute()
		{
            var anim = this.animancerController.value.Play(this.idleAnimation.value.clip, this.crossFadeDuration.value);

            anim.Speed = this.idleAnimation.value.speed;
        }

        protected override void OnUpdate()
		{
            // elapsedTime comes from the task framework. A waitTime of zero or less succeeds on
            // the first update.
            if(this.elapsedTime >= this.waitTime.value)
			{
                EndAction(true);
			}
		}
	}
}
