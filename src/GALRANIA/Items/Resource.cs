/*
 * Serialized resource entry with an ID, a name and a resource type reference; Initialize gives it
 * a fresh SerializedID.
 */
using System;
using UnityEngine;

namespace GALRANIA.Items
{
	[Serializable]
	public class Resource
	{
		[SerializeField]
		private SerializedID _resourceID;

		[SerializeField]
		private string _resourceName;

		[SerializeField]
		private ResourceTypeReference _resourceTypeID;

		public SerializedID resourceID => _resourceID;

		public string resourceName => _resourceName;

		public void Initialize()
		{
			_resourceID = new SerializedID();
		}
	}
}
