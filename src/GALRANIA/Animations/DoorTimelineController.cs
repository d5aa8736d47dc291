/*
 * Moves a door between open and closed by playing one of two timeline directors, keeping the
 * current state in _isOpen. Open and Close animate and ignore repeated calls, while the
 * Immediately variants always jump to the end pose. Before either director runs, the other one is
 * stopped and disabled so only one timeline poses the door at a time.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace GALRANIA.Animations
{
    //You still need a Locked/Unlocked controller to actually enable or disable the object;
    public class DoorTimelineController : MonoBehaviour
    {
        [SerializeField] private bool _isOpen;
        [SerializeField] private PlayableDirector _openDirector;
        [SerializeField] private PlayableDirector _closeDirector;

        public void Open()
        {
            if (_isOpen)
            {
                return;
            }
        
            _isOpen = true;
        
            SetOpenDirector();
            _openDirector.Play();
        }

        public void Close()
        {
            if (!_isOpen)
            {
                return;
            }
        
            _isOpen = false;
        
            SetClosedDirector();
            _closeDirector.Play();
        }
    
        public void OpenImmediately()
        {
            SetOpenDirector();
            _openDirector.Play();
            _openDirector.Stop();
            // Setting the time to the duration and evaluating after the stop puts the door at the
            // timeline's final frame without animating it.
            _openDirector.time = _openDirector.duration;
            _openDirector.Evaluate();
            _isOpen = true;
        }

        public void CloseImmediately()
        {
            SetClosedDirector();
            _closeDirector.Play();
            _closeDirector.Stop();
            _closeDirector.time = _closeDirector.duration;
            _closeDirector.Evaluate();
            _isOpen = false;
        }

        void SetOpenDirector()
        {
            // Stopping and disabling the close timeline keeps it from posing the door while the
            // open timeline plays.
            _closeDirector.Stop();
            _closeDirector.enabled = false;
            _openDirector.enabled = true;
        }

        void SetClosedDirector()
        {
            _openDirector.Stop();
            _closeDirector.enabled = true;
            _openDirector.enabled = false;
        }
    }
}
