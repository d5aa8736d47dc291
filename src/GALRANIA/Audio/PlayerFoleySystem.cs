/*
 * Plays the player's movement foley: footsteps matched to the surface underfoot, a continuous turn
 * sound driven by rotation speed, and one-shot sounds when crouching or moving starts or stops.
 * The head-bob listener calls back once per step. Each step resolves the surface from a downward
 * raycast and any decal trigger the player is in, then tags the sound with the current stance's
 * step mode, plays it and broadcasts stealth noise. Update refreshes the stance and the crouch,
 * shuffle and turn state every frame.
 */
using System.Collections.Generic;
using GALRANIA.AI.Stealth;
using GALRANIA.Messages;
using FMODUnity;
using MEC;
using UnityEngine;
using GALRANIA.Movement;

namespace GALRANIA.Audio
{
	[AddComponentMenu("CB Audio/CB Player Foley System")]
	public class PlayerFoleySystem : MonoBehaviour
	{
		[SerializeField]
		private StanceAudioInfo walkStanceInfo;

		[SerializeField]
		private StanceAudioInfo runStanceInfo;

		[SerializeField]
		private StanceAudioInfo crouchStanceInfo;

		private StanceAudioInfo currentStance;

		private Material currentMaterial;

		[SerializeField]
		private MappedAudio _mappedAudio;

		[SerializeField]
		private string _defaultAudio;

		/// <summary>
		/// Map whose sound plays on each step; it starts as the default map and is replaced by
		/// ChangeFSAudio during CheckSurface.
		/// </summary>
		private FootstepMaterialMap currentAudioMap;

		/// <summary>
		/// Extra map played on top of currentAudioMap; it is set only on an overlay decal and
		/// cleared when leaving a decal trigger.
		/// </summary>
		private FootstepMaterialMap currentOverlay;

		private FootstepSurfaceDecal currentDecal;

		[SerializeField]
		private SoundEventData turnSound;

		[SerializeField]
		private SoundEventData shuffleSound;

		[SerializeField]
		private float shuffleThreshold;

		[SerializeField]
		private SoundEventData crouchSound;

		public NoiseEmitter noiseEmitter;

		private bool isPlaying;

		private bool shuffleMoving;

		private bool crouched;

		private Vector3 lastPlayerRot;

		private CharacterController controller;

		private CharacterMover player;

		private CoroutineHandle onDecalExit;

		private bool collidingWithDecals;

		[SerializeField]
		private HeadbobListener _headbobListener;

		private List<string> nameList
		{
			get
			{
				List<string> list = new List<string>();
				for (int i = 0; i < _mappedAudio.audioMaterialMaps.Count; i++)
				{
					list.Add(_mappedAudio.audioMaterialMaps[i].materialName);
				}
				return list;
			}
		}

		/// <summary>
		/// Looks up by the serialized name each time; if that name is not in the map,
		/// this yields null.
		/// </summary>
		private FootstepMaterialMap defaultAudio
		{
			get
			{
				return _mappedAudio.audioMaterialMaps.Find((FootstepMaterialMap x) => x.materialName.Equals(_defaultAudio));
			}
		}

		private void Awake()
		{
			currentAudioMap = defaultAudio;
			defaultAudio.materialSound.PreloadSamples();
			Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);
			Messenger.AddListener(GameEvents.GamePaused, OnGamePause);
			Messenger.AddListener(GameEvents.GameUnpaused, OnGameUnpause);
			currentStance = walkStanceInfo;
		}

		private void Start()
		{
			if ((bool)GetComponent<CharacterController>())
			{
				UnityEngine.Debug.Log("WalkingSound preparing to play sounds for character");
				controller = GetComponent<CharacterController>();
				player = GetComponent<CharacterMover>();
			}
			// Baseline for CheckTurn, so the first frame measures turning since Start rather than
			// from a zero rotation.
			lastPlayerRot = player.transform.rotation.eulerAngles;
			// Both callbacks end in PlaySound, so footstep timing follows the head bob.
			_headbobListener.Register(PlayLeftFootSound, PlayRightFootSound);
			// The turn event runs continuously from here on. CheckTurn only changes its speed
			// parameter, and the event is stopped on death or pause and restarted on unpause.
			turnSound.Play();
		}

		private void Update()
		{
			AttenuateWalkSound();
			CheckCrouch();
			CheckShuffle();
			CheckTurn();
		}

		private void AttenuateWalkSound()
		{
			if (player.IsRunning)
			{
				currentStance = runStanceInfo;
			}
			else
			{
				currentStance = (player.isCrouching ? crouchStanceInfo : walkStanceInfo);
			}
		}

		/// <summary>
		/// Compares with last frame's state, so crouchSound plays once on each change, both going
		/// down and standing up.
		/// </summary>
		private void CheckCrouch()
		{
			if (player.isCrouching)
			{
				if (!crouched)
				{
					crouchSound.Play();
				}
				crouched = true;
			}
			else
			{
				if (crouched)
				{
					crouchSound.Play();
				}
				crouched = false;
			}
		}

