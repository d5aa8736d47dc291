/*
 * Serializable record of one patron, holding IDs, name, pledge amounts, declined date and office
 * key. It is built either from a JSON node or from a manually entered PatronAdder. Update
 * refreshes everything but the IDs from JSON, and GetHighestPatronTier ranks the patron by highest
 * pledge.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.Serialization;

namespace GALRANIA.Patreon {
	[System.Serializable]
	public class Patron {

		[SerializeField]
		private string _patronId;

		[SerializeField, FormerlySerializedAs("_id")]
		private string _userId;

		[SerializeField]
		private string _name;

		[SerializeField, Tooltip("Use this to override a patron's default name with their preferred one")]
		private string _preferredName;

		[SerializeField]
		private float _pledgeAmount;

		[SerializeField]
		private float _highestAmountPledged;
		
		[SerializeField]
		private float _lifetimePledgeAmount;

		[SerializeField]
		private string _declinedDate;

		[SerializeField]
		private string _officeKey;

		public string patronId { get { return _patronId; } }
		public string id { get { return _userId; } }
		public string name { get { return _name; } }
		
		/// <summary>
		/// Falls back to name when the preferred name is null or empty.
		/// </summary>
		public string preferredName {
			get {
				return string.IsNullOrEmpty(_preferredName) ? name : _preferredName;
			}
		}
		
		public float pledgeAmount {
			get {
				return _pledgeAmount;
			}
		}

		public float highestAmountPledged {
			get {
				return _highestAmountPledged;
			}
		}
		

		/// <summary>
		/// Only a null declined date counts as active; any string, even an empty one, gives false.
		/// </summary>
		public bool isActivePatron {
			get {
				return _declinedDate == null ? true : false;
			}
		}

		public string officeKey {
			get {
				return _officeKey;
			}
		}
		
		
		/// <summary>
		/// IDs are set only here; Update never changes them.
		/// </summary>
		public Patron(JSONNode patronData) {
			this._patronId = (string)patronData["id"];
			this._userId = (string)patronData["userId"];
			
			this.Update(patronData);
		}

		/// <summary>
		/// Gets fresh random GUIDs for the user ID and the office key, and the highest pledge
		/// starts equal to the current pledge; _patronId stays unset.
		/// </summary>
		public Patron(PatronAdder patronAdder) {
			this._userId = System.Guid.NewGuid().ToString();

			_name = patronAdder.name;
			_pledgeAmount = patronAdder.pledgeAmount;
			this._highestAmountPledged = _pledgeAmount;
			_lifetimePledgeAmount = patronAdder.lifetimePledgeAmount;
			this._officeKey = System.Guid.NewGuid().ToString();
		}


		public void Update(JSONNode patronData) {
			this._name = (string)patronData["full_name"];
			this._pledgeAmount = (float)patronData["currentPledge"];
			this._highestAmountPledged = (float)patronData["maxPledge"];
			this._lifetimePledgeAmount = (float)patronData["totalPledge"];
			this._officeKey = (string)patronData["office_key"];
		}
		
		/// <summary>
		/// Thresholds are tested from highest down and the first match wins, e.g. 30 passes 25 but
		/// not 35 and gives ContainmentSpecialist; under 5 gives JuniorStaff.
		/// </summary>
		public PatronTier GetHighestPatronTier() {
			if (_highestAmountPledged >= 50) {
				return PatronTier.EliteTacticalPersonnel;	
			}

			if (_highestAmountPledged >= 35) {
				return PatronTier.SeniorContainmentSpecialist;
			}

			if (_highestAmountPledged >= 25) {
				return PatronTier.ContainmentSpecialist;
			}

			if (_highestAmountPledged >= 10) {
				return PatronTier.TacticalResponsePersonnel;
			}

			if (_highestAmountPledged >= 5) {
				return PatronTier.Agent;
			}

			return PatronTier.JuniorStaff;
		}
		
	}
}
