/*
 * Serialized lists of resource types and resources; GetResourceTypes returns a new list, so
 * callers can change that list without altering the stored one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace GALRANIA.Items
{
	[Serializable]
	public class ResourceDatabase
	{
		[SerializeField]
		private List<ResourceType> _availableTypes;
		
		[SerializeField]
		private List<Resource> _resources;

		public List<ResourceType> GetResourceTypes()
		{		
			var types = new List<ResourceType>();
			types.AddRange(_availableTypes);
			
			return types;
		}
	}
}
