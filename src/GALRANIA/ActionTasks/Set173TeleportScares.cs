using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

using Pathfinding;

using NodeCanvas.Framework;

using ParadoxNotion.Design;
using GALRANIA.Audio;
using GALRANIA.LookObjects;

namespace GALRANIA.ActionTasks
{
    /// <summary>
    /// Plays the "173scare" music cue when 173 is spotted after a completed move. The distance of
    /// that move is passed as an FMOD parameter.
    /// </summary>
    [Category("SCP/SCP173")]
    public class Set173TeleportScares : ActionTask
    {
        [BlackboardOnly] public BBParameter<SCP173Lerp> pathfinder;
        [BlackboardOnly] public BBParameter<LookObject> lookObject;

        [BlackboardOnly] public BBParameter<MusicCueData> scareCue;
        [BlackboardOnly] public BBParameter<GameObject> cueGameObjectLink;
        [BlackboardOnly] public BBParameter<string> distanceParameter;

        private Vector3 lastPos;
        private Vector3 endPos;

        private float distanceTravelled;
        /// <summary>
        /// Arms the scare. It is set at move end and cleared once the cue plays, so each move gives
        /// at most one scare.
        /// </summary>
        bool hasMoved;

        private ParamRef param = new ParamRef();



        // Don't actually want to start checking the look objects until we begin moving (since thats when the target observes us), also wanna wait until the scare region gets cleared
        // also don't wanna check 9 times while vis checking on start and get 3x the scare, had to introduce some wonky logic all around to deal with this
        protected override void OnExecute()
        {
            this.pathfinder.value.onMoveBegin += this.OnMoveBegin;
            this.pathfinder.value.onMoveEnd += this.OnMoveEnd;
            this.pathfinder.value.onMoveUpdate += this.OnMoveUpdate;

            this.lookObject.value.onSpotted += this.OnSpotted;

            // The parameter name is set once per execute. Its value changes on every move end.
            param.Name = distanceParameter.value;

            this.lastPos = this.cueGameObjectLink.value.transform.position;
        }

        protected override void OnStop(bool interrupted)
        {
            this.pathfinder.value.onMoveBegin -= this.OnMoveBegin;
            this.pathfinder.value.onMoveEnd -= this.OnMoveEnd;
            this.pathfinder.value.onMoveUpdate -= this.OnMoveUpdate;

            this.lookObject.value.onSpotted -= this.OnSpotted;

            // Stops the cue under the same id that OnSpotted plays it with.
            GameServices.musicController.StopCue("173scare", true);
        }

        private void OnMoveBegin()
        {
            this.lastPos = this.cueGameObjectLink.value.transform.position;
        }

        private void OnMoveEnd()
        {
            this.endPos = this.cueGameObjectLink.value.transform.position;

            // Straight-line distance from the move's start to its end, not the path length.
            // Example: moving from (0,0,0) to (3,0,4) gives 5.
            this.distanceTravelled = (this.endPos - this.lastPos).magnitude;
            param.Value = distanceTravelled;

            this.hasMoved = true;

            // if already observed, immediately do the scare
            if(this.lookObject.value.IsObserved)
            {
                // Spotted events do not fire again while already observed, so the scare is
                // triggered directly here.
                this.OnSpotted(null);
            }
        }

        private void OnMoveUpdate(float distance, Vector3 beforeMove, Vector3 afterMove)
        {

        }

        private void OnSpotted(LookDetector observer)
        {
            if (this.hasMoved)
            {
                GameServices.musicController.PlayCue("173scare", this.scareCue.value, new List<ParamRef> { param }, this.cueGameObjectLink.value, true);
                this.hasMoved = false;
            }
        }
    }
}
