/*
 * Sorts the patrons of an assigned database into five tier lists by highest pledge, using the same
 * thresholds as Patron.GetHighestPatronTier: 50, 35, 25, 10 and 5.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Patreon {

	public class CreditsGenerator : ScriptableObject {
		
		[SerializeField]
		private TextAsset _creditsFile;

		[SerializeField]
		private PatronDatabase _database;

		public void GenerateCreditsFile() {
			
			// Both references are set in the inspector; with either missing it logs an error and
			// stops.
			if (_creditsFile == null || _database == null) {
				Debug.LogError("Cannot generate credits with missing file and / or database.");
				return;
			}

			var tier1Names = new List<string>();
			var tier2Names = new List<string>();
			var tier3Names = new List<string>();
			var tier4Names = new List<string>();
			var tier5Names = new List<string>();
			var otherNames = new List<string>();
			
			foreach (var patron in _database.patrons) {
				var highestPledge = patron.highestAmountPledged;

				// Thresholds are tested from highest down, so each patron lands in one list only,
				// e.g. 30 goes to tier 3; pledges under 5 go into none.
				if (highestPledge >= 50f) {
					tier1Names.Add(patron.preferredName);
				} else if (highestPledge >= 35f) {
					tier2Names.Add(patron.preferredName);
				} else if (highestPledge >= 25f) {
					tier3Names.Add(patron.preferredName);
				} else if (highestPledge >= 10f) {
					tier4Names.Add(patron.preferredName);
				} else if (highestPledge >= 5f) {
					tier5Names.Add(patron.preferredName);
				}
			}



		}
	}


}
