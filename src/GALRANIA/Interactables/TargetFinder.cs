/*
 * Finds what the player can interact with. GetTargets clears the last results, then tries four
 * checks in priority order and stops at the first that succeeds: a centre ray from the camera, a
 * wider box cast, an interactable area set by enter and exit messages, and a sphere overlap. The
 * sphere results are filtered by line of sight and by each object's any-angle flag. The result is
 * returned and kept in currentTargetType. Callers then read the matching target field or call
 * GetBestTargetInRange. Several checks overwrite the shared newObjectToTarget field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GALRANIA.Utils;
using GALRANIA.Messages;

namespace GALRANIA.Interactables
{
	public class TargetFinder : MonoBehaviour
	{
		/// <summary>
		/// Clear does not touch this field; it is set by the enter-area message and reset only by
		/// the exit-area message.
		/// </summary>
		public InteractableTarget	areaTarget;
		public InteractableTarget	directTarget;
		public InteractableTarget	indirectTarget;
		/// <summary>
		/// Filled only when GetTargets reaches the sphere step; after a direct, indirect or area
		/// result it stays empty from Clear.
		/// </summary>
		public List<InteractColliderData> interactables;

		[SerializeField] float 		_interactDistance = 2f;
		[SerializeField] LayerMask	_interactionLayer;
		[SerializeField] LayerMask	_checkRaycastLayers;
		[SerializeField] Camera		_playerCamera;

		public TargetType currentTargetType { get; private set; }

		Collider[] 			nearbyObjects;
		InteractableArea 	currentInteractableArea;
		InteractableObject	newObjectToTarget;

		bool isInInteractableArea 
		{
			get { return currentInteractableArea != null; }
		}

		void Awake()
		{
			// The overlap buffer holds at most ten colliders, so any further colliders in range
			// are dropped.
			nearbyObjects = new Collider[10];
			interactables = new List<InteractColliderData>();
			Messenger.AddListener<InteractableArea>(InteractionEvents.OnEnterInteractableArea, OnEnterInteractableArea);
			Messenger.AddListener(InteractionEvents.OnExitInteractableArea, OnExitInteractableArea);
		}

		void OnEnterInteractableArea(InteractableArea area)
		{
			currentInteractableArea = area;
			areaTarget = new InteractableTarget(area, new InteractColliderData(area.interactCollider, _playerCamera.transform), TargetType.area);
		}

		void OnExitInteractableArea()
		{
			currentInteractableArea = null;
			areaTarget = new InteractableTarget();
		}

		/// <summary>
		/// Leaves areaTarget and currentTargetType as they were.
		/// </summary>
		public void Clear()
		{
			directTarget = new InteractableTarget();
			indirectTarget = new InteractableTarget();
			interactables.Clear();
			newObjectToTarget = null;
		}

		/// <summary>
		/// Process targets. Returns the type of target found this frame.
		/// </summary>
		public TargetType GetTargets()
		{
			Clear();

			if (CheckDirectInteraction())
			{
				currentTargetType = TargetType.direct;
				return currentTargetType;
			}
			
			if (CheckIndirectInteraction())
			{
				currentTargetType = TargetType.indirect;
				return currentTargetType;
			}
			
			if (isInInteractableArea)
			{
				currentTargetType = TargetType.area;
				return currentTargetType;
			}

			GetOtherTargetsInInteractRange();

			if (interactables.Count > 0)
			{
				currentTargetType = TargetType.closestInSphere;
				return currentTargetType;
			}

			currentTargetType = TargetType.none;
			return currentTargetType;
		}

		public bool CheckIfDirectTarget(Collider collider)
		{
			RaycastHit hit;

			Ray r = new Ray(_playerCamera.transform.position, _playerCamera.transform.forward);
			
			// True only when the first non-trigger hit within range is this collider; anything in
			// front of it makes the result false.
			if (Physics.Raycast(r, out hit, _interactDistance, _checkRaycastLayers, QueryTriggerInteraction.Ignore))
			{
				if (hit.collider == collider)
					return true;
			}

			return false;
		}

		bool CheckDirectInteraction()
		{
			RaycastHit hit;

			Ray ray = new Ray(_playerCamera.transform.position, _playerCamera.transform.forward);

			Debug.DrawRay(ray.origin, ray.direction = ray.direction * _interactDistance, Color.green, 0.25f);

			// The ray tests _checkRaycastLayers, so other geometry can block it. The hit counts
			// only if its collider is on an interactable layer.
			if (Physics.Raycast(ray, out hit, _interactDistance, _checkRaycastLayers, QueryTriggerInteraction.Ignore))
			{
				if (ColliderIsOnInteractLayer(hit.collider) == false) 
					return false;

				newObjectToTarget = hit.collider.GetComponent<InteractableObject>();

				if (newObjectToTarget == null) 
				{
					Debug.LogError("Error, object was on Interactable layer but did not have InteractableObject component");
					return false;
				}

				directTarget = new InteractableTarget(newObjectToTarget, new InteractColliderData(hit.collider, _playerCamera.transform), TargetType.direct);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Instead of ray-casting in the direct center of the screen, 
		/// why not a friendlier window to detect close-proximity interaction to the player?
		/// </summary>
		/// <returns></returns>
		bool CheckIndirectInteraction()
		{
			RaycastHit hit;

			Ray ray = new Ray(_playerCamera.transform.position, _playerCamera.transform.forward);

			// Sweeps a world-aligned box with half-extents 0.15 by 0.15 by 0.05 along the camera
			// forward. Its reach is one unit more than the ray's: with _interactDistance 2, it
			// reaches 3.
			if (Physics.BoxCast(_playerCamera.transform.position, new Vector3(.15f, .15f, .05f),
				                     ray.direction, out hit, Quaternion.identity, _interactDistance + 1f, _checkRaycastLayers, QueryTriggerInteraction.Ignore))
			{
				if (ColliderIsOnInteractLayer(hit.collider) == false) 
					return false;

				newObjectToTarget = hit.collider.GetComponent<InteractableObject>();

				if (newObjectToTarget == null) 
				{
					Debug.LogError("Error, object was on Interactable layer but did not have InteractableObject component");
					return false;
				}

				indirectTarget = new InteractableTarget(newObjectToTarget, new InteractColliderData(hit.collider, _playerCamera.transform), TargetType.indirect);
				return true;
			}
			
			return false;
		}

		void GetOtherTargetsInInteractRange()
		{
			interactables.Clear();

			// OverlapSphereNonAlloc does not clear unused slots. Its returned count is ignored
			// here, so wiping the buffer first lets the null checks below skip stale colliders
			// from the previous call.
			Array.Clear(nearbyObjects, 0, nearbyObjects.Length);

			// The sphere is centred on this object's transform, while the line-of-sight checks
			// that follow start at the camera.
			Physics.OverlapSphereNonAlloc(transform.position, _interactDistance, nearbyObjects, _interactionLayer);

			for (int i = 0; i < nearbyObjects.Length; i++)
			{
				if (nearbyObjects[i] != null)
				{
					if (CanTargetInteractableInSphere(nearbyObjects[i]))
					{
						interactables.Add(new InteractColliderData(nearbyObjects[i], _playerCamera.transform));
					}
				}
			}
		}

		/// <summary>
		/// Performs a raycast attempt from the player's position to the closest point on the collider 
		/// to determine if a targeted object is in range.
		/// </summary>
		/// <returns></returns>
		public bool CanTargetInteractableInSphere(Collider target)
		{
			RaycastHit hit;

			// Aims at the collider's closest point to the camera, not its centre, so a large
			// collider can be reached by its near edge.
			Vector3 v = target.ClosestPoint(_playerCamera.transform.position) - _playerCamera.transform.position;

			Ray r = new Ray(_playerCamera.transform.position, v);

			if (Physics.Raycast(r, out hit, _interactDistance, _checkRaycastLayers, QueryTriggerInteraction.Ignore))
			{
				Debug.DrawRay(r.origin,  hit.point - r.origin, Color.green);
				Debug.DrawRay(r.origin, v, Color.blue);

				// Some other collider is hit first and blocks the line of sight.
				if (target != hit.collider)
				{
					return false;
				}

				if (ColliderIsOnInteractLayer(hit.collider))
				{
					newObjectToTarget = target.GetComponent<InteractableObject>();

					if (newObjectToTarget == null)
					{
						Debug.LogError("Error, object was on Interactable layer but did not have InteractableObject component");
						return false;
					}

					// The target is built only to read its any-angle flag. Objects without that
					// flag never enter the sphere list, and newObjectToTarget is overwritten as a
					// side effect.
					InteractableTarget newTarget = new InteractableTarget(newObjectToTarget, new InteractColliderData(target, _playerCamera.transform), TargetType.closestInSphere);

					return newTarget.allowAnyInteractAngle;
				}
			}

			return false;
		}

		/// <summary>
		/// Angle in degrees, from 0 to 180, between the camera forward and the direction to the
		/// collider's closest point. An object straight ahead gives 0 and one directly to the side
		/// gives 90.
		/// </summary>
		public float GetInteractAngle(InteractColliderData data)
		{
			Vector3 c = _playerCamera.transform.forward;
			Vector3 t = data.closestColliderPosition - _playerCamera.transform.position;

			return Vector3.Angle(c, t);
		}

		/// <summary>
		/// Compares object references, and only against objects gathered on the last sphere pass.
		/// </summary>
		public bool TargetIsInRange(GameObject obj)
		{
			for (int i = 0; i < interactables.Count; i++)
			{
				if (interactables[i].targetObject == obj)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Chooses the entry with the smallest view angle, and ties keep the earlier entry: angles
		/// 30, 10, 10 pick the second. It returns an empty target when the list is empty or the
		/// chosen object lacks an InteractableObject.
		/// </summary>
		public InteractableTarget GetBestTargetInRange()
		{
			if (interactables.Count == 0)
				return new InteractableTarget();

			float lowestAngle = GetInteractAngle(interactables[0]);
			InteractColliderData newTarget = interactables[0];

			for (int i = 1; i < interactables.Count; i++)
			{
				float angle = GetInteractAngle(interactables[i]);

				if (angle < lowestAngle)
				{
					lowestAngle = angle;
					newTarget = interactables[i];
				}
			}

			newObjectToTarget = newTarget.targetObject.GetComponent<InteractableObject>();

			if (newObjectToTarget == null)
			{
				Debug.LogError("Error, object was on Interactable layer but did not have InteractableObject component");
				return new InteractableTarget();
			}

			return new InteractableTarget(newObjectToTarget, newTarget, TargetType.closestInSphere);
		}
	
		/// <summary>
		/// Accepts a collider on either of the two named layers.
		/// </summary>
		bool ColliderIsOnInteractLayer(Collider collider)
		{
			return collider.CheckColliderLayer("InteractableObject")
				|| collider.CheckColliderLayer("InteractableObjectNoCollision");
		}
	}
}
