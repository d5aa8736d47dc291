/*
 * Plays the assigned sound event each time the assigned button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using GALRANIA.Audio;

namespace GALRANIA.UI
{
    public class ButtonSound : MonoBehaviour
    {
        [SerializeField]
        private Button _button;

        [SerializeField]
        private SoundEventData _buttonSound;

        void OnEnable()
        {
            if (_button == null)
            {
                Debug.LogError("ButtonSound: Error, button is null");
            }
            // The listener is added on enable and removed on disable, so repeated enable cycles
            // don't stack duplicate calls.
            _button.onClick.AddListener(PlaySound);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(PlaySound);
        }

        private void PlaySound()
        {
            _buttonSound.Play(null, true, null);
        }
    }
}
