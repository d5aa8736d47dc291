using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;
using UnityEngine.Networking;
using MEC;
using Sirenix.OdinInspector;

namespace GALRANIA.Patreon {
	
	[CreateAssetMenu]
	public class PatronDatabase : ScriptableObject {
		
		[SerializeField, FilterSearch]
		private List<Patron> _patrons;

		public List<Patron> patrons { get { return _patrons; } }

		private bool showOfficePatrons;
		
		private List<Patron> _officePatrons;

		[SerializeField]
		private string lastSyncDate;


		/// <summary>
		/// Rebuilds the office list each time the asset is enabled, so edits made later are not
		/// picked up until then.
		/// </summary>
		private void OnEnable() {
			this.UpdateOfficePatronList();
		}

		private void UpdateOfficePatronList() {
			this._officePatrons = new List<Patron>();
			
			for (int i = 0; i < this._patrons.Count; i++) {
				if (PatronCanHaveOffice(patrons[i])) {
					
					_officePatrons.Add(patrons[i]);
				}
			}
		}
		
		/// <summary>
		/// Updates an existing patron by id, else adds a new one; matching on id prevents
		/// duplicates.
		/// </summary>
		public void InsertPatronData(JSONNode patronData) {			
			var patronId = (string) patronData["id"];

			//look the patron up by id
			var patron = _patrons.Find(x => x.patronId.Equals(patronId));

			//they're already in the database, let's update
			if (patron != null) {
				patron.Update(patronData);
				return;
			}

			//we're instantiating the patron for the first time, and need to update the serialized lists
			var newPatron = new Patron(patronData);
			_patrons.Add(newPatron);
		}

		public Patron GetPatronForOfficeKey(string keyToCheck) {
			// Patrons with a null office key are skipped rather than compared.
			return this._patrons.FirstOrDefault(x => x.officeKey != null && x.officeKey.Equals(keyToCheck));
		}
		
		
		public static bool PatronCanHaveOffice(Patron p) {
			// A current or past pledge of 25 or more makes a patron eligible for an office.
			return p.pledgeAmount >= 25 || p.highestAmountPledged >= 25;
		}
	}
}
