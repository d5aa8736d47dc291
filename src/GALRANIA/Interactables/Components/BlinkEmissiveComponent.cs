/*
 * Caches a renderer's emission colour on Awake; BlinkEmissive tweens that colour up by
 * blinkMultiplier, then back to the cached value, each leg taking blinkDuration seconds.
 */
using UnityEngine;
using DG.Tweening;

namespace GALRANIA.Interactables.Components
{
	public class BlinkEmissiveComponent : MonoBehaviour
	{
		public float blinkMultiplier = 2f;
		public float blinkDuration = .1f;

		Color originalEmissive;
		Renderer emissiveRenderer;

		void Awake()
		{
			emissiveRenderer = GetComponent<Renderer>();

			originalEmissive = emissiveRenderer.material.GetColor("_EmissionColor");
		}

		public void BlinkEmissive()
		{
			// Colour times float scales all four channels, alpha included: with multiplier 2,
			// (0.5, 0.2, 0, 1) becomes (1, 0.4, 0, 2).
			Color newEmissive = originalEmissive * blinkMultiplier;
			DOTween.To(() => emissiveRenderer.material.GetColor("_EmissionColor"), x => emissiveRenderer.material.SetColor("_EmissionColor", x), newEmissive, blinkDuration)
				.OnComplete(() => DOTween.To(() => emissiveRenderer.material.GetColor("_EmissionColor"), x => emissiveRenderer.material.SetColor("_EmissionColor", x), originalEmissive, blinkDuration));
		}

	}
}
