/*
 * Asks the shared music controller to stop the cue registered under the given ID, then ends the
 * action as a success.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ActionTasks
{
    public class ClearEventMusic : ActionTask
    {
        public BBParameter<string> musicID;

        protected override void OnExecute()
        {
            GameServices.musicController.StopCue(musicID.value);
            EndAction(true);
        }
    }
}
