/*
 * Holds a serializable float range and returns random values drawn from it.
 */
using UnityEngine;
using System;
[System.Serializable]
public class MinMax {
	[SerializeField]
	public float min;
	[SerializeField]
	public float max;

	public float Get(){
		// Named in full because System also declares Random; both ends of the float range can be
		// returned.
		return UnityEngine.Random.Range (min, max);
	}

	public MinMax(float min, float max){
		this.min = min;
		this.max = max;
	}
}
