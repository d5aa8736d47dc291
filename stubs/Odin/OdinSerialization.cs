// Stand-in for Odin Serializer (Sirenix.Serialization): a round trip of a value through JSON with type names, over the fields Unity and Odin serialize.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OdinSerializeAttribute : Attribute
    {
    }

    public enum DataFormat
    {
        Binary
    }

    /// <summary>
    /// Every format is written as UTF-8 JSON. Assets (ScriptableObjects) are copied by value; references to scene
    /// objects are written as null, as they are without an external reference resolver.
    /// </summary>
    public static class SerializationUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ContractResolver = new FieldResolver(),
            Converters = { new SceneObjectConverter() }
        };

        public static byte[] SerializeValue<T>(T value, DataFormat format)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, typeof(T), settings));
        }

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes), settings);
        }

        private class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var members = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    if (typeof(UnityEngine.Object).IsAssignableFrom(t) && t.Namespace == "UnityEngine")
                    {
                        break;
                    }
                    // Only fields are gathered, so an auto-property marked [OdinSerialize] is
                    // skipped here, though Odin serializes it. Delegate fields are also dropped,
                    // while Odin has formatters for delegates.
                    members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => f.IsDefined(typeof(OdinSerializeAttribute), true)
                            || ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized))
                        .Where(f => !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) && members.All(m => m.Name != f.Name)));
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (typeof(ScriptableObject).IsAssignableFrom(objectType))
                {
                    contract.DefaultCreator = () => ScriptableObject.CreateInstance(objectType);
                }
                return contract;
            }
        }

        private class SceneObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(UnityEngine.Object).IsAssignableFrom(objectType) && !typeof(ScriptableObject).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteNull();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return null;
            }
        }
    }
}
