using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;
using Sirenix.Serialization;
using System.Linq;

public static class ReflectionHelpers
{
    #region reflection extensions
    /// <summary>
	/// Returns an array of all derived types from the specified 
    /// System.Type aType within the specified AppDomain
    /// </summary>
    /// <param name="aAppDomain">The AppDomain to search within</param>
    /// <param name="aType">The type to find derived types from</param>
    /// <returns></returns>
    public static Type[] GetAllDerivedTypes(this AppDomain aAppDomain, Type aType, bool includeAbstractClasses = true)
    {
		List<Type> types = new List<Type> ();
		// GetTypes throws ReflectionTypeLoadException if any type in an assembly fails to load,
		// which aborts the whole search.
		Assembly[] asses = aAppDomain.GetAssemblies ();
		foreach(var ass in asses)
		{
			var theTypes = ass.GetTypes ();
			foreach(var type in theTypes)
			{
				// IsSubclassOf is false for aType itself and for interfaces it implements, so
				// neither is ever returned.
				if(type.IsSubclassOf(aType))
				{
					// Non-abstract types are always kept; abstract ones only when
					// includeAbstractClasses is set.
					if((includeAbstractClasses && type.IsAbstract) || (!type.IsAbstract))
					{
					    types.Add(type);
					}
				}	
			}
		}
		return types.ToArray ();
    }
	/// <summary>
	/// Gets all the type names derived from the specified BaseType
	/// </summary>
	/// <param name="aAppDomain"></param>
	/// <param name="aType"></param>
	/// <returns></returns>
	public static string[] GetAllDerivedTypeNames(this AppDomain aAppDomain, Type aType, bool includeAbstractClasses = true)
	{
		var types = GetAllDerivedTypes (aAppDomain, aType, includeAbstractClasses);
		var names = new string[types.Length];
		for(int i = 0; i < types.Length; i++)
		{
			names[i] = types [i].FullName;
		}
		return names;
	}

    /// <summary>
    /// Returns the Derived Type from its full name.
    /// </summary>
    /// <param name="aType"></param>
    /// <param name="aType"></param>
    /// <returns></returns>
    public static Type GetDerivedType(this AppDomain aAppDomain, string typeName, Type aType)
	{
		// Abstract types are included here as well, since the default is used.
		var types = GetAllDerivedTypes (aAppDomain, aType);
		foreach(var type in types)
		{
			// First match in assembly order wins; two types sharing a full name in different
			// assemblies resolve to whichever loads first.
			if(type.FullName.Equals(typeName))
			{
				return type;
			}
		}

		Debug.LogError ("Error, no type found for: " + typeName);
		return null;
	}
	/// <summary>
	/// Returns the Type from its full name.
	/// </summary>
	/// <param name="aType"></param>
	/// <param name="aType"></param>
	/// <returns></returns>
	public static Type GetType(this AppDomain aAppDomain, string typeName)
	{
		Assembly[] asses = aAppDomain.GetAssemblies ();
		foreach(var ass in asses)
		{
			var types = ass.GetTypes ();
			foreach(var type in types)
			{
				if(type.FullName.Equals(typeName))
				{
					return type;
				}
			}
		}

		Debug.LogError ("No type found for name: " + typeName);
		return null;
	}
	#endregion

	#region other reflection helpers
	/// <summary>
	/// Gets the names of all the public static String instance variables belonging to the specified class type.
	/// </summary>
	/// <returns>Array of names of all given static vars</returns>
	/// <param name="t">The Class type.</param>
    public static string[] GetStaticVarNames(Type t)
	{
		var flags = BindingFlags.Static | BindingFlags.Public;
		FieldInfo[] fieldInfos = t.GetFields(flags);

		List<string> toReturn = new List<string>();

		foreach (var field in fieldInfos)
		{
			if (field.FieldType == typeof(string))
			{
				toReturn.Add(field.Name);
			}
		}
		return toReturn.ToArray();
	}

	/// <summary>
	/// Gets the values of all the public static String instance variables belonging to the specified class type.
	/// </summary>
	/// <returns>Array of values of all given static vars</returns>
	/// <param name="t">The Class type.</param>
    public static string[] GetStaticVarValues(Type t)
	{
		BindingFlags flags = BindingFlags.Static | BindingFlags.Public;
		FieldInfo[] fieldInfos = t.GetFields(flags);

		List<String> toReturn = new List<string>();
		foreach (var field in fieldInfos)
		{
			if (field.FieldType == typeof(string))
			{
				// A null target is what GetValue expects for a static field.
				toReturn.Add((string)field.GetValue(null));	//specify null if static
			}
		}
		return toReturn.ToArray();
	}

