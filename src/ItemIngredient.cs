/*
 * Ingredient that hands out its serialized ItemReference through GetBackingReference.
 */
using GALRANIA.Items;
using UnityEngine;

public class ItemIngredient : Ingredient
{
	[SerializeField]
	private ItemReference itemReference;

	public ItemReference GetBackingReference()
	{
		return itemReference;
	}
}
