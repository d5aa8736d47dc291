/*
 * Serializable recipe made of a name, the required ingredients and the possible outputs.
 * HasAllRequiredIngredients counts how many required entries have a matching ID somewhere in the
 * supplied list.
 */
using GALRANIA.Items;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Recipe
{
	[SerializeField]
	private string _recipeName;

	[SerializeField]
	private List<IngredientReference> inputIngredients;

	[SerializeField]
	private List<RecipeOutput> possibleOutputs;

	public bool HasAllRequiredIngredients(List<IngredientReference> currentIngredients)
	{
		int foundMatches = 0;
		for (int i = 0; i < inputIngredients.Count; i++)
		{
			for (int j = 0; j < currentIngredients.Count; j++)
			{
				if(inputIngredients[i].ID.Equals(currentIngredients[j].ID))
				{
					foundMatches++;
					// The break counts each required entry at most once, so repeats in the
					// supplied list add nothing: required [A,B] with supplied [A,A] gives 1 of 2,
					// which is false. One supplied A still matches every required A, so required
					// [A,A] with supplied [A] gives 2 of 2, which is true.
					break;
				}
			}
		}

		return foundMatches == inputIngredients.Count;
	}
}
