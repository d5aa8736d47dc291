/*
 * Forwards Unity's state-exit callback for an animator state to whatever delegate has been
 * assigned to onStateExit, if any.
 */
using UnityEngine;

public class AnimatorNotifier : StateMachineBehaviour {

	public delegate void OnAnimatorStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
	public OnAnimatorStateExit onStateExit;

	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (onStateExit!=null) {
			onStateExit (animator, stateInfo, layerIndex);
		}
	}

}
