/*
 * Swaps one material slot on a renderer for a mapped emissive material and can recolour a point
 * light to match. OnStreamableEnable records the slot's starting material and, when usePointLight
 * is set, the light's colour. ResetEmissive restores both. It relies on OnStreamableEnable having
 * run first, because the values it restores are only captured there. Both ToggleEmissive and
 * ResetEmissive go through SwitchEmissiveMaterial, which replaces the slot at
 * emissiveMaterialPosition.
 */
using UnityEngine;
using GALRANIA.Streaming;

namespace GALRANIA.Interactables.Components
{
	public class ToggleEmissiveComponent : SimpleStreamableObject
	{
		Material startingEmissive;

		[SerializeField] Renderer emissiveRenderer;
		[SerializeField] bool	usePointLight;
		[SerializeField] Light	pointLight;

		Color originalLightColor;

		[SerializeField] int	emissiveMaterialPosition;

		public override void OnStreamableEnable(IStreamableParent parent)
		{
			if (emissiveRenderer == null)
			{
				// Falls back to a renderer on this object when none is assigned in the Inspector.
				emissiveRenderer = GetComponent<Renderer>();
			}

			startingEmissive = emissiveRenderer.materials[emissiveMaterialPosition];

			if (usePointLight)
			{
				if (pointLight == null)
				{
					// Takes the first Light found on this object or its children when none is
					// assigned.
					pointLight = GetComponentInChildren<Light>();
				}

				originalLightColor = pointLight.color;
			}
		}

		/// <summary>
		/// Returns early only when there is no renderer; the point light is recoloured only when
		/// usePointLight is set.
		/// </summary>
		public void ToggleEmissive(MappedEmissive emissive)
		{
			if (emissiveRenderer == null)
			{
				return;
			}

			SwitchEmissiveMaterial(emissive.material);

			if (usePointLight)
			{
				pointLight.color = emissive.lightColor;
			}
		}

		public void ResetEmissive()
		{			
			SwitchEmissiveMaterial(startingEmissive);

			if (usePointLight)
			{
				pointLight.color = originalLightColor;
			}
		}

		/// <summary>
		/// Renderer.materials returns an array copy, so the slot is changed in that array and the
		/// whole array is assigned back. Changing an element without reassigning it would not reach
		/// the renderer.
		/// </summary>
		void SwitchEmissiveMaterial(Material mat)
		{
			Material[] materials = new Material[emissiveRenderer.materials.Length];
			materials = emissiveRenderer.materials;
			materials[emissiveMaterialPosition] = mat;

			emissiveRenderer.materials = materials;
		}

	}
}