	/// <summary>
	/// Gets the value of a named String member
	/// </summary>
	/// <returns>The name string.</returns>
	/// <param name="t">The Class type of the string member</param>
	/// <param name="name">The name of the string member</param>
    public static string GetValueOfString(Type t, string name)
	{
		var flags = BindingFlags.Static | BindingFlags.Public;
		FieldInfo[] fieldInfos = t.GetFields(flags);

		foreach (var field in fieldInfos)
		{
			if ((field.FieldType == typeof(string)) && (field.Name.Equals(name)))
			{
				return (string)field.GetValue(null);
			}
		}
		Debug.LogError("Error, cannot find string: " + name + " In class " + t);
		return null; 
	}
	#endregion

	#region serialization helpers
    /// <summary>
    /// Used to determine if a system Type is a primitive, based on comparing it to known primitive types.
    /// </summary>
    /// <returns><c>true</c>, if the type counts as primitive, <c>false</c> otherwise.</returns>
    /// <param name="type">Type.</param>
    public static bool IsActuallyPrimitive(this System.Type type)
	{
		if(type.IsPrimitive || type.IsEnum)
				return true;
		// Comparison is by exact type, so typeof(Enum) matches only Enum itself; concrete enum
		// types are caught by the check above.
		var prims = new System.Type[]{    // The primitive types.
	        typeof(float),
	        typeof(Enum),         // All enums.
	        typeof(String),
	        typeof(string),
	        typeof(Char),
	        typeof(System.Guid),
	        typeof(Boolean),
	        typeof(Byte),
	        typeof(Int16),
	        typeof(Int32),
	        typeof(Int64),
	        typeof(Single),
	        typeof(Double),
	        typeof(Decimal),
	        typeof(SByte),
	        typeof(UInt16),
	        typeof(UInt32),
	        typeof(UInt64),
	        typeof(DateTime),
	        typeof(DateTimeOffset),
	        typeof(TimeSpan)
	    };
		return prims.Any(oo => oo == type);
	}
    /// <summary>
    /// Used to find the value of primitive fields in an object, using reflection. Useful for light weight editor display features.
    /// </summary>
    /// <returns>The primitive field value.</returns>
    /// <param name="o">Object.</param>
    /// <param name="fieldName">Field name.</param>
    /// <param name="depth">Depth.</param>
    public static string GetPrimitiveFieldValue(object o, string fieldName, int depth)
	{
		var flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.Instance;

		// depth bounds the recursion; each nested object costs one level, so depth 1 checks only
		// the direct fields of o.
		if (depth == 0 || o == null)
			return null;

		List<FieldInfo> members = o.GetType().GetFieldInfosIncludingBaseClasses(flags).ToList();
		List<PropertyInfo> propInfos = o.GetType().GetPropertyInfosIncludingBaseClasses(flags).ToList();
		if (members == null || members.Count == 0)
		{
			if (propInfos == null || propInfos.Count == 0)
				return null;
		}

		foreach (var field in members)
		{
			if (ReflectionHelpers.IsActuallyPrimitive (field.FieldType)
				&& (o.GetType().FullName + "/" + field.Name).Equals (fieldName)) {
				// Returns null when the matching field holds null.
				return field.GetValue (o)?.ToString();
			}
		}

		// Direct fields are searched before nested ones, so a match on o wins over one deeper
		// down.
		foreach (var field in members)
		{
			if(!ReflectionHelpers.IsActuallyPrimitive(field.FieldType))
			{
				string value = GetPrimitiveFieldValue (field.GetValue(o), fieldName, depth - 1);
				if(value != null)
				{
					return value;
				}
			}
		}

		foreach (var prop in propInfos)
		{
			if(!ReflectionHelpers.IsActuallyPrimitive(prop.PropertyType) && prop.GetIndexParameters().Length == 0)
			{
				var value = GetPrimitiveFieldValue(prop.GetValue(o, null), fieldName, depth -1);
				if(value != null)
				{
					return value;
				}
			}
		}
		return null;
	}

