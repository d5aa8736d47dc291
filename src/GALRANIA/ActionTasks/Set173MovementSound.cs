using System.Collections.Generic;
using UnityEngine;
using MEC;

using Pathfinding;

using NodeCanvas.Framework;

using ParadoxNotion.Design;
using GALRANIA.Audio;


namespace GALRANIA.ActionTasks
{
	/// <summary>
	/// Plays the 173 movement sound while SCP173Lerp moves, and stops it delayBeforeStop seconds
	/// after movement ends.
	/// </summary>
	[Category("SCP/SCP173")]
	public class Set173MovementSound : ActionTask 
	{
        [BlackboardOnly] public BBParameter<SCP173Lerp> pathfinder;
        [BlackboardOnly] public BBParameter<SoundEventData> moveSound;
        [BlackboardOnly] public BBParameter<GameObject> moveSoundSource;
        [BlackboardOnly] public BBParameter<float> delayBeforeStop;

        private CoroutineHandle stopRoutine;

        protected override void OnExecute()
		{
            this.pathfinder.value.onMoveBegin += this.OnMoveBegin;
            this.pathfinder.value.onMoveEnd += this.OnMoveEnd;
            this.pathfinder.value.onMoveUpdate += this.OnMoveUpdate;

        }

        protected override void OnStop(bool interrupted)
        {
            this.pathfinder.value.onMoveBegin -= this.OnMoveBegin;
            this.pathfinder.value.onMoveEnd -= this.OnMoveEnd;
            this.pathfinder.value.onMoveUpdate -= this.OnMoveUpdate;

            // Kills any pending delayed stop before the sound is stopped directly.
            stopRoutine.IsRunning = false;

            this.moveSound.value.Stop();
        }

        private void OnMoveBegin()
		{

            // onMoveBegin may be raised repeatedly while onMoveEnd is always raised eventually,
            // so ignore it if the sound is already playing to stop it from being started repeatedly.
            if(!this.moveSound.value.IsPlaying())
            {
                this.moveSound.value.Play(this.moveSoundSource.value);
            }
            // Cancels a delayed stop from a previous move end so the sound keeps playing across
            // back-to-back moves.
            stopRoutine.IsRunning = false;


        }

        private void OnMoveEnd()
		{
            // the CO singleton option stops the previous one if we call it multiple times
            stopRoutine = Timing.RunCoroutineSingleton(this._StopSoundWithDelay(), stopRoutine, SingletonBehavior.Overwrite);
        }

        private void OnMoveUpdate(float distance, Vector3 beforeMove, Vector3 afterMove)
		{

		}

        /// <summary>
        /// MEC coroutine that waits delayBeforeStop seconds, then stops the movement sound.
        /// </summary>
        private IEnumerator<float> _StopSoundWithDelay()
		{
            yield return Timing.WaitForSeconds(delayBeforeStop.value);

            this.moveSound.value.Stop();
		}


	}
}
