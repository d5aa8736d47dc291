/*
 * Stores one InteractionData as an asset. The data property returns that same instance, so SetText
 * through it changes the asset's data.
 */
using UnityEngine;

namespace GALRANIA.Interactables.Components
{
	[CreateAssetMenu( menuName = "CB/Game Assets/InteractionDataAsset")]
	public class InteractionDataAsset : ScriptableObject
	{
		[SerializeField] InteractionData _interactionData;

		public InteractionData data { get { return _interactionData; } }
	}
}
