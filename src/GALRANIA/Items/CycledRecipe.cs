using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace GALRANIA.Items
{
	[Serializable]
	public class CycledRecipeItem
	{
		[SerializeField]
		private IngredientReference _itemReference;

		[SerializeField, Range(1, 999)]
		protected int _weight;

		public IngredientReference ingredientReference
		{
			get
			{
				return _itemReference;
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

	[Serializable]
	public class CycledRecipe
	{
		[SerializeField]
		private string _recipeName;
		
		[SerializeField]
		private List<CycledRecipeItem> _items;
		
		[SerializeField]
		private SCP914RefinementLevel _refinementLevel;
		public SCP914RefinementLevel refinementLevel => _refinementLevel;

		/// <summary>
		/// Picks a weighted random output, never the input ingredient itself.
		/// </summary>
		public IngredientReference GetItem(IngredientReference inputIngredient)
		{
			var weightList = new List<int>();
			int totalWeight, randomPoint;
			
			//Set up the list of weights
			for (int i = 0; i < _items.Count; i++)
			{
				//If this is here, it means that all items get cycled. No same in -> same out
				//Instead, supreme amalgums or nothing else happens
				var weight = _items[i].ingredientReference.ID.Equals(inputIngredient.ID) ? 0 : _items[i].weight;

				//Cumulative frequency so that it can work as a range of sorts
				weightList.Add(i > 0 ? weightList[i - 1] + weight : weight);
			}
			
			//Get the range variables for the weights
			totalWeight = weightList[weightList.Count - 1];
			// The range runs from 1 up to the total; a zero total happens when only the input has
			// weight.
			randomPoint = Random.Range(1, totalWeight + 1);

			//Loop through the weights to find which one fits between the min and maxes
			for (int i = 0; i < weightList.Count; i++)
			{
				var weightMin = (i == 0) ? 0 : weightList[i - 1] + 1;
				var weightMax = weightList[i];
				
				//If the rand is between the two and the item isn't the input, it is the result
				if (randomPoint <= weightMax && randomPoint >= weightMin && _items[i].ingredientReference.ID.Equals(inputIngredient.ID) == false)
				{
					return _items[i].ingredientReference;
				}
			}
			
			//If it didn't find something appropriate it's all messed up probably.
			return null;
		}
		public bool ContainsItem(IngredientReference ingredientReference)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				if (_items[i].ingredientReference.ID.Equals(ingredientReference.ID))
				{
					return true;
				}
			}

			return false;
		}
	}
}
