using System.Collections.Generic;

namespace GALRANIA.Utils
{
	/// <summary>
	/// Used for level design to return more generic random values that take weights into account.
	/// Examples include giving monsters, birds, or keyboards more weight than chairs or beanbags.
	/// </summary>
	[System.Serializable]
	public class WeightedRandomCollection<T>
	{
		/// <summary>
		/// Each entry stores the running total of weights up to and including its own item.
		/// </summary>
		private struct Entry
		{
			public double accumulatedWeight;
			public T item;
		}

		private List<Entry> entries = new List<Entry>();
		private double accumulatedWeight;
		private System.Random rand;

		public WeightedRandomCollection()
		{
			this.rand = new System.Random();
		}

		public WeightedRandomCollection(System.Random random)
		{
			this.rand = random;
		}

		public void AddEntry(T item, double weight)
		{
			accumulatedWeight += weight;
			entries.Add(new Entry { item = item, accumulatedWeight = accumulatedWeight });
		}

		/// <summary>
		/// Picks the first entry whose running total reaches a roll in [0, total). Weights of zero
		/// are never picked unless they come first with a roll of 0. An empty collection returns
		/// default(T).
		/// </summary>
		public T GetRandom()
		{
			double r = this.rand.NextDouble() * accumulatedWeight;

			foreach (Entry entry in entries)
			{
				if (entry.accumulatedWeight >= r)
				{
					return entry.item;
				}
			}

			return default(T);
		}
	}
}
