/*
 * Drives a lever-operated panel between closed and open. A lever click tweens the lever's local Y
 * toward the target position. When the tween finishes, the screen's emission texture is swapped,
 * _state is updated, the matching event fires and _animating is cleared, so clicks during the
 * tween are ignored. Without _canBeToggledMultipleTimes the lever is disabled after the first
 * opening, and a panel that is enabled while already open never registers the click handler.
 */
using GALRANIA.Animations;
using GALRANIA.Audio;
using GALRANIA.Interactables.Components;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using DG.Tweening;
using UnityEngine;

namespace GALRANIA.Interactables
{
    public class ControlPanel : SimpleStreamableObject
    {
        [SerializeField]
        private float _leverMoveDuration = 0.5f;

        [SerializeField]
        private Vector3 _closedPosition;
        [SerializeField]
        private Vector3 _openPosition;
        [SerializeField]
        private ActionDrivenClickable _lever;
        [SerializeField]
        private IndexedMaterial _screen;
        [SerializeField]
        private Texture2D _closedScreen;
        [SerializeField]
        private Texture2D _openScreen;
        [SerializeField]
        private ControlPanelState _state;
        [SerializeField, Tooltip("The lever can be toggled multiple times; otherwise, can just be opened from a closed state")]
        private bool _canBeToggledMultipleTimes;

        [SerializeField]
        private SoundEventData _activationSound;

        private bool _animating;

        /// <summary>
        /// Both events start as empty delegates, so OnOpen and OnClose can invoke them without null
        /// checks.
        /// </summary>
        public OnControlPanelToggled _onControlPanelOpened = delegate { };
        public OnControlPanelToggled _onControlPanelClosed = delegate { };

        private void OnLeverClicked()
        {
            // _animating is reset only by the tween's OnComplete callback.
            if (_animating)
                return;
            _animating = true;
            _activationSound.Stop(true);
            _activationSound.Play();
            if (_state == ControlPanelState.closed)
            {
                Open();
                // A one-way panel locks the lever as soon as the opening tween starts, before the
                // open state is reached.
                if (!_canBeToggledMultipleTimes)
                    _lever.DisableInteraction();
                return;
            }
            else
            {
                Close();
                return;
            }
        }

        private void Open()
        {
            // Only the Y of _openPosition is used; the X and Z values of both positions have no
            // effect.
            _lever.transform.DOLocalMoveY(_openPosition.y, _leverMoveDuration).OnComplete(OnOpen);
        }

        private void OnOpen()
        {
            SetOpenTexture();
            _state = ControlPanelState.open;
            _onControlPanelOpened();
            _animating = false;
        }

        private void Close()
        {
            _lever.transform.DOLocalMoveY(_closedPosition.y, _leverMoveDuration).OnComplete(OnClose);
        }

        private void OnClose()
        {
            SetClosedTexture();
            _state = ControlPanelState.closed;
            _onControlPanelClosed();
            _animating = false;
        }

        private void SetOpenTexture()
        {
            _screen.GetMaterial().SetTexture("_EmissionMap", _openScreen);
        }

        private void SetClosedTexture()
        {
            _screen.GetMaterial().SetTexture("_EmissionMap", _closedScreen);
        }

        public override void OnStreamableEnable(IStreamableParent parent)
        {
            // The handler is registered only while the panel can still change state; an open
            // one-way panel has its lever disabled instead. The screen texture is then set from
            // the serialized _state on every enable.
            if (_state == ControlPanelState.closed || _canBeToggledMultipleTimes)
            {
                _lever.Register(OnLeverClicked);
            }
            else
            {
                _lever.DisableInteraction();
            }
            if (_state == ControlPanelState.closed)
            {
                SetClosedTexture();
            }
            else
            {
                SetOpenTexture();
            }
        }
    }
}
