/*
 * Refers to one material slot of a renderer by index. GetMaterial reads renderer.materials at that
 * index, so an index past the slot count throws.
 */
using System;
using UnityEngine;

namespace GALRANIA.Interactables.Components
{
	[Serializable]
	public class IndexedMaterial
	{
		[SerializeField] Renderer	_renderer;
		[SerializeField, Range(0f, 100f)] int	_materialIndex;

		public Material GetMaterial()
		{
			try
			{
				return _renderer.materials[_materialIndex];
			}
			catch (ArgumentOutOfRangeException e)
			{
				throw e;
			}
		}
	}
}
