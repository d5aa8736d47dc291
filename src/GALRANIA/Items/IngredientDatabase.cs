/*
 * Serialized list of ingredients with lookups that turn an item or an entity name into an
 * IngredientReference, or turn a reference back into its Ingredient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GALRANIA.Items
{
	[Serializable]
	public class IngredientDatabase
	{
		[SerializeField]
		private List<Ingredient> _ingredients;

		public List<Ingredient> ingredients
		{
			get
			{
				return _ingredients;
			}
		}
		
		/// <summary>
		/// Takes the first ItemIngredient whose backing reference ID equals the item's BaseID, so
		/// every instance of one base item maps to the same ingredient. The reference carries the
		/// ingredient ID and the item's editor name, and the method returns null when nothing
		/// matches.
		/// </summary>
		public IngredientReference GetReferenceForItem(Item item)
		{
			//Find ingredient that has the same base id as the item
			var foundIngredient = _ingredients.Find(x => x is ItemIngredient ? ((ItemIngredient)x).GetBackingReference().ID.Equals(item.BaseID) : false);

			if (foundIngredient == null)
			{
				return null;
			}

			return new IngredientReference(foundIngredient.ID, item.editorName);
		}

		public IngredientReference GetReferenceForEntity(string entityName)
		{
			var foundIngredient = _ingredients.Find(x => x is EntityIngredient ? ((EntityIngredient) x).ingredientName.Equals(entityName) : false);
			if (foundIngredient != null)
			{
				return new IngredientReference(foundIngredient.ID, foundIngredient.ingredientName);
			}
			else
			{
				return null;
			}
		}

		public Ingredient GetIngredient(IngredientReference reference)
		{
			Debug.Log("getting ingredient for " + reference.name);
			return _ingredients.FirstOrDefault(x => x.ID.Equals(reference.ID));
		}
	}
}
