/*
 * Two small data holders: a serializable reference naming a cluster by id and display name,
 * readable but not settable from code, and a chunk pairing a list of inserted rooms with a start
 * and end value.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Events;

namespace GALRANIA.WorldGen
{
	[Serializable]
	public class ClusterReference
	{
		/// <summary>
		/// Private fields with SerializeField are saved by Unity and shown in the inspector, so
		/// values are set there; code reads them through the properties below.
		/// </summary>
		[SerializeField]
		private string _clusterId;
		[SerializeField]
		private string _clusterName;
		public string clusterId => _clusterId;
		public string clusterName => _clusterName;
	}
	
	/// <summary>
	/// chunkStart and chunkEnd are fixed once built; the room list is kept by reference.
	/// </summary>
	public class ClusterChunk
	{
		public List<InsertedRoom> chunkRooms;
		public int chunkStart { get; private set; }
		public int chunkEnd { get; private set; }

		public ClusterChunk(List<InsertedRoom> chunkRooms, int chunkStart, int chunkEnd)
		{
			this.chunkStart = chunkStart;
			this.chunkEnd = chunkEnd;
			this.chunkRooms = chunkRooms;
		}
	}
}
