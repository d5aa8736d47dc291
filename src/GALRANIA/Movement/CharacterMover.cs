/*
 * Turns a direction set from outside into CharacterController motion. While canMove holds, Update
 * converts the direction to world space, applies ground or air handling, and calls controller.Move
 * between a pre step and a post step that briefly turn off collision with non-static overlapping
 * colliders in the mask. Ground handling eases _speed toward a crouch, walk or run target and
 * folds in forces queued by AddMoveForce. ChangeStance tweens the capsule height.
 */
using System.Collections.Generic;
using GALRANIA.Messages;
using DG.Tweening;
using UnityEngine;

namespace GALRANIA.Movement
{
	public class CharacterMover : MonoBehaviour
	{
		/// <summary>
		/// How fast the character can crouch
		/// </summary>
		public float crouchSpeed = 1.5f;

		/// <summary>
		/// How fast the character can walk
		/// </summary>
		public float walkSpeed = 3.0f;

		/// <summary>
		/// How fast the character can run
		/// </summary>
		public float runSpeed = 6.0f;

		/// <summary>
		/// How quickly the character accelerates from rest to full speed
		/// </summary>
		public float acceleration = 1.2f;

		/// <summary>
		/// How quickly the character decelerates to rest from moving
		/// </summary>
		public float deceleration = 10f;

		/// <summary>
		/// The gravity affecting this character
		/// </summary>
		public float gravity = 9.81f;

		/// <summary>
		/// Height of the jump of the character
		/// </summary>
		public float jumpSpeed = 8.0f;

		/// <summary>
		/// The character height while crouching
		/// </summary>
		public float crouchHeight = 0.5f;

		/// <summary>
		/// Flips at the start of ChangeStance, before the height tween finishes.
		/// </summary>
		public bool isCrouching
		{
			get { return crouching; }
		}

		public float Height
		{
			get { return controller.height; }
		}

		/// <summary>
		/// Read from the controller in Awake. Standing up tweens back to it, and tween durations
		/// divide by its gap to crouchHeight.
		/// </summary>
		float standingHeight;
		float targetSpeed;

		Player player;
		CharacterController controller; // The controller component

		// States
		bool crouching; // Whether the character is crouching or not
		[SerializeField] private float _speed; // The speed of movement of the character at this second

		// Movement
		private Vector3 moveDir; // The direction the character would be moving in if it were to move

		private Vector3 _moveForce;

		/// <summary>
		/// Reused each frame; overlaps past 32 are not reported.
		/// </summary>
		private Collider[] overlappingColliders = new Collider[32];

		private List<Collider> ignoredColliders = new List<Collider>(32);

		[SerializeField]
		[Tooltip("Whether this mover should push non-kinematic rigidbodies")]
		private bool _pushColliders = true;

		[SerializeField]
		[Tooltip("The force with which rigidbodies will be pushed")]
		private float _pushForce = 2.0f;

		public float speed
		{
			get { return _speed; }
		}

		/// <summary>
		/// Only x and z are taken from the value; y is left alone unless noclip is on.
		/// </summary>
		public Vector3 MoveDirection
		{
			set
			{
				if (value != Vector3.zero)
				{
					moveIntent = true;
				}
				else
				{
					moveIntent = false;
				}

				moveDir.x = value.x;
				moveDir.z = value.z;
				// Forward input borrows the camera's pitch as vertical motion and backward input
				// inverts it; with no forward input there is no vertical motion.
				if (noclip)
				{
					if (Mathf.Abs(moveDir.z) > 0)
					{
						moveDir.y = Engine.player.PlayerCamera.transform.forward.y;

						if (moveDir.z < 0)
						{
							moveDir.y *= -1;
						}
					}
					else
					{
						moveDir.y = 0;
					}
				}
			}
		}

		public Vector3 ActualMoveVector
        {
            get { return controller.velocity;}
        }

