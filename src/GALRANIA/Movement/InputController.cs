/*
 * Reads Rewired player 0 each frame and routes the input: movement and sprint to CharacterMover,
 * interaction to the InteractionHandler, plus blink, camera zoom, quicksave and quickload.
 * LateUpdate then drives MouseLook after movement. Two flags, inputEnabled and lookEnabled, gate
 * this and are switched by Messenger events for the PDA, death, dimension switches, player
 * animations and screen zoom. References to the player's parts are filled only in
 * OnGameLoadComplete, which must run before the game becomes active.
 */
using GALRANIA.Animations;
using GALRANIA.Messages;
using GALRANIA.Utils;
using Rewired;
using UnityEngine;

namespace GALRANIA.Movement
{
	/// <summary>
	/// Takes input from all sources for player control
	/// </summary>
	[AddComponentMenu("CB/Movement/Input Controller")]
	public class InputController : MonoBehaviour, IPlayerInput
	{
		public bool lookEnabled { get; private set; }
		public bool inputEnabled { get; private set; }

		/// <summary>
		/// True only while the game is active and input has not been turned off.
		/// </summary>
		public bool allowGameInput
		{
			get
			{
				return Engine.GameState == GameState.active && inputEnabled;
			}
		}

		public MouseLook mouseLook;

		public Rewired.Player rewiredPlayer
		{
			get { return _rewiredPlayer; }
		}

		/// <summary>
		/// Set by DisableControls and cleared by EnableControls. While it is set, EnableInput does
		/// nothing, so closing the PDA cannot undo an animation or screen lock.
		/// </summary>
		bool inputDisabledExternally;

		//others
		Vector3 moveDirection;

		Transform cameraTransform;
		CharacterMover characterMover;
		GALRANIA.Interactables.InteractionHandler playerInteraction;
		Rewired.Player _rewiredPlayer;
		PlayerAnimator playerAnimator;

		bool animatingPlayer;
		bool interactingWithScreen;

		/// <summary>
		/// Both locks must be clear: ending an animation while a screen is zoomed keeps controls
		/// off until the screen is exited.
		/// </summary>
		private bool canEnableControls
		{
			get
			{
				return !interactingWithScreen && !animatingPlayer;
			}
		}
		void Awake()
		{
			moveDirection = Vector3.zero;
		}
		/// <summary>
		/// Snapshot of the flags, taken when a dimension switch begins and restored when it ends.
		/// </summary>
		bool dimensionLookEnabled;
		bool dimensionInputEnabled;
		private void OnEnable()
		{
			AddMessageListeners();
			_rewiredPlayer = ReInput.players.GetPlayer(0);
		}

		//Use this instead of Awake in all scripts for engine re-initialization after level deletion and switch on during gameplay
		public void Reset()
		{
			// Removes any listeners already added before adding them again.
			RemoveMessageListeners();
			AddMessageListeners();
		}

		private void OnDisable()
		{
			RemoveMessageListeners();
		}

		/// <summary>
		/// Guards removal so OnDisable or Reset never removes listeners that were not added; adding
		/// has no such guard.
		/// </summary>
		bool listenersAdded;

		private void RemoveMessageListeners()
		{
			if (!listenersAdded)
			{
				return;
			}
			listenersAdded = false;
			Messenger.RemoveListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
			Messenger.RemoveListener(GALRANIA.Messages.UIEvents.PDAOpened, OnPDAOpened);
			Messenger.RemoveListener(GALRANIA.Messages.UIEvents.PDAClosed, OnPDAClosed);
			Messenger.RemoveListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);
			Messenger.RemoveListener(WorldEvents.BeginDimensionSwitch, OnDimensionSwitchBegin);
			Messenger.RemoveListener(WorldEvents.EndDimensionSwitch, OnDimensionSwitchEnd);

			Messenger.RemoveListener(GameEvents.OnPlayerAnimationBegin, OnPlayerAnimationBegin);
			Messenger.RemoveListener(GameEvents.OnPlayerAnimationEnd, OnPlayerAnimationEnd);

			Messenger.RemoveListener<Interactables.ZoomableObject>(GameEvents.OnInteractableZoomBegin, OnScreenInteractBegin);
			Messenger.RemoveListener(GameEvents.OnInteractableZoomExitEnd, OnScreenInteractEnd);
		}

