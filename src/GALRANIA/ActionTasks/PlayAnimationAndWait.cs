/*
 * Plays an AnimationData clip through Animancer at the clip's configured speed, and succeeds when
 * the end event of the returned state fires. The handler is attached to that state's end events
 * each time the task executes.
 */
using Animancer;
using GALRANIA.Messages;

using NodeCanvas.Framework;
using GALRANIA.Animations;

namespace GALRANIA.ActionTasks
{
	public class PlayAnimationAndWait : ActionTask 
	{
        public BBParameter<AnimancerComponent> animancerController;
        public BBParameter<AnimationData> animation;

        protected override void OnExecute()
		{
            var state = this.animancerController.value.Play(this.animation.value.clip);

            state.Speed = this.animation.value.speed;

            state.Events.OnEnd += this.OnEnd;
		}

        private void OnEnd()
		{
            EndAction(true);
		}
	}
}
