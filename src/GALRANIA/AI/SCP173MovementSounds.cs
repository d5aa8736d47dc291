/*
 * Subscribes to the begin, end and per-step move events of the serialized SCP173Lerp while this
 * component is enabled. OnDisable removes the same three handlers, so a disabled component no
 * longer receives the pathfinder's calls.
 */
using System;
using System.Runtime.CompilerServices;
using GALRANIA.Audio;
using FMOD.Studio;
using Pathfinding;
using STOP_MODE = FMOD.Studio.STOP_MODE;
using Random = UnityEngine.Random;

namespace GALRANIA.AI
{
	using UnityEngine;

	public class SCP173MovementSounds : MonoBehaviour
	{
		[SerializeField] private SCP173Lerp _pathfinder;
		[SerializeField] private SoundEventData _dragSounds;


		private void OnEnable()
		{
			_pathfinder.onMoveBegin += OnMoveBegin;
			_pathfinder.onMoveEnd += OnMoveEnd;
			_pathfinder.onMoveUpdate += OnMoveUpdate;
		}

		private void OnDisable()
		{
			_pathfinder.onMoveBegin -= OnMoveBegin;
			_pathfinder.onMoveEnd -= OnMoveEnd;
			_pathfinder.onMoveUpdate -= OnMoveUpdate;
		}


		private void OnMoveBegin()
		{
		}
		private void OnMoveEnd()
		{
		}
		private void OnMoveUpdate(float distance, Vector3 beforeMove, Vector3 afterMove)
		{
		}
	}
}
