/*
 * Plays a named state on the moving-unit animator when the action starts and stops that animator
 * when the action stops. It never ends on its own, so it runs until the graph stops it.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.AI;

namespace GALRANIA.ActionTasks
{
    public class AnimateMovement : ActionTask 
    {
        public BBParameter<MovingUnitAnimator> movingAnimator;
        public BBParameter<string> moveStateName;

        protected override void OnExecute()
        {
            movingAnimator.value.PlayState(moveStateName.value);
        }

        protected override void OnStop(bool interrupted)
        {
            movingAnimator.value.StopAnimating(true);
        }
    }
}
