/*
 * Serialized resource type: a SerializedID exposed as ID, plus a type name that ToString returns;
 * Initialize assigns a fresh ID.
 */
using System;
using UnityEngine;

namespace GALRANIA.Items
{
	[Serializable]
	public class ResourceType
	{
		[SerializeField]
		private SerializedID _typeID;

		[SerializeField]
		private string _resourceType;

		public string ID => _typeID.id;

		public string resourceType => _resourceType;

		public void Initialize()
		{
			_typeID = new SerializedID();
		}

		public override string ToString()
		{
			return _resourceType;
		}
	}
}
