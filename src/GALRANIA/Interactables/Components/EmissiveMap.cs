/*
 * Defines two assets. A MappedEmissive pairs a material with a light colour under a name, and an
 * EmissiveMap holds a serialized list of them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GALRANIA.Interactables.Components
{
	[System.Serializable]
	[CreateAssetMenu( menuName = "CB/GameAssets/Mapped Emissive")]
	public class MappedEmissive : ScriptableObject
	{
		public string name;
		public Material material;
		public Color lightColor;
	}

	[CreateAssetMenu(menuName = "CB/GameAssets/EmissiveMap")]
	public class EmissiveMap : ScriptableObject
	{
		[SerializeField] List<MappedEmissive> _emissives;

		public List<MappedEmissive> emissives
		{
			// Returns the serialized list itself rather than a copy.
			get { return _emissives; }
		}
	}
}
