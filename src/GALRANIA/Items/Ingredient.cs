/*
 * Abstract asset base for recipe ingredients: a display name plus a serialized ID, exposed as ID,
 * that lookups compare against.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.Items
{
	[Serializable]
	public abstract class Ingredient : ScriptableObject
	{
		[SerializeField]
		protected string _ingredientName;

		[SerializeField]
		private SerializedID ingredientID = new SerializedID();

		public string ingredientName
		{
			get
			{
				return _ingredientName;
			}
		}
		
		public string ID => ingredientID.id;
	}

}
