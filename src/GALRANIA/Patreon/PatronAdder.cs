/// This class is used to add patrons that have dropped patronage on Patreon manually - e.g. to give credit for their pledge

namespace GALRANIA.Patreon {
	/// <summary>
	/// Entry for a supporter added by hand, e.g. to credit someone who has stopped pledging.
	/// </summary>
	[System.Serializable]
	public class PatronAdder {

		public string name;
		/// <summary>
		/// Whole numbers here, copied into the float pledge fields of Patron.
		/// </summary>
		public int pledgeAmount;
		public int lifetimePledgeAmount;
		public string email;
		
		
		
	}//end(patronAdder)
	
}//end namespace
