/*
 * Writes an office's name and role into two TextMeshPro texts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.Patreon {
	public class ExteriorOfficeLabel : MonoBehaviour {

		/// <summary>
		/// FormerlySerializedAs keeps references saved under the old field name.
		/// </summary>
		[SerializeField, FormerlySerializedAs("_textComponent")]
		private TextMeshPro _nameText;

		[SerializeField]
		private TextMeshPro _roleText;


		public void SetText(string name, string role) {
			(_nameText).text = name;
			(_roleText).text = role;
		}


	}
}
