/*
 * A zoomable world-space UI screen with its own cursor. Zooming in points the canvas at the player
 * camera, shows the custom cursor and starts a late-update coroutine. Zooming out clears the
 * camera, kills that coroutine, hides the cursor and stops any click sound. In each unpaused frame
 * the coroutine maps the mouse into the canvas's local space, clamps it to the canvas rect and
 * moves the cursor there. It also plays a click sound once per press of the Interact button.
 */
using GALRANIA.Animations;
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Utils;
using DG.Tweening;
using MEC;
using Rewired.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GALRANIA.Interactables
{
    public class InteractableScreen : ZoomableObject
    {
        [SerializeField]
        private Canvas _screen;
        private RectTransform __screenTransform;
        private CoroutineHandle _updateRoutine;
        [SerializeField, Tooltip("The custom cursor element for this screen")]
        private Image _screenCursor;
        [SerializeField]
        private bool _hasCursorClickSound;
        [SerializeField]
        private SoundEventData _cursorClickSound;

        public bool isInteracting { get; private set; }

        /// <summary>
        /// The RectTransform is fetched on first use and cached after that.
        /// </summary>
        RectTransform screenTransform
        {
            get
            {
                if (__screenTransform == null)
                {
                    __screenTransform = _screen.GetComponent<RectTransform>();
                }
                return __screenTransform;
            }
        }

        public override void OnZoomBegin()
        {
            base.OnZoomBegin();
            OnScreenEnter();
        }

        public override void OnZoomEnd()
        {
            base.OnZoomEnd();
            OnScreenLeave();
        }

        private void OnScreenEnter()
        {
            // The canvas camera set here is the same one _Update passes when converting screen
            // points.
            _screen.worldCamera = Engine.player.PlayerCamera.camera;
            _updateRoutine = Timing.RunCoroutine(_Update(), Segment.LateUpdate);
            _screenCursor.enabled = true;
        }

        private void OnScreenLeave()
        {
            _screen.worldCamera = null;
            Timing.KillCoroutines(_updateRoutine);
            _screenCursor.enabled = false;
            if (_hasCursorClickSound)
                _cursorClickSound.Stop(true);
        }

        IEnumerator<float> _Update()
        {
            bool mouseClick = false;
            // Starting true means a button already held when zooming begins plays no sound until
            // it is released and pressed again.
            bool mouseClickPlayed = true;
            while (true)
            {
                if (!Engine.GamePaused)
                {
                    Vector2 clampedPoint = Vector2.zero;
                    // Converts the mouse's screen pixels into the canvas's local rect space
                    // through the assigned camera.
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(screenTransform, Input.mousePosition, _screen.worldCamera, out clampedPoint);
                    // For example, with a rect running from -400 to 400 on x, a mouse point that
                    // maps to x 520 is clamped to 400, so the cursor stays on the screen's edge.
                    if (clampedPoint.x > screenTransform.rect.xMax)
                    {
                        clampedPoint.x = screenTransform.rect.xMax;
                    }
                    else if (clampedPoint.x < screenTransform.rect.xMin)
                    {
                        clampedPoint.x = screenTransform.rect.xMin;
                    }

                    if (clampedPoint.y > screenTransform.rect.yMax)
                    {
                        clampedPoint.y = screenTransform.rect.yMax;
                    }
                    else if (clampedPoint.y < screenTransform.rect.yMin)
                    {
                        clampedPoint.y = screenTransform.rect.yMin;
                    }
                    _screenCursor.rectTransform.anchoredPosition = clampedPoint;
                    if (_hasCursorClickSound)
                    {
                        mouseClick = Engine.playerInput.rewiredPlayer.GetButton("Interact");
                        // The sound fires on the frame Interact goes down, and the latch resets
                        // only on a frame where it is up.
                        if (mouseClick && !mouseClickPlayed)
                        {
                            _cursorClickSound.Play();
                            mouseClickPlayed = true;
                        }
                        else if (!mouseClick && mouseClickPlayed)
                            mouseClickPlayed = false;
                    }
                }
                // Paused frames still yield. The loop runs until OnScreenLeave kills the
                // coroutine.
                yield return float.NegativeInfinity;
            }
        }

        public override void OnStreamableEnable(Streaming.IStreamableParent parent)
        {
            base.OnStreamableEnable(parent);
            // The cursor stays hidden until a zoom begins.
            _screenCursor.enabled = false;
        }
    }
}
