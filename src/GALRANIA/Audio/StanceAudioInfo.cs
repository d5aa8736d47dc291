/*
 * Serializable holder for a single float stance step mode value.
 */
using GALRANIA;
using GALRANIA.Streaming;
using MEC;
using UnityEngine;

namespace GALRANIA.Audio
{
	[System.Serializable]
	public class StanceAudioInfo
	{
		public float stepModeID;
	}
}
