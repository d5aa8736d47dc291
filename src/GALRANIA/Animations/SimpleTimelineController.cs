/*
 * Wraps a single timeline director with play, stop and jump-to-end controls, labelled for lookup
 * through controllerLabel. On enable it either plays the timeline or resets it to its first frame.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace GALRANIA.Animations
{
    public class SimpleTimelineController : MonoBehaviour
    {
        public string controllerLabel => _controllerLabel;

        [SerializeField] private PlayableDirector _director;
        [SerializeField] private bool _playOnEnable;
        [SerializeField] private string _controllerLabel;


        private void OnEnable()
        {
            if (_playOnEnable)
            {
                PlayState();
                return;
            }
            Stop();
        }

        public void PlayState()
        {
            _director.Play();
        }

        public void Stop(bool reset = true)
        {
            if (reset)
            {
                // With reset set, time goes to 0 before the stop, and Evaluate applies that frame
                // so the objects show their starting pose.
                _director.time = 0;
            }
        
            _director.Stop();
            _director.Evaluate();
        }
    
        public void CompleteInstantly()
        {
            _director.Stop();
            _director.time = _director.duration;
            _director.Evaluate();
        }
    }
}
