/*
 * Links a game object to the cue data and asks the shared music controller to play that cue under
 * the given ID, then succeeds.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.Audio;

namespace GALRANIA.ActionTasks
{
    public class PlayEventMusic : ActionTask
    {
        public BBParameter<MusicCueData> music;
        public BBParameter<string> musicID;
        public BBParameter<GameObject> gameObjectLink;

        protected override void OnExecute()
        {
            // Set before PlayCue so the controller receives the cue with its link already
            // attached.
            music.value.gameObjectLink = gameObjectLink.value;
            GameServices.musicController.PlayCue(musicID.value, music.value);
            EndAction(true);
        }
    }
}