    /// <summary>
    /// Gets a string representation for the passed object's value.
    /// </summary>
    /// <returns>The primitive property value.</returns>
    /// <param name="o">O.</param>
    /// <param name="fieldName">Property name.</param>
    /// <param name="depth">Depth.</param>
    public static string GetPrimitivePropertyValue(object o, string fieldName, int depth)
	{
		if (depth == 0)
			return null;

		var flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.Instance;

		List<PropertyInfo> members = o.GetType ().GetPropertyInfosIncludingBaseClasses (flags).ToList();
		List<FieldInfo> fields = o.GetType ().GetFieldInfosIncludingBaseClasses (flags).ToList();

		if(members != null)
		{
			foreach(var prop in members)
			{
				if(ReflectionHelpers.IsActuallyPrimitive(prop.PropertyType))
				{
					// The type part is resolved with Type.GetType, which needs an
					// assembly-qualified name for types outside the calling assembly and mscorlib;
					// otherwise it returns null.
					var names = fieldName.Split('/');
					Type targetType = Type.GetType(names[0]);
					string targetName = names [names.Length - 1];

					if(targetType != null ? (o.GetType().IsSubclassOf(targetType) || o.GetType().Equals(targetType)) : IsOrDerivesFrom(o.GetType(), names[0]))
					{
						if(prop.Name.Equals(targetName))
						{
							return prop.GetValue (o, null)?.ToString ();
						}
					}
				}
			}

			foreach(var prop in members)
			{
				if(!ReflectionHelpers.IsActuallyPrimitive(prop.PropertyType))
				{
					// A getter that throws, or a null nested value, just skips that member and
					// moves on.
					try
					{
						string value = GetPrimitivePropertyValue (prop.GetValue(o, null), fieldName, depth -1);
						if (value != null)
							return value;
					}
					catch(Exception)
					{
						continue;
					}
				}
			}
		}

		if (fields != null)
		{
			foreach (var field in fields)
			{
				if (!ReflectionHelpers.IsActuallyPrimitive(field.FieldType))
				{
					try
					{
						string value = GetPrimitivePropertyValue(field.GetValue(o), fieldName, depth - 1);
						if (value != null)
							return value;
					}
					catch (Exception)
					{
						continue;
					}
				}
			}
		}
		return null;
	}

    /// <summary>
    /// Returns an array of strings representing all Type members, including the member name and value. Values based on those chosen as primitive.
    /// </summary>
    /// <returns>The primitive field names.</returns>
    /// <param name="type">Type.</param>
    /// <param name="depth">Depth.</param>
    public static string[] GetPrimitiveFieldNames(this Type type, int depth)
	{
		if (depth == 0)
		{
            Debug.Log("Reached maximum depth for this search in type: " + type);
			return null;
		}

		// Fields and properties are both followed, so a type reachable by both paths contributes
		// its names twice.
		List<FieldInfo> members = type.GetFieldInfosIncludingBaseClasses(primitiveFlags).ToList();
		List<PropertyInfo> propInfos = type.GetPropertyInfosIncludingBaseClasses(primitiveFlags).ToList ();

		if (members == null || members.Count == 0)
		{
			if (propInfos == null || propInfos.Count == 0)
				return null;
		}

		//create a string array with all the names of primitive fields, including the field names.
		List<string> toReturn = new List<string>();

		foreach (var field in members)
		{
			Debug.Log(field);
			if(ReflectionHelpers.IsActuallyPrimitive(field.FieldType))
			{
				toReturn.Add(type.FullName + "/" + field.Name);
			}
			else
			{
				// Only depth stops recursion into self-referencing types; without it a field of
				// the containing type would recurse forever.
				var subNames = GetPrimitiveFieldNames(field.FieldType, depth -1);
				if(subNames != null)
				{
					toReturn.AddRange(subNames);
				}
			}
		}
		foreach(var prop in propInfos)
		{
			if(!ReflectionHelpers.IsActuallyPrimitive(prop.PropertyType))
			{
				var names = GetPrimitiveFieldNames(prop.PropertyType, depth - 1);
				if(names != null)
				{
					toReturn.AddRange(names);
				}
			}
		}
		return toReturn.ToArray();
	}

    /// <summary>
    /// Returns an array of strings representing property types, including the corresponding type name. Values based on those chosen as primitive.
    /// </summary>
    /// <returns>The primitive property names.</returns>
    /// <param name="type">Type.</param>
    /// <param name="depth">Depth.</param>
    public static string[] GetPrimitivePropertyNames(this Type type, int depth)
	{
		if (depth == 0)
		{
            Debug.Log("Reached maximum depth for this search in type: " + type);
			return null;
		}

        List<PropertyInfo> props = type.GetPropertyInfosIncludingBaseClasses(primitiveFlags).ToList ();
		foreach(var prop in props)
		{
			Debug.Log ("Found: " + prop.Name);
		}

        List<FieldInfo> fields = type.GetFieldInfosIncludingBaseClasses(primitiveFlags).ToList();

		List<string> toReturn = new List<string>();
		if(fields != null)
		{
			foreach(var field in fields)
			{
				if(!ReflectionHelpers.IsActuallyPrimitive(field.FieldType))
				{
					var subNames = GetPrimitivePropertyNames(field.FieldType, depth -1);
					if(subNames != null)
					{
						toReturn.AddRange(subNames.ToList());
					}
				}
			}
		}

		// Names found in nested fields keep the result non-null even when this type has no
		// properties.
		if (props.Count == 0 && toReturn.Count == 0)
		{
			Debug.Log("No properties found.");
			return null;
		}
		
		foreach(var prop in props)
		{
			if(ReflectionHelpers.IsActuallyPrimitive(prop.PropertyType))
			{
				toReturn.Add(type.FullName + "/" + prop.Name);
			}
		}

		Debug.Log ("Found names, returning");
		Debug.Log (toReturn.Count);
		return toReturn.ToArray();
	}