		private void AddMessageListeners()
		{
			listenersAdded = true;
			Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
			Messenger.AddListener(GALRANIA.Messages.UIEvents.PDAOpened, OnPDAOpened);
			Messenger.AddListener(GALRANIA.Messages.UIEvents.PDAClosed, OnPDAClosed);
			Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);
			Messenger.AddListener(WorldEvents.BeginDimensionSwitch, OnDimensionSwitchBegin);
			Messenger.AddListener(WorldEvents.EndDimensionSwitch, OnDimensionSwitchEnd);

			Messenger.AddListener(GameEvents.OnPlayerAnimationBegin, OnPlayerAnimationBegin);
			Messenger.AddListener(GameEvents.OnPlayerAnimationEnd, OnPlayerAnimationEnd);

			Messenger.AddListener<Interactables.ZoomableObject>(GameEvents.OnInteractableZoomBegin, OnScreenInteractBegin);
			Messenger.AddListener(GameEvents.OnInteractableZoomExitEnd, OnScreenInteractEnd);
		}

		void OnGameLoadComplete()
		{
			// Until this runs the cached parts are null, and Update and LateUpdate dereference
			// them once the game is active.
			cameraTransform = Engine.player.playerAnimator.cameraBone;
			characterMover = Engine.player.Mover;
			playerInteraction = Engine.player.interactionHandler;
			playerAnimator = Engine.player.playerAnimator;
			_rewiredPlayer = ReInput.players.GetPlayer(0);

			// Starts the look yaw at the player's current heading so the view does not snap.
			mouseLook.Init(_rewiredPlayer, Engine.player.transform.rotation.eulerAngles.y);

			// Loading clears every lock, including any left over from a previous game.
			lookEnabled = true;
			inputEnabled = true;
			inputDisabledExternally = false;
			interactingWithScreen = false;
			animatingPlayer = false;
		}

		void Update()
		{
			if (Engine.GameState == GameState.active)
			{
				if (inputEnabled)
				{
					bool isSprinting = _rewiredPlayer.GetButtonDown("Sprint");
					bool isStopSprinting = _rewiredPlayer.GetButtonUp("Sprint");
					bool isBlinking = _rewiredPlayer.GetButton("Blink");
					bool zoomButtonDown = _rewiredPlayer.GetButtonDown("Zoom");
					bool zoomButtonUp = _rewiredPlayer.GetButtonUp("Zoom");
					bool isZooming = _rewiredPlayer.GetButton("Zoom");

					moveDirection.x = _rewiredPlayer.GetAxis("Move Horizontal"); // Left and right
					moveDirection.z = _rewiredPlayer.GetAxis("Move Vertical"); // Forward and backwards
					// A press calls TryInteract; while the button is held, later frames pass the
					// look axes to the handler; release calls InteractButtonUp. Each frame takes
					// at most one branch.
					if (_rewiredPlayer.GetButtonDown("Interact"))
					{
						DoMainAction();
					}
					else if (_rewiredPlayer.GetButton("Interact"))
					{
						Vector2 mouseDirection = new Vector2(_rewiredPlayer.GetAxis("Look Horizontal"), _rewiredPlayer.GetAxis("Look Vertical"));
						playerInteraction.InteractButtonDown(mouseDirection);
					}
					else if (_rewiredPlayer.GetButtonUp("Interact"))
					{
						playerInteraction.InteractButtonUp();
					}
					if (isBlinking)
					{
						Engine.player.playerBlink.ManuallyBlink();
					}
					else if (_rewiredPlayer.GetButtonUp("Blink"))
					{
						Engine.player.playerBlink.StopManuallyBlinking();
					}

					//Sprint
					if (isSprinting && moveDirection != Vector3.zero)
					{
						characterMover.runIntent = true;
					}
					if (isStopSprinting || moveDirection == Vector3.zero)
					{
						characterMover.runIntent = false;
					}


					//Change stance to crouch
					if (_rewiredPlayer.GetButtonDown("Crouch"))
					{
						characterMover.ChangeStance();
					}

					//Check for zoom
					if(!isSprinting && zoomButtonDown)
                    {
						Engine.player.PlayerCamera.ZoomIn();
					}
					else if (zoomButtonUp)
					{
						Engine.player.PlayerCamera.ZoomOut();
					}

					// Prioritize sprint over zooming out
					if (isSprinting && isZooming)
					{
						Engine.player.PlayerCamera.ZoomOut();
					}
				}
				else
				{
					// Still passed to the mover below, so disabling input stops the character
					// instead of keeping the last direction.
					moveDirection.x = 0;
					moveDirection.z = 0;
				}

				// Checked outside the inputEnabled block because screen interaction disables
				// input.
				if (interactingWithScreen && _rewiredPlayer.GetButtonDown("Exit screen"))
				{
					Debug.Log("Exit screen button clicked");
					playerInteraction.OnExitScreenButton();
				}

				// Continue updating movement direction if in screen
				characterMover.MoveDirection = moveDirection;

				// Quicksave and quickload work whenever the game is active, even with input
				// disabled.
				if (_rewiredPlayer.GetButtonDown("QuickSave"))
				{
					GameServices.gameSaver.CreateQuicksave();
				}
				else if (_rewiredPlayer.GetButtonDown("QuickLoad"))
				{
					GameServices.gameLoader.LoadLatestQuicksave();
				}
			}
		}

		/// <summary>
		/// Look runs after Update's movement and is skipped while dragging or while the animator is
		/// rotating the camera.
		/// </summary>
		void LateUpdate()
		{
			// ----- if the game isn't over, we may respond to some inputs -----
			if (Engine.GameState == GameState.active && this.inputEnabled && this.lookEnabled
				&& !playerInteraction.isDragging && !playerAnimator.animatingCameraRotation)
			{
				//pitch and yaw controller, should be after characterController.move
				mouseLook.Look(Engine.player);
			}
		}

		void DoMainAction()
		{
			playerInteraction.TryInteract();
		}

		void DoSecondaryAction()
		{

		}

		public void OnPDAOpened()
		{
			DisableInput();
		}

		public void OnPDAClosed()
		{
			EnableInput();
		}

		void OnPlayerDeath(AttackerData attackerData)
		{
			DisableInput();
		}

		/// <summary>
		/// Also sets the dimension snapshot to on, so input enabled during a dimension switch stays
		/// on when the switch ends.
		/// </summary>
		void EnableInput()
		{
			Debug.Log("Enabling input");
			if (!inputDisabledExternally)
			{
				lookEnabled = true;
				inputEnabled = true;
				dimensionLookEnabled = true;
				dimensionInputEnabled = true;
			}
		}

		/// <summary>
		/// Leaves the external-lock flag untouched, so a later EnableInput can undo this.
		/// </summary>
		void DisableInput()
		{
			Debug.Log("Disabling input");
			lookEnabled = false;
			inputEnabled = false;
		}

		void OnDimensionSwitchBegin()
        {
			dimensionLookEnabled = lookEnabled;
			dimensionInputEnabled = inputEnabled;
			lookEnabled = false;
			inputEnabled = false;
        }

		void OnDimensionSwitchEnd()
        {
			lookEnabled = dimensionLookEnabled;
			inputEnabled = dimensionInputEnabled;
        }

		/// <summary>
		/// Stops the mover at once rather than waiting for the next Update.
		/// </summary>
		public void DisableControls()
        {
			Debug.Log("Disabling controls");
			inputEnabled = false;
			lookEnabled = false;
			characterMover.MoveDirection = Vector3.zero;
			inputDisabledExternally = true;
		}

		public void EnableControls()
        {
			Debug.Log("Enabling controls");
			inputEnabled = true;
			lookEnabled = true;
			inputDisabledExternally = false;
		}

		void OnPlayerAnimationBegin()
        {
			animatingPlayer = true;
			DisableControls();
        }

		void OnPlayerAnimationEnd()
        {
			animatingPlayer = false;
			if (canEnableControls)
            {
				EnableControls();
            }
        }

		void OnScreenInteractBegin(Interactables.ZoomableObject screen)
        {
			interactingWithScreen = true;
			DisableControls();
        }

		void OnScreenInteractEnd()
        {
			interactingWithScreen = false;
			if (canEnableControls)
			{
				EnableControls();
			}
		}
	}
}
