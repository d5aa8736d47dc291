/*
 * Serializable settings for one cluster's generation. The direction property folds up and down
 * into vertical, and every other grid direction into horizontal.
 */
using System;
using UnityEngine;

namespace GALRANIA.WorldGen
{
	[Serializable]
	public struct RGClusterGenerationParams
	{
		public GridDirection generationDirectionFromCoreRoom;
	
		public int coreRoomSize;
		public int coreRoomConnectorLength;

		public VectorXZ roomsPerChunk; // Determines the range of numbers of rooms per chunk

		public bool specifyClusterWidth;
		public int clusterWidth;
		public float shiftClusterCells;

		public GenerationDirection direction
		{
			get
			{
				switch (generationDirectionFromCoreRoom)
				{
					case GridDirection.up:
					case GridDirection.down:
						return GenerationDirection.vertical;
					default:
						return GenerationDirection.horizontal;
				}
			}
		}

		/// <summary>
		/// Uses integer division, so a core room size of 5 gives 5 / 2 + 1 = 3.
		/// </summary>
		public int coreRoomOffset
		{
			get { return ((coreRoomSize / 2) + 1); }
		}
	}
}
