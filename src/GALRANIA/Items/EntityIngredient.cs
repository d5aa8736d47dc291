/*
 * Ingredient subtype that IngredientDatabase looks up by ingredient name.
 */
using UnityEngine;

namespace GALRANIA.Items
{
	public class EntityIngredient : Ingredient
	{
		[SerializeField]
		private string _entityName;
	}
}
