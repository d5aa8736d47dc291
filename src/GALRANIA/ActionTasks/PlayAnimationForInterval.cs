/*
 * Plays an Animancer clip at the data's speed and keeps the action running for a random time
 * between minTime and maxTime. It then ends with the configured status, and nothing here stops the
 * clip when the action ends.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using Animancer;
using GALRANIA.Animations;
using GALRANIA.Utils;
using PlayerInput = Rewired.Player;

namespace GALRANIA.ActionTasks
{
    [Category("Animation (Animancer)")]
    public class PlayAnimationForInterval : ActionTask
    {
        public BBParameter<AnimancerComponent> animancerController;
        public BBParameter<AnimationData> animation;
        
        public BBParameter<float> minTime = 1f;
        public BBParameter<float> maxTime = 2f;
        /// <summary>
        /// Any value other than Success makes the action report failure.
        /// </summary>
        public CompactStatus finishStatus = CompactStatus.Success;

        private float waitTime;
        
        protected override string info { get { return string.Format("Play animation between {0} and {1} sec.", minTime, maxTime); } }

        protected override void OnExecute()
        {
            // Drawn once per run, so min 1 and max 2 might give 1.37 seconds; either bound can
            // come up.
            waitTime = Random.Range(minTime.value, maxTime.value);
            
            var state = animancerController.value.Play(animation.value.clip);
            state.Speed = animation.value.speed;
        }

        protected override void OnUpdate()
        {
            // elapsedTime counts from the start of this run, so the wait starts over on each
            // execution.
            if (elapsedTime >= waitTime)
            {
                EndAction(finishStatus == CompactStatus.Success);
            }
        }
    }
}
