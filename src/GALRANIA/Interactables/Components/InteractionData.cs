/*
 * Holds the serializable interaction settings for one interactable. These are an icon override,
 * action and context text, an any-angle flag and a fixed screen placement for the icon. Everything
 * is read through getter properties. Only the two text strings can change after serialization,
 * through SetText or the text constructor.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.Interactables.Components
{
	[System.Serializable]
	public class InteractionData
	{
		[SerializeField, Tooltip("Should we override the default interact icon?")] bool _overrideIcon;
		[SerializeField] Sprite _icon;

		[SerializeField] bool _hasText;
		[SerializeField] string _actionText;
		[SerializeField] string _contextText;

		/// <summary>
		/// FormerlySerializedAs lets values saved under the old field name load into this field.
		/// </summary>
		[SerializeField, Tooltip("When true, you can interact with this without having to look at it. Good for doors and other things you might need to use while keeping an eye on 173.")]
		[FormerlySerializedAs("_allowInteractionBehind")] bool _allowInteractionFromAnyAngle;

		[SerializeField, Tooltip("Instead of placing the icon on the interactable collider, specify a custom icon placement")]
		bool	_overrideIconPlacement;
		/// <summary>
		/// Stored as-is here; this class does not tie it to _overrideIconPlacement or clamp it to
		/// the recommended 0.1 to 0.9 range.
		/// </summary>
		[SerializeField, Tooltip("Specify the position on the screen to put the icon & text (recommend between 0.1 and 0.9 for best results)")]
		Vector2	_staticIconPlacement;

		public bool overrideIcon { get { return _overrideIcon; } }
		public Sprite icon { get { return _icon; } }

		public bool hasText { get { return _hasText; } }
		public string actionText { get { return _actionText; } }
		public string contextText { get { return _contextText; } }

		//When true, allows the player to interact with the object without having to look at it
		public bool allowInteractionFromAnyAngle { get { return _allowInteractionFromAnyAngle;} }
		
		public bool overrideIconPlacement { get { return _overrideIconPlacement; } }
		public Vector2 staticIconPlacement { get { return _staticIconPlacement; } }

		/// <summary>
		/// Replaces both strings but leaves _hasText alone, so whether the text is shown still
		/// depends on that separate flag.
		/// </summary>
		public void SetText(string actionText, string contextText)
		{
			_actionText = actionText;
			_contextText = contextText;
		}

		public InteractionData() { }
		/// <summary>
		/// Sets only the two strings; _hasText and every other field keep their default values, so
		/// _hasText stays false.
		/// </summary>
		public InteractionData(string actionText, string contextText)
		{
			_actionText = actionText;
			_contextText = contextText;
		}
	}
}
