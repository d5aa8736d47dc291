/*
 * Shows a serialized name and role on two TextMeshPro meshes each time it is enabled, and lets a
 * caller replace both.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.Patreon {
	
	public class Nameplate : MonoBehaviour {
		
		[SerializeField]
		private string _name;

		[SerializeField]
		private string _role;

		[SerializeField]
		private TextMeshPro _nameMesh;

		[SerializeField]
		private TextMeshPro _roleMesh;

		public string patronName { get { return _name; } }
		public string patronRole { get { return _role; } }

		private void SetText() {
			_nameMesh.text = _name;
			_roleMesh.text = _role;
		}
		
		private void OnEnable() {
			SetText();
		}

		/// <summary>
		/// Replaces the stored values as well, so later enables keep the override instead of the
		/// inspector text.
		/// </summary>
		public void OverrideText(string name, string role) {
			_name = name;
			_role = role;
			SetText();
		}
	}
}
