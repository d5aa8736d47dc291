/*
 * A database reference for patrons, adding nothing to DatabaseReference's constructor.
 */
using System;

namespace GALRANIA.Inventory
{
	[Serializable]
	public class PatronReference : DatabaseReference
	{
		public PatronReference(string ID, string name) : base(ID, name)
		{
		}
	}
}