	#endregion

	/// <summary>
	/// FlattenHierarchy has no effect on instance members, which is why base classes are walked by
	/// hand below.
	/// </summary>
	private static BindingFlags primitiveFlags = BindingFlags.FlattenHierarchy |
		BindingFlags.Public |
		BindingFlags.NonPublic |
		BindingFlags.Instance;

	private static bool IsOrDerivesFrom(Type t, string fullName)
	{
		for (; t != null; t = t.BaseType)
		{
			if (t.FullName == fullName)
				return true;
		}
		return false;
	}

    /// <summary>
    /// Comparer class for FieldInfo members. Used to avoid duplicate fields.
    /// </summary>
    class FieldInfoComparer : IEqualityComparer<FieldInfo>
	{
		/// <summary>
		/// Determines if two FieldInfo members are equal. True if name and declaring type are the same.
		/// </summary>
		/// <returns><c>true</c>, if both fields are equal, <c>false</c> otherwise.</returns>
		/// <param name="x">The first field.</param>
		/// <param name="y">The second field.</param>
		public bool Equals(FieldInfo x, FieldInfo y)
		{
			// Identity is declaring type plus name, so the same field reached through a derived
			// and a base type counts once.
			return ((x.DeclaringType == y.DeclaringType) && (x.Name ==  y.Name));
		}

		public int GetHashCode(FieldInfo obj)
		{
			return obj.Name.GetHashCode () ^ obj.DeclaringType.GetHashCode ();
		}
	}

    /// <summary>
    /// Comparer class for props. Used to avoid duplicate fields in array.
    /// </summary>
	class PropertyInfoComparer : IEqualityComparer<PropertyInfo>
	{
		/// <summary>
		/// Determines if both propertyinfos are equal. True if name and declaring type are the same.
		/// </summary>
		/// <returns><c>true</c>, if both properties are equal, <c>false</c> otherwise.</returns>
		/// <param name="x">The first property.</param>
		/// <param name="y">The second property.</param>
		public bool Equals(PropertyInfo x, PropertyInfo y)
		{
			return ((x.DeclaringType == y.DeclaringType) && (x.Name ==  y.Name));
		}

		public int GetHashCode(PropertyInfo obj)
		{
			return obj.Name.GetHashCode () ^ obj.DeclaringType.GetHashCode ();
		}
	}
    /// <summary>
    /// Used to return the fields of the type together with those of its base class.
    /// </summary>
    /// <returns>The field info.</returns>
    /// <param name="type">Type.</param>
    /// <param name="bindingFlags">Binding flags.</param>
    private static FieldInfo[] GetFieldInfosIncludingBaseClasses(this Type type, BindingFlags bindingFlags)
	{
		FieldInfo[] fieldInfos = type.GetFields(bindingFlags);

		// If this class doesn't have a base, don't waste any time
		Type baseType = type.BaseType;
		if (baseType == null)
		{
			return fieldInfos;
		}
		else
		{
			// Otherwise, find the base fields
			Type currentType = type;
			var comparer = new FieldInfoComparer();
			// Seeding with the type's own members and unioning them again is harmless because the
			// set drops duplicates.
			var baseList = new HashSet<FieldInfo>(fieldInfos, comparer);

			var stop = false;
			while (!stop)
			{
				if (currentType == baseType)
				{
					stop = true;
				}
				fieldInfos = currentType.GetFields(bindingFlags);
				baseList.UnionWith(fieldInfos);
				currentType = currentType.BaseType;
			}
			return baseList.ToArray();
		}
	}
    /// <summary>
    /// Used to return the properties of the type together with those of its base class.
    /// </summary>
    /// <returns>The property info.</returns>
    /// <param name="type">Type.</param>
    /// <param name="bindingFlags">Binding flags.</param>
    private static PropertyInfo[] GetPropertyInfosIncludingBaseClasses(this Type type, BindingFlags bindingFlags)
	{
		var properties = type.GetProperties(bindingFlags);

		// If this class doesn't have a base, don't waste any time
		Type baseType = type.BaseType;
		if (baseType == null)
		{
			return properties;
		}
		else
		{
			// Otherwise, find the base fields
			Type currentType = type;
			var comparer = new PropertyInfoComparer();
			var baseList = new HashSet<PropertyInfo>(properties, comparer);

			var stop = false;
			while (!stop)
			{
				if (currentType == baseType)
				{
					stop = true;
				}
				properties = currentType.GetProperties(bindingFlags);
				baseList.UnionWith(properties);
				currentType = currentType.BaseType;
			}
			return baseList.ToArray();
		}
	}
}
