/*
 * A test IStreamableParent built from its own transform, with a fixed key string. Awake adds a
 * SECTR_Sector, which parentSector finds through GetComponent; OnDestroy removes that sector
 * immediately with DestroyImmediate.
 */
using System.Collections.Generic;
using GALRANIA.Utils;
using MEC;
using TerrainComposer2;
using UnityEngine;
using UnityEngine.Events;

namespace GALRANIA.Streaming
{
	public class PrecombineTestParent : MonoBehaviour, IStreamableParent
	{
		private SECTR_Sector testSector;

		public RotateAngle parentAngle { get { return Utilities.GetRotateAngle(transform.position); } }
		public Transform worldPosition { get { return transform; } }
		public SECTR_Sector parentSector { get { return GetComponent<SECTR_Sector>(); } }
		public bool isPlaced => true;
		public string deterministicSaveKey => "NOT_A_REAL_KEY";
		private void Awake()
        {
			testSector = gameObject.AddComponent<SECTR_Sector>();
		}

		private IEnumerator<float> _Load()
		{
			yield return Timing.WaitForOneFrame;
		}

		private void OnDestroy()
		{
			DestroyImmediate(testSector);
		}
	}
}