		/// <summary>
		/// Same edge detection on speed. With a threshold of 0.1 and speeds of 0, 0.5, 0.6 and 0,
		/// the sound plays on the second and fourth frames.
		/// </summary>
		private void CheckShuffle()
		{
			if (controller.velocity.magnitude > shuffleThreshold)
			{
				if (!shuffleMoving)
				{
					shuffleSound.Play();
				}
				shuffleMoving = true;
			}
			else
			{
				if (shuffleMoving)
				{
					shuffleSound.Play();
				}
				shuffleMoving = false;
			}
		}

		private void CheckTurn()
		{
			// The angle between the rotations, so wrapping from 359 to 1 degrees gives 2.
			float d = Quaternion.Angle(controller.transform.rotation, Quaternion.Euler(lastPlayerRot));
			// The value is degrees turned since the previous frame, so it grows with frame time as
			// well as turn rate; SetParameter drops it while the event is stopped.
			turnSound.SetParameter("ply_turnspeed", d);
			lastPlayerRot = controller.transform.rotation.eulerAngles;
		}

		private NoiseLevel GetWalkNoiseLevel()
		{
			if (player.IsRunning)
			{
				return NoiseLevel.sprint;
			}
			if (player.isCrouching)
			{
				return NoiseLevel.crouch;
			}
			return NoiseLevel.walk;
		}

		/// <summary>
		/// A non-overlay decal replaces the ground outright. An overlay decal becomes
		/// currentOverlay while the raycast ground still sets the base map. With no decal, the
		/// ground decides; no hit within 2 units, or a hit without a FootstepSurface, gives the
		/// default map.
		/// </summary>
		private void CheckSurface()
		{
			RaycastHit hitInfo;
			Physics.Raycast(base.gameObject.transform.position, Vector3.down, out hitInfo, 2f, 9441280);
			if ((bool)currentDecal)
			{
				if (currentDecal.isOverlay)
				{
					currentOverlay = GetAudioMapForMaterial(currentDecal.surface);
					if ((bool)hitInfo.collider)
					{
						FootstepSurface component = hitInfo.collider.GetComponent<FootstepSurface>();
						ChangeFSAudio(component ? GetAudioMapForMaterial(component.surface) : defaultAudio);
					}
					else
					{
						ChangeFSAudio(defaultAudio);
					}
				}
				else
				{
					ChangeFSAudio(GetAudioMapForMaterial(currentDecal.surface));
				}
			}
			else if ((bool)hitInfo.collider)
			{
				FootstepSurface component2 = hitInfo.collider.GetComponent<FootstepSurface>();
				ChangeFSAudio(component2 ? GetAudioMapForMaterial(component2.surface) : defaultAudio);
			}
			else
			{
				ChangeFSAudio(defaultAudio);
			}
		}

		private void OnTriggerStay(Collider other)
		{
			if (other.gameObject.layer == LayerMask.NameToLayer("DecalTriggers"))
			{
				currentDecal = other.gameObject.GetComponent<FootstepSurfaceDecal>();
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (other.gameObject.layer == LayerMask.NameToLayer("DecalTriggers"))
			{
				currentDecal = null;
				currentOverlay = null;
			}
		}

		/// <summary>
		/// Looks the map up again by name. A named entry other than the default replaces the
		/// argument, while a name that resolves to the default keeps the passed map as is.
		/// </summary>
		private void ChangeFSAudio(FootstepMaterialMap newMaterialMap)
		{
			if (GetAudioMapForMaterial(newMaterialMap.materialName) != defaultAudio)
			{
				currentAudioMap = GetAudioMapForMaterial(newMaterialMap.materialName);
			}
			else
			{
				currentAudioMap = newMaterialMap;
			}
		}

		/// <summary>
		/// Returns the first entry whose name matches exactly, or the default map for an unknown
		/// name.
		/// </summary>
		public FootstepMaterialMap GetAudioMapForMaterial(string materialMap)
		{
			FootstepMaterialMap footstepMaterialMap = _mappedAudio.audioMaterialMaps.Find((FootstepMaterialMap x) => x.materialName.Equals(materialMap));
			if (footstepMaterialMap == null)
			{
				return defaultAudio;
			}
			return footstepMaterialMap;
		}

		private void OnPlayerDeath(AttackerData attackerData)
		{
			turnSound.Stop(true);
		}

		private void OnGamePause()
		{
			UnityEngine.Debug.Log("Game paused in WalkingSound");
			turnSound.Stop(true);
		}

		private void OnGameUnpause()
		{
			turnSound.Play();
		}

		private void PlayLeftFootSound()
		{
			PlaySound();
		}

		private void PlayRightFootSound()
		{
			PlaySound();
		}

		/// <summary>
		/// The surface is resolved at the moment of the step. The step mode is stored before
		/// playing so that Play applies it to the fresh instance it creates. The overlay starts
		/// before the base sound, and both play at this object.
		/// </summary>
		private void PlaySound()
		{
			CheckSurface();
			currentAudioMap.materialSound.StoreParameter("ply_stepmode", currentStance.stepModeID);
			if (currentOverlay != null)
			{
				currentOverlay.materialSound.StoreParameter("ply_stepmode", currentStance.stepModeID);
				currentOverlay.materialSound.Play(base.gameObject);
			}
			currentAudioMap.materialSound.Play(base.gameObject);
			// Each step reports noise at a level taken from the stance: sprint, crouch or walk.
			noiseEmitter.BroadcastNoise(0.05f, GetWalkNoiseLevel());
		}
	}
}
