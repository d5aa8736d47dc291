/*
 * Drives the argon box's control screen as a small state machine that mirrors an ArgonBox. When
 * its chunk loads it subscribes to the box's canister, pressurization and pressure events, then
 * maps the box's current state onto a screen state. Each event handler sets _currentState and
 * calls Render, which derives every popup, text and button from that one value. While
 * pressurizing, pressure updates widen a fill mask. The pressurize and unlock buttons forward to
 * the box, and the unlock path also silences the beep and flasher that Render started.
 */
using GALRANIA.Audio;
using GALRANIA.Streaming;
using UnityEngine;

namespace GALRANIA.Dynamics
{


    public class ArgonScreen : MonoBehaviour, IStreamableDependent
    {

        [SerializeField] private GameObject _popupBg;
        [SerializeField] private GameObject _warningPopup;
        [SerializeField] private GameObject _startPurgePopup;
        /// <summary>
        /// Full width of the fill bar in sizeDelta x units; pressure values are multiplied by it.
        /// </summary>
        private float maxPressureFill = 219.06f;
        [SerializeField] private RectTransform _fillMask;
        [SerializeField] private GameObject _purgingText;
        [SerializeField] private GameObject _pressurizingText;
        [SerializeField] private GameObject _completeText;
        [SerializeField] private GameObject _lockedButton;
        [SerializeField] private GameObject _unlockButton;
        [SerializeField] private ButtonFlasher _unlockButtonFlasher;
        [SerializeField] private SoundEventData _screenBeepSound;

        [SerializeField] private ArgonScreenState _currentState;
        [SerializeField] private ArgonBox _argonBox;

        public void Render()
        {
            // The dark popup background shows both before a canister is inserted and while waiting
            // for the pressurize press.
            bool isInactive = (_currentState == ArgonScreenState._init || _currentState == ArgonScreenState.Ready);
            _popupBg.SetActive(isInactive);
            _warningPopup.SetActive(_currentState == ArgonScreenState.Replace);
            _startPurgePopup.SetActive(_currentState == ArgonScreenState.Ready);
            // Complete shows a full bar and every other state zeroes it, so pressurizing always
            // starts from zero width and grows through OnPressureChange.
            _fillMask.sizeDelta = (_currentState == ArgonScreenState.Complete) ? new Vector2(maxPressureFill, 0f) : new Vector2(0f, 0f);
            _purgingText.SetActive(_currentState == ArgonScreenState.Purging);
            _pressurizingText.SetActive(_currentState == ArgonScreenState.Pressurizing);
            _completeText.SetActive(_currentState == ArgonScreenState.Complete);
            _lockedButton.SetActive(_currentState != ArgonScreenState.Complete);
            _unlockButton.SetActive(_currentState == ArgonScreenState.Complete);

            // Beeping and flashing only start while the box is still Pressurized; loading with the
            // box already Unlocked or Open shows Complete silently.
            if (_currentState == ArgonScreenState.Complete && _argonBox.currentState == ArgonBoxState.Pressurized)
            {
                _screenBeepSound.Play(null, true);
                _unlockButtonFlasher.FlashLooping();
            }
        }

        public void OnPressurizeButton()
        {
            _argonBox.TryToPressurize();
        }

        public void OnChunkLoaded()
        {
            _argonBox.onArgonCanisterInserted += OnArgonCanInserted;
            _argonBox.onPressurizationBegin += OnPressurizationBegin;
            _argonBox.onPressurizationEnd += OnPressurizationEnd;
            _argonBox.onPressureChange += OnPressureChange;

            // Any other box state leaves the serialized _currentState as it is and does not call
            // Render.
            switch (_argonBox.currentState)
            {
                case ArgonBoxState.ReadyToPressurize:
                    SetState(ArgonScreenState.Ready);
                    break;
                case ArgonBoxState.Pressurized:
                case ArgonBoxState.Unlocked:
                case ArgonBoxState.Open:
                    SetState(ArgonScreenState.Complete);
                    break;
                default:
                    break;
            }
        }
        private void OnArgonCanInserted()
        {
            _currentState = ArgonScreenState.Ready;
            Render();
        }
        private void OnPressurizationBegin()
        {
            _currentState = ArgonScreenState.Pressurizing;
            Render();
        }

        private void OnPressurizationEnd()
        {
            _currentState = ArgonScreenState.Complete;
            Render();
        }

        /// <summary>
        /// The flasher and beep are stopped after asking the box to unlock, whatever TryToUnlock
        /// does.
        /// </summary>
        public void OnUnlockButton()
        {
            _argonBox.TryToUnlock();
            _unlockButtonFlasher.StopFlashing();
            _screenBeepSound.Stop(true);
        }

        private void OnPressureChange(float currentPressure)
        {
            // Pressure is ignored outside Pressurizing, so it cannot overwrite the full bar set by
            // Complete. For example, a pressure of 0.5 gives a width of 109.53.
            if (_currentState == ArgonScreenState.Pressurizing)
            {
                _fillMask.sizeDelta = new Vector2(maxPressureFill * currentPressure, 0);
            }
        }

        private void SetState(ArgonScreenState state)
        {
            _currentState = state;
            Render();
        }
    }
}
