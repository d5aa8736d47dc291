using DG.Tweening;
using Rewired;
using UnityEngine;

namespace GALRANIA.Movement
{
	/// <summary>
	/// Serializable first-person look with mouse and joystick sensitivity, smoothing and pitch
	/// clamping.
	/// </summary>
	[System.Serializable]
	public class MouseLook
	{
		public Vector2 mouseSensitivity = new Vector2(2, 2); // How fast the mouse moves up/down and left/right
		public Vector2 controllerSensitivity = new Vector2(2, 2); // How fast the mouse moves up/down and left/right
		public Vector2 smoothing = new Vector2(3, 3); // How smoothed the movement is
		/// <summary>
		/// Only x is used: total pitch range in degrees, 180 gives plus or minus 90; 360 or more
		/// disables clamping.
		/// </summary>
		public Vector2 clampY = new Vector2(180.0f, 360); // The angle at which the player can look
		public bool invert; // Whether the mouse cursor movement up or down corresponds to looking up or down in 3 perspective
		public bool smoothInput;
		public bool rawInput;

		// Stores the player's movement speed and direction when moving up or down
		Vector2 targetDirection;

		// Stores the player's  movement speed and direction when moving left or right
		Vector2 targetCharacterDirection;

		// Backing variables for cooldown
		// New mouse position
		Vector2 _smoothMouse;

		// Backing variables for difference
		// Variables storing old mouse position so as to compute the different mouse position
		Vector2 _mouseAbsolute;
		public Vector2 currentRotation
		{
			get { return _mouseAbsolute; }
		}

		Quaternion targetOrientation;
		Quaternion targetCharacterOrientation;
		Quaternion xRotation;
		Quaternion yRotation;

		Rewired.Player rewiredPlayer;

		ControllerType currentLookController;

		/// <summary>
		/// rotateAngle seeds yaw; pitch always starts at zero.
		/// </summary>
		public void Init(Rewired.Player rewiredPlayer, float rotateAngle = 0)
		{
			_mouseAbsolute = new Vector2(rotateAngle, 0);
			this.rewiredPlayer = rewiredPlayer;
			currentLookController = ControllerType.Mouse;
		}

		public void Look(Player player)
		{
			Look(player.transform, player.playerAnimator.cameraBone);
		}

		public void Look(Transform playerTransform, Transform cameraTransform)
		{
			// Normal is to pass in a reference Transform
			// other option is for it to calculate the reference based on playerTransform and cameraBone.parent

			Vector2 mouseInput;
			if (rawInput)
			{
				mouseInput = rewiredPlayer.GetAxis2DRaw("Look Horizontal", "Look Vertical");
			}
			else
			{
				mouseInput = rewiredPlayer.GetAxis2D("Look Horizontal", "Look Vertical");
			}

			// if invert is off (not checked)
			mouseInput.y *= (!invert) ? 1 : -1;
			GetControllerType();

			// Sensitivity between 0 - 100, caluclate percentage of mouse sensitivity, use as multiplier
			if (currentLookController == ControllerType.Joystick)
			{
				// Sensitivity is divided by 10, so the default 2 scales input by 0.2.
				mouseInput = Vector2.Scale(mouseInput, new Vector2(controllerSensitivity.x / 10, controllerSensitivity.y / 10));
			}
			else
			{
				mouseInput = Vector2.Scale(mouseInput, new Vector2(mouseSensitivity.x / 10, mouseSensitivity.y / 10));
			}

			// Just to make sure these are valid, and the this mouse sensitivity won't go too crazy.
			this._smoothMouse.y = Mathf.Lerp(_smoothMouse.y, mouseInput.y, 1f / smoothing.y);
			this._smoothMouse.x = Mathf.Lerp(_smoothMouse.x, mouseInput.x, 1f / smoothing.x);

			// Adds all the mouse movement together using the params for mouse sensitivity and smoothing.
			this._mouseAbsolute += smoothInput ? _smoothMouse : mouseInput;
			targetOrientation = Quaternion.Euler(targetDirection);
			targetCharacterOrientation = Quaternion.Euler(targetCharacterDirection);

			// Clamp the player angle, can change the clampY
			if (clampY.x < 360)
			{
				_mouseAbsolute.y = Mathf.Clamp(_mouseAbsolute.y, -clampY.x * 0.5f, clampY.x * 0.5f);
			}

			// Use a dynamic value of mouse inout to rotate the camera up and down.
			xRotation = Quaternion.AngleAxis(-_mouseAbsolute.y, targetOrientation * Vector3.right);

			// Pitch goes on the camera bone and yaw on the player body, so the body never tilts.
			cameraTransform.localRotation = xRotation * targetOrientation;

			// Rotate the character left or right.
			yRotation = Quaternion.AngleAxis(_mouseAbsolute.x, playerTransform.up);

			// Apply these rotations.
			playerTransform.localRotation = yRotation;
			playerTransform.localRotation *= targetCharacterOrientation;
		}

		public void GetControllerType()
		{
			// Joystick wins when either axis reports it; if neither source matches, the previous
			// type is kept.
			if (rewiredPlayer.IsCurrentInputSource("Look Horizontal", ControllerType.Joystick)
				|| rewiredPlayer.IsCurrentInputSource("Look Vertical", ControllerType.Joystick))
			{
				currentLookController = ControllerType.Joystick;
			}
			else if (rewiredPlayer.IsCurrentInputSource("Look Horizontal", ControllerType.Mouse)
				|| rewiredPlayer.IsCurrentInputSource("Look Vertical", ControllerType.Mouse))
			{
				currentLookController = ControllerType.Mouse;
			}
		}

		public void LookInDirection(Vector2 mouseAbsolute)
		{
			// Sets the accumulated angles directly; the next Look applies them, with pitch
			// clamped.
			_mouseAbsolute = mouseAbsolute;
		}
	}
}
