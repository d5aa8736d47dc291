/*
 * Keeps the first GameUI instance in the static field S and exposes its inspector-assigned pause
 * screen, PDA, HUD and cutscene canvas through read-only properties. The options UI is not
 * assigned in the inspector; it is stored when the options-loaded message arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using GALRANIA.Messages;

namespace GALRANIA.UI
{
    public class GameUI : MonoBehaviour
    {
        [SerializeField]
        private PauseScreen _pauseScreen;

        [SerializeField]
        private PDAController _pdaController;

        [SerializeField]
        private PlayerHUD _hud;

        [SerializeField]
        private CutsceneCanvas _cutsceneCanvas;

        [SerializeField]
        private CursorController _cursorController;

		public static GameUI S;

		public OptionsUI optionsUI { get; private set; }

		public PauseScreen pauseScreen { get { return _pauseScreen; } }

		public PDAController pdaController { get { return _pdaController; } }

		public PlayerHUD hud { get { return _hud; } }

		public CutsceneCanvas cutsceneCanvas { get { return _cutsceneCanvas; } }

		private void Awake()
		{
			// Only the first instance to wake claims S and registers the options listener; any
			// later instance just logs an error.
			if (S == null)
			{
				S = this;
				Initialize();
			}
			else
			{
				Debug.LogError("Error, an instance of GameUI already exists");
			}
		}

		public void Initialize()
		{
			Messenger.AddListener<OptionsUI>(UIEvents.OptionsUILoaded, (ui) => { optionsUI = ui; });
		}
	}
}