		bool moveIntent;
		/// <summary>
		/// Any non-zero horizontal velocity counts; vertical motion alone does not.
		/// </summary>
		public bool IsMoving
		{
			get
			{
				if (controller.velocity.x != 0 || controller.velocity.z != 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public bool isGrounded
		{
			get { return controller.isGrounded; }
		}

		public bool runIntent;
		bool isRunning;

		public bool IsRunning
		{
			get { return isRunning; }
		}

		bool noclip;

		public bool NoClip
		{
			set { noclip = value; }
		}

		public float horizontalSpeed
		{
			get
			{
				Vector3 horizontalVelocity = new Vector3(controller.velocity.x, 0, controller.velocity.z);
				return horizontalVelocity.magnitude;
			}
		}
        
        Tween crouchTween;

		[Tooltip("What layers to check for kinematic colliders")]
		[SerializeField]
		private LayerMask _ignoreColliderMask;

		private int overlappingCollidersCount = 0;

		private bool cutscenePlaying;

		private bool draggingObject;

		/// <summary>
		/// Unless all four hold, Update neither moves the character nor changes moveDir.
		/// </summary>
		private bool canMove
		{
			get
			{
				return Engine.GameState != GameState.paused
					&& Engine.GameInProgress
					&& !cutscenePlaying
					&& !draggingObject;
			}
		}


		void Awake()
		{
			controller = GetComponent<CharacterController>();
			player = GetComponent<Player>();
			Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);

			moveDir = Vector3.zero;
			_speed = walkSpeed;
			targetSpeed = walkSpeed;
			standingHeight = controller.height;
			Messenger.AddListener(GameEvents.OnPlayerAnimationBegin, OnPlayerAnimationBegin);
			Messenger.AddListener(GameEvents.OnPlayerAnimationEnd, OnPlayerAnimationEnd);
			Messenger.AddListener(GameEvents.OnInteractableDragBegin, OnDragBegin);
			Messenger.AddListener(GameEvents.OnInteractableDragEnd, OnDragEnd);
		}

		void OnPlayerAnimationBegin()
        {
			// canMove is false meanwhile, so Move is not called on the disabled controller.
			controller.enabled = false;
			cutscenePlaying = true;
        }

		void OnPlayerAnimationEnd()
        {
			controller.enabled = true;
			cutscenePlaying = false;
        }

		/// <summary>
		/// The pre step must run before Move so overlapping dynamic colliders are passed through,
		/// and the post step restores them afterwards.
		/// </summary>
		private void Update()
		{
            if (canMove)
            {
                moveDir = transform.TransformDirection(moveDir);
                // Per-frame game logic
                // Determine the move speed of the character

                if (noclip || controller.isGrounded)
                {
                    DoGroundMovement();
                }
                else
                {
                    DoAirMovement();
                }

                // Move the character
                PreCharacterControllerUpdate();
                controller.Move(moveDir * Time.deltaTime);
                PostCharacterControllerUpdate();
            }
		}

		/// <summary>
		/// Walk or crouch speed applies when runIntent is off, the Player cannot run, or the
		/// character is crouching. Sprint start and end are broadcast only on the frame the running
		/// state changes.
		/// </summary>
		void DoGroundMovement()
		{
			if (!runIntent || !player.CanRun || crouching)
			{
				if (isRunning)
				{
					GALRANIA.Messages.Messenger.Broadcast(GameEvents.PlayerSprintEnd);
				}

				isRunning = false;
				targetSpeed = crouching ? crouchSpeed : walkSpeed;

				// Above the target, speed drops and is clamped, or snaps when sanicMode is on;
				// going from run 6 to walk 3 at deceleration 10 takes 0.3 s.
				if (_speed >= targetSpeed)
				{
					if(player.sanicMode)
                    {
						_speed = targetSpeed;
                    }
					else
					{
						_speed -= Time.deltaTime * deceleration;

						if (_speed < targetSpeed)
						{
							_speed = targetSpeed;
						}
					}
				}
				else if (_speed < targetSpeed)
				{
					// Unclamped; an overshoot is pulled back next frame by the branch above. Going
					// from crouch 1.5 to walk 3 at acceleration 1.2 takes about 1.25 s.
					_speed += Time.deltaTime * acceleration;
				}
			}
			else
			{
				if (!isRunning)
				{
					GALRANIA.Messages.Messenger.Broadcast(GameEvents.PlayerSprintStart);
				}

				isRunning = true;

				targetSpeed = runSpeed;
				if (_speed < targetSpeed)
				{
					if (player.sanicMode)
					{
						_speed = targetSpeed;
					}
					else
					{
						_speed += Time.deltaTime * acceleration;
						if (_speed > targetSpeed)
						{
							_speed = targetSpeed;
						}
					}
				}
				else if (_speed > targetSpeed)
				{
					_speed -= Time.deltaTime * acceleration;
				}
			}

			// Added before scaling, so a queued force is multiplied by _speed: (1,0,0) at speed 3
			// adds 3 units per second.
			moveDir += _moveForce;
			_moveForce = Vector3.zero;

			moveDir *= _speed;

			if (!noclip)
			{
				// Set after scaling, so the downward push is exactly stepOffset per frame and
				// keeps the controller grounded; stepOffset 0.3 at 0.02 s frames gives -15.
				moveDir.y = Engine.GamePaused ? 0 : (-controller.stepOffset / Time.deltaTime);
			}
		}

		/// <summary>
		/// Horizontal control is dropped, and gravity accumulates onto whatever y the last ground
		/// frame left.
		/// </summary>
		void DoAirMovement()
		{
			moveDir.x = 0;
			moveDir.z = 0;
			if (float.IsNaN(moveDir.y))
			{
				moveDir.y = 0;
			}

			moveDir.y -= gravity * Time.deltaTime;
		}
		
		private void OnPlayerDeath(AttackerData attackerData)
		{
			moveDir = Vector3.zero;
			controller.enabled = false;
        }

		/// <summary>
		/// A running tween is killed first, so a second press reverses from the current height.
		/// Durations scale with the distance left, so a full change takes 1 second.
		/// </summary>
		public void ChangeStance()
		{
			// Code for changing stance

			if (crouchTween != null)
			{
				crouchTween.Kill();
			}

			if (crouching)
			{
				// If the character is crouching, then make it stand up
				crouching = false;
				Debug.Log("Standing up!");
				// Standing 2, crouch 0.5, current 1.25: (2 - 1.25) / 1.5 = 0.5 s.
				float rectifiedTime = 1f * (standingHeight - controller.height) / (standingHeight - crouchHeight);
				float lastHeight = controller.height;
				crouchTween = DOTween.To(() => controller.height, x => controller.height = x, standingHeight, rectifiedTime)
					.OnUpdate(() =>
					{
						Vector3 pos = transform.position;
						// The capsule grows around its center, sinking its bottom by half the
						// change; raising the transform by that half keeps the feet in place.
						pos.y += (controller.height - lastHeight) / 2;
						transform.position = pos;
						lastHeight = controller.height;
					});
			}
			else
			{
				// Else, make it crouch
				crouching = true;
				Debug.Log("Crouching!");
				float rectifiedTime = 1f * (controller.height - crouchHeight) / (standingHeight - crouchHeight);
				crouchTween = DOTween.To(() => controller.height, x => controller.height = x, crouchHeight, rectifiedTime);
			}

			GALRANIA.Messages.Messenger.Broadcast(GameEvents.PlayerStanceChanged);
		}

		/// <summary>
		/// Calls add up until the next ground or noclip frame consumes the sum.
		/// </summary>
		public void AddMoveForce(Vector3 moveForce)
		{
			_moveForce += moveForce;
		}

		private void PreCharacterControllerUpdate()
		{
			Vector3 center = transform.TransformPoint(controller.center);
			// Distance from the center to each end sphere's center, matching the controller's
			// capsule: height 2 and radius 0.5 give 0.5.
			Vector3 capsuleOffset = (controller.height * 0.5f - controller.radius) * Vector3.up;

			Vector3 capsuleBottom = center - capsuleOffset;
			Vector3 capsuleTop = center + capsuleOffset;

			overlappingCollidersCount = Physics.OverlapCapsuleNonAlloc(capsuleBottom, capsuleTop, controller.radius, overlappingColliders, _ignoreColliderMask, QueryTriggerInteraction.Ignore);

			for (int i = 0; i < overlappingCollidersCount; i++)
			{

				Collider other = overlappingColliders[i];
				if (!other.gameObject.isStatic)
				{
					ignoredColliders.Add(other);
					Physics.IgnoreCollision(controller, other, true);
				}
			}
		}
		/// <summary>
		/// Restores each collision turned off by the pre step and clears both lists.
		/// </summary>
		private void PostCharacterControllerUpdate()
		{
			for (int i = 0; i < ignoredColliders.Count; i++)
			{
				Collider other = ignoredColliders[i];
				Physics.IgnoreCollision(controller, other, false);
			}

			ignoredColliders.Clear();

			System.Array.Clear(overlappingColliders, 0, overlappingColliders.Length);
		}

		private void OnControllerColliderHit(ControllerColliderHit hit)
		{
            if(!_pushColliders)
            {
				return;
            }
			// Hits with no body, kinematic bodies and hits below the feet are skipped. The body's
			// velocity is overwritten with the flat move direction times _pushForce.
			Rigidbody body = hit.collider.attachedRigidbody;

			// no rigidbody
			if (body == null || body.isKinematic)
				return;

			// We dont want to push objects below us
			if (hit.moveDirection.y < -0.3f)
				return;

			// Calculate push direction from move direction,
			// we only push objects to the sides never up and down
			Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);

			// Apply the push
			body.velocity = pushDir * _pushForce;
		}

		void OnDragBegin()
        {
			draggingObject = true;
		}

		void OnDragEnd()
        {
			draggingObject = false;
        }
	}
}
