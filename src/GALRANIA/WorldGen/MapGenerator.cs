/*
 * Abstract base for map generators: Map starts Generate with the game's seed hash, polls
 * isGenerating once per frame until it is false, then reads generatedMap and takes its services
 * from GetServiceInstances.
 */
using System.Collections.Generic;
using GALRANIA.Utils;
using Newtonsoft.Json;
using Pathfinding;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Serialization;
using Utils = GALRANIA.Utils.Utilities;
using GALRANIA.World;
using Utilities = GALRANIA.Utils.Utilities;

namespace GALRANIA.WorldGen
{
	public abstract class MapGenerator : SerializedScriptableObject
	{
		[OdinSerialize]
		public PlayerPlacer placer;
		public bool isGenerating { get; protected set; }
		public bool isGenerated { get; protected set; }
		public GeneratedMap generatedMap { get; protected set; }
		public abstract void Generate(int seedHash);
		public abstract List<IMapService> GetServiceInstances();
	}
}
