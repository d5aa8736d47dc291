using System.Collections.Generic;
using GALRANIA.Utils;
using System;
using GALRANIA.SaveLoad;
using JetBrains.Annotations;
using UnityEngine;
using System.Linq;
using Sirenix.Serialization;
using Sirenix.Utilities;

namespace GALRANIA.Streaming.RadialGridMap
{
	/// <summary>
	/// This class works kind of like a bible of the level and its core is a map that shows what rooms are next to which rooms
	/// </summary>
	/// <seealso cref="StreamableFactoryRadial"/>
	/// <seealso cref="RadialGridMapSaveData"/>
	[UsedImplicitly(ImplicitUseTargetFlags.Members)]
	[Serializable]
	public class StreamedRoomMap
	{
		/// <summary>
		/// Maps each room to its adjacent rooms; the adjacency is taken as given and not made
		/// symmetric.
		/// </summary>
		private Dictionary<RoomPrefab, List<RoomPrefab>> _neighborMap;

		private HashSet<PrecombineLoader> _streamedRoomSet;

		/// <summary>
		/// A mapping of every room to a precombine handler it owns a reference to versus dynamically grabbing precombine handler references at layload time
		/// </summary>
		private Dictionary<RoomPrefab, List<PrecombineHandler>> _precombineHandlerMap;

		public Dictionary<RoomPrefab, List<RoomPrefab>> map => _neighborMap;

		public HashSet<PrecombineLoader> streamedRoomSet => _streamedRoomSet;

		public Dictionary<RoomPrefab, List<PrecombineHandler>> precombineHandlerMap => _precombineHandlerMap;

		/// <summary>
		/// Minimal constructor
		/// </summary>
		/// <param name="map"></param>
		/// <param name="roomSet"></param>
		public StreamedRoomMap(Dictionary<RoomPrefab, List<RoomPrefab>> map, HashSet<PrecombineLoader> roomSet)
		{
			_neighborMap = map;
			_streamedRoomSet = roomSet;
		}

		/// <summary>
		/// Using the neighbors map, work out the precombine handlers for each room and save them into a dictionary upon level loads.
		/// </summary>
		public void BakePrecombineHandlerMap(int neighborDistance = 1)
		{
			Debug.Log("Baking precombine handler map with neighbor distance: " + neighborDistance);
			_precombineHandlerMap = new Dictionary<RoomPrefab, List<PrecombineHandler>>(_neighborMap.Count);

			for (int i = 0; i < _neighborMap.Keys.Count; i++)
			{
				RoomPrefab currentRoom = _neighborMap.Keys.ElementAt(i);
				// ElementAt on Keys is linear, so this loop costs quadratic time in the room
				// count.
				_precombineHandlerMap[currentRoom] = GetStreamableNeighbors(currentRoom, neighborDistance).ToList();
			}
		}

		/// <summary>
		/// Given a room, search in the neighbor map to find all its neighbors and send back a list
		/// </summary>
		/// <param name="room"></param>
		/// <param name="distance"></param>
		/// <returns></returns>
		private HashSet<PrecombineHandler> GetStreamableNeighbors(RoomPrefab room, int distance = 1)
		{
			// A set, so rooms reached by more than one path give one handler; the room itself is
			// included only if a neighbor path leads back to it.
			HashSet<PrecombineHandler> list = new HashSet<PrecombineHandler>();
			//add the neighbor immediately
			list.AddRange(_neighborMap[room].Select((x) =>
			{
				// A null handler is logged but still added, so the result can contain null.
				if (x.precombineLoader.precombineHandler == null)
				{
					Debug.LogError("Precombine handler for " + room.name + "is null");
				}
				return x.precombineLoader.precombineHandler;
			}).ToList());
			//recursively go through the following neighbors if we are going more than to the following neighbor
			if (distance > 1)
			{
				// The recursion has no visited set, so its cost grows as roughly degree to the
				// power of distance; with 4 neighbors and distance 3 that is 4 + 16 + 64 lookups.
				foreach (var neighbor in map[room])
				{
					// A neighbor that is not a key in the map throws KeyNotFoundException.
					list.AddRange(GetStreamableNeighbors(neighbor, distance - 1));
				}
			}
			return list;
		}

		/// <summary>
		/// Simply check if a room is in the neighbor map or not
		/// </summary>
		/// <param name="room"></param>
		/// <returns></returns>
		public bool ContainsRoom(RoomPrefab room)
		{
			// This checks the baked map, which is null until BakePrecombineHandlerMap has run.
			return _precombineHandlerMap.ContainsKey(room);
		}
	}
}
