/*
 * Holds the player's HUD canvases and their sub-displays and switches them in response to
 * messenger events: start pressed, player death, zooming onto an interactable screen, and the
 * blink system. OnEnable hides the main canvas if no game is running and announces itself with
 * HUDLoaded, so other systems can reach the displays through the exposed properties. The Graphy
 * FPS overlay is toggled through a coroutine that waits one frame.
 */
using System.Collections.Generic;
using UnityEngine;
using GALRANIA.Interactables;
using GALRANIA.Messages;
using MEC;
using Tayx.Graphy;

namespace GALRANIA.UI {
    public class PlayerHUD : MonoBehaviour {

        [SerializeField] private Canvas _thisCanvas;

        [SerializeField] private Canvas _hintCanvas;

        [SerializeField] private Transform _root;

        [SerializeField] private BlinkOverlay _blinkOverlay;

        [SerializeField] private ZoneTransition _zoneTransition;

        [SerializeField] private Canvas _debugCanvas;

        [SerializeField] private GraphyManager _graphyManager;

        [SerializeField] private MessageDisplay _messageDisplay;

        [SerializeField] private HintMessageDisplay _hintDisplay;

        [SerializeField] private ItemMessageDisplay _itemDisplay;

        [SerializeField] private InGameCrosshair _inGameCrosshair;

        [SerializeField] private BlinkBar _blinkBar;

        private bool lookingAtScreen;



        #region global

        private void OnEnable() {
            // Runs before the listeners are added, so the canvas is already hidden when no game is
            // in progress.
            InitializeCanvas();
            
            Messenger.AddListener(LoadEvents.PlayerPressedStart, OnPlayerPressedStart);
            Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);

            Messenger.AddListener<ZoomableObject>(GameEvents.OnInteractableZoomBegin, OnInteractableScreenEnter);
            Messenger.AddListener(GameEvents.OnInteractableZoomExitEnd, OnInteractableScreenExit);
            
            Messenger.AddListener(GameEvents.BlinkSystemActive, OnBlinkSystemActivate);
            Messenger.AddListener(GameEvents.BlinkSystemDisabled, OnBlinkSystemDisable);
            
            // Broadcast on every enable, so listeners may receive this HUD more than once.
            Messenger.Broadcast(UIEvents.HUDLoaded, this);

        }

        public BlinkOverlay blinkOverlay => _blinkOverlay;

        public ZoneTransition zoneTransition => _zoneTransition;

        public MessageDisplay messageDisplay => _messageDisplay;

        public HintMessageDisplay hintDisplay => _hintDisplay;

        public ItemMessageDisplay itemDisplay => _itemDisplay;
        
        public InGameCrosshair inGameCrosshair => _inGameCrosshair;

        private void OnDisable() {
            Messenger.RemoveListener(LoadEvents.PlayerPressedStart, OnPlayerPressedStart);
            Messenger.RemoveListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);
            Messenger.RemoveListener<ZoomableObject>(GameEvents.OnInteractableZoomBegin, OnInteractableScreenEnter);
            Messenger.RemoveListener(GameEvents.OnInteractableZoomExitEnd, OnInteractableScreenExit);
            Messenger.RemoveListener(GameEvents.BlinkSystemActive, OnBlinkSystemActivate);
            Messenger.RemoveListener(GameEvents.BlinkSystemDisabled, OnBlinkSystemDisable);
        }

        #endregion
        
        #region on game load

        private void InitializeCanvas() {
            // The canvas is only ever hidden here. Showing it is left to Show, which runs on start
            // or when called from elsewhere.
            if (!Engine.GameInProgress) {
                _thisCanvas.gameObject.SetActive(false);
            }
        }

        #endregion
        
        #region on game start

        private void OnPlayerPressedStart() {
            // For a new game with cutscenes enabled, the HUD stays hidden and the FPS counter is
            // switched off. In every other case, the HUD is shown with the debug overlay following
            // the settings.
            if (!GameServices.gameLoader.isNewGame || !GameServices.cutsceneManager.cutscenesEnabled) {
                Show();
            }
            else {
                ToggleFPSCounter(false);
            }
            // A duration of 0 hides the blink bar instantly in both branches.
            _blinkBar.HideBar(0f);
        }

        private void OnPlayerDeath(AttackerData attackerData) {
            Hide();
        }
        
        #endregion

        #region enable/disable
        public void Show(bool allowDebugCanvas = true) {
            _thisCanvas.gameObject.SetActive(true);
            // The hint canvas is shown and hidden together with the main canvas.
            _hintCanvas.gameObject.SetActive(true);

            // Passing false leaves the Graphy overlay in whatever state it is already in.
            if (allowDebugCanvas) {
                ShowDebugCanvas();
            }
        }

        public void Hide() {
            _thisCanvas.gameObject.SetActive(false);
            _hintCanvas.gameObject.SetActive(false);
            // Hide disables Graphy directly, without waiting a frame, unlike ToggleFPSCounter.
            _graphyManager.Disable();
        }

        #endregion
        
        #region fps counter

        public void ShowDebugCanvas() {
            ToggleFPSCounter(Engine.settings.generalSettings.fpsIsToggled);
        }

        public void ToggleFPSCounter(bool enabled) {
            Timing.RunCoroutine(_ToggleGraphy(enabled));
        }

        IEnumerator<float> _ToggleGraphy(bool enable) {
            yield return float.NegativeInfinity; //wait a frame for graphy manager to initialize itself

            // If Graphy has still not initialized after the one-frame wait, the request is dropped
            // rather than retried.
            if (!_graphyManager.initialized) {
                yield break;
            }
            
            if (enable) {
                Debug.Log("Enabling graphy");
                _graphyManager.Enable();
                // The detail level is read from settings each time the overlay is enabled.
                ToggleDebugInfo(Engine.settings.generalSettings.showDebugInfo);
            }
            else {
                Debug.Log("Disabling graphy");
                _graphyManager.Disable();
            }
        }

        public void ToggleDebugInfo(bool enabled) {
            // Calls made before Graphy has initialized do nothing.
            if (!_graphyManager.initialized) {
                return;
            }
            
            if (enabled) {
                // Detailed mode puts all three modules in full; otherwise only a basic FPS readout
                // remains and the other modules are turned off.
                _graphyManager.FpsModuleState = GraphyManager.ModuleState.FULL;
                _graphyManager.AdvancedModuleState = GraphyManager.ModuleState.FULL;
                _graphyManager.RamModuleState = GraphyManager.ModuleState.FULL;
            }
            else {
                _graphyManager.FpsModuleState = GraphyManager.ModuleState.BASIC;
                _graphyManager.AdvancedModuleState = GraphyManager.ModuleState.OFF;
                _graphyManager.RamModuleState = GraphyManager.ModuleState.OFF;
            }
        }
        
        #endregion
        
        #region blink overlay

        private void OnBlinkSystemActivate() {
            // Both blink transitions fade the bar over 0.5 seconds.
            _blinkBar.ShowBar(0.5f);
        }

        private void OnBlinkSystemDisable() {
            _blinkBar.HideBar(0.5f);
        }

        #endregion

        #region watching nematoid
        
        private void OnInteractableScreenEnter(ZoomableObject screen) {
            lookingAtScreen = true;
            // Only the Canvas component is disabled here, not its GameObject, and the hint canvas
            // is left alone, so hints can still appear while zoomed in.
            _thisCanvas.enabled = false;
        }

        private void OnInteractableScreenExit() {
            lookingAtScreen = false;
            _thisCanvas.enabled = true;
        }
        
        #endregion
    }
    
    
}
