using System.Collections.Generic;
using GALRANIA.Animations;
using GALRANIA.Messages;
using MEC;
using UnityEngine;

namespace GALRANIA.Cutscenes
{
    /// <summary>
    /// Plays the intro when a new game starts with cutscenes enabled and broadcasts its begin and
    /// end. It also keeps track of whether an event sequence is running.
    /// </summary>
    public class CutsceneManager : MonoBehaviour
    {
        [SerializeField]
        private bool _cutscenesEnabled = true;

        [SerializeField]
        [Tooltip("Played on the player's rig while the eyes open; without one only the eyes overlay plays")]
        private PlayerAnimation _introCutscene;

        public bool cutscenesEnabled => _cutscenesEnabled;

        public bool eventSequenceActive { get; private set; }

        private CoroutineHandle cutsceneRoutine;

        private void Awake()
        {
            AddListeners();
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }

        public void EnableCutscenes()
        {
            _cutscenesEnabled = true;
        }

        public void DisableCutscenes()
        {
            _cutscenesEnabled = false;
        }

        /// <summary>
        /// The messenger was cleared before the menu reloaded, so the listeners are added again.
        /// Removing them first keeps a reset without that cleanup from adding them twice. The
        /// cutscenes setting is kept.
        /// </summary>
        public void CleanupAndReset()
        {
            RemoveListeners();
            AddListeners();
            Timing.KillCoroutines(cutsceneRoutine);
            eventSequenceActive = false;
        }

        private void AddListeners()
        {
            Messenger.AddListener(LoadEvents.PlayerPressedStart, OnPlayerPressedStart);
            Messenger.AddListener(GameEvents.EventSequenceBegin, OnEventSequenceBegin);
            Messenger.AddListener(GameEvents.EventSequenceEnd, OnEventSequenceEnd);
        }

        private void RemoveListeners()
        {
            Messenger.RemoveListener(LoadEvents.PlayerPressedStart, OnPlayerPressedStart);
            Messenger.RemoveListener(GameEvents.EventSequenceBegin, OnEventSequenceBegin);
            Messenger.RemoveListener(GameEvents.EventSequenceEnd, OnEventSequenceEnd);
        }

        private void OnEventSequenceBegin()
        {
            eventSequenceActive = true;
        }

        private void OnEventSequenceEnd()
        {
            eventSequenceActive = false;
        }

        /// <summary>
        /// Same test as PlayerHUD, which keeps the HUD hidden in exactly this case until the intro
        /// ends.
        /// </summary>
        private void OnPlayerPressedStart()
        {
            if (_cutscenesEnabled && GameServices.gameLoader.isNewGame)
            {
                cutsceneRoutine = Timing.RunCoroutine(_PlayIntro());
            }
        }

        /// <summary>
        /// Waits a frame first, because Engine sets the active state on the same broadcast and the
        /// cutscene state must come after it. The intro ends once the eyes are open and the
        /// player's animation, if any, has finished.
        /// </summary>
        private IEnumerator<float> _PlayIntro()
        {
            yield return Timing.WaitForOneFrame;

            Messenger.Broadcast(GameEvents.OnCutsceneBegin);

            CutsceneCanvas canvas = GameServices.ui.cutsceneCanvas;
            canvas.ShowCanvas();

            bool eyesOpen = false;
            bool animationDone = _introCutscene == null;
            canvas.eyesOverlay.WakeUp(() => eyesOpen = true);
            if (!animationDone)
            {
                Engine.player.playerAnimator.PlaySingleCutscene(_introCutscene, () => animationDone = true);
            }

            while (!eyesOpen || !animationDone)
            {
                yield return Timing.WaitForOneFrame;
            }

            canvas.HideCanvas();
            GameServices.ui.hud.Show();

            Messenger.Broadcast(GameEvents.OnCutsceneEnd);
        }
    }
}
