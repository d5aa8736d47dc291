/*
 * Serialized, named recipe result: a set of ingredient references with a weight that the inspector
 * keeps between 1 and 999.
 */
using System;
using UnityEngine;

namespace GALRANIA.Items
{
	[Serializable]
	public class RecipeOutput
	{
		[SerializeField]
		protected string name;
		
		[SerializeField]
		private IngredientReference[] _outputIngredients;

		[SerializeField, Range(1, 999)]
		protected int _weight;

		public IngredientReference[] outputIngredients
		{
			get
			{
				return _outputIngredients;
			}
		}

		public int weight
		{
			get
			{
				return _weight;
			}
		}
	}
}
