/*
 * Places a single interaction icon on a dedicated canvas, positioned where the player's
 * InteractionHandler reports its current target. It starts either at once, when a game is already
 * in progress, or when the player presses start. The canvas is only enabled while a target exists.
 */
using System.Collections.Generic;
using GALRANIA.Interactables;
using GALRANIA.Messages;
using MEC;
using UnityEngine;

namespace GALRANIA.UI {
    public class InteractableUI : MonoBehaviour {
        
        [SerializeField] private Canvas _thisCanvas;
        
        InteractionHandler interactionHandler;
        
        public RectTransform canvasRect;
        
        public GameObject interactIconPrefab;

        private InteractionIcon interactIcon;

        Vector2 angle;
        Vector2 pos;
        
        void Awake() {
            if (Engine.GameInProgress) {
                Initialize();
            }
            else {
                Messenger.AddListener(LoadEvents.PlayerPressedStart, Initialize);
            }
        }

        public void Initialize() {
            Timing.RunCoroutine(_Initialize());
        }

        IEnumerator<float> _Initialize() {
            // In MEC, yielding negative infinity waits one frame, so Engine.player is read a frame
            // after initialization is triggered.
            yield return float.NegativeInfinity;
            interactionHandler = Engine.player.interactionHandler;
            GameObject spawnedIcon = Instantiate(interactIconPrefab, Vector3.zero, Quaternion.identity, _thisCanvas.transform);
            interactIcon = spawnedIcon.GetComponent<InteractionIcon>();
        }

        void LateUpdate() {
            // The null check skips drawing until the delayed initialization has set the handler.
            if (Engine.GameInProgress && interactionHandler != null) {
                DrawInteractableIcons();
            }
        }

        void DrawInteractableIcons() {
            if (interactionHandler.hasTarget) {
                _thisCanvas.enabled = true;
                angle = interactionHandler.GetTargetInteractableIconAngle();
                // The angle is treated as a 0–1 fraction of the canvas size and shifted by half,
                // giving a position relative to the centre. For example, with a width of 1920 and
                // angle.x = 0.75: 1440 - 960 = 480.
                pos = new Vector2(angle.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f,
                    angle.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
                interactIcon.Display(pos, interactionHandler.GetInteractionIcon());
            }
            else {
                _thisCanvas.enabled = false;
            }
        }
    }
}
