/*
 * Base for strategies that set a player's transform inside a generated map.
 */
using System;
using GALRANIA.Utils;
using Sirenix.OdinInspector;
using UnityEngine;

namespace GALRANIA.WorldGen
{
	[Serializable]
	public abstract class PlayerPlacer
	{
		public abstract void Place(GeneratedMap map, Transform playerTransform);
	}
}
