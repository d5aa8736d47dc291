using UnityEngine;
using GALRANIA.WorldGen;

namespace GALRANIA.Audio
{
    /// <summary>
    /// The Light Containment Zone's ambient music: it starts once the player is placed in the map
    /// and stops when the map unloads or the game is over.
    /// </summary>
    [System.Serializable]
    public class AmbientMusicControllerLCZ : SimpleMapService
    {
        [SerializeField]
        private MusicCueData _ambientMusic;

        const string MusicCue = "LCZAmbientMusic";

        public override void OnPlayerPlaced()
        {
            GameServices.musicController.PlayCue(MusicCue, _ambientMusic);
        }

        public override void OnMapUnload()
        {
            GameServices.musicController.StopCue(MusicCue);
        }

        public override void OnGameOver()
        {
            GameServices.musicController.StopCue(MusicCue);
        }
    }
}
