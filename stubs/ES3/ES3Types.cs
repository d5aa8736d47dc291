// Stand-in for Easy Save 3's type family (ES3Types): the bases the project's ES3Types derive from, and the built-in string, Vector3 and Quaternion types.
using System;
using UnityEngine;

namespace ES3Types
{
    public abstract class ES3Type
    {
        public readonly Type type;

        protected ES3Type(Type type)
        {
            this.type = type;
        }

        public abstract void Write(object obj, ES3Writer writer);

        public abstract object Read<T>(ES3Reader reader);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ES3PropertiesAttribute : Attribute
    {
        public readonly string[] members;

        public ES3PropertiesAttribute(params string[] members)
        {
            this.members = members;
        }
    }

    public abstract class ES3ObjectType : ES3Type
    {
        protected ES3ObjectType(Type type) : base(type)
        {
        }

        protected abstract void WriteObject(object obj, ES3Writer writer);

        protected abstract void ReadObject<T>(ES3Reader reader, object obj);

        protected abstract object ReadObject<T>(ES3Reader reader);

        public override void Write(object obj, ES3Writer writer)
        {
            WriteObject(obj, writer);
        }

        public override object Read<T>(ES3Reader reader)
        {
            return ReadObject<T>(reader);
        }
    }

    /// <summary>
    /// A component is saved as a reference to the live one with its properties; it loads into that component,
    /// or into a new GameObject's when it is gone.
    /// </summary>
    public abstract class ES3ComponentType : ES3Type
    {
        protected ES3ComponentType(Type type) : base(type)
        {
        }

        protected abstract void WriteComponent(object obj, ES3Writer writer);

        protected abstract void ReadComponent<T>(ES3Reader reader, object obj);

        public override void Write(object obj, ES3Writer writer)
        {
            ES3Serializer.WriteReference(writer, obj);
            WriteComponent(obj, writer);
        }

        public override object Read<T>(ES3Reader reader)
        {
            var component = ES3Serializer.FindReference(reader.token, type);
            if (component == null)
            {
                component = new GameObject(type.Name).AddComponent(type);
            }
            ReadComponent<T>(reader, component);
            return component;
        }
    }

    public abstract class ES3ScriptableObjectType : ES3Type
    {
        protected ES3ScriptableObjectType(Type type) : base(type)
        {
        }

        protected abstract void WriteScriptableObject(object obj, ES3Writer writer);

        protected abstract void ReadScriptableObject<T>(ES3Reader reader, object obj);

        public override void Write(object obj, ES3Writer writer)
        {
            WriteScriptableObject(obj, writer);
        }

        public override object Read<T>(ES3Reader reader)
        {
            var instance = ScriptableObject.CreateInstance(type);
            ReadScriptableObject<T>(reader, instance);
            return instance;
        }
    }

    /// <summary>
    /// The elements go through the type registered for each element's runtime type, so elementType (which may
    /// still be null when this is built) is not kept.
    /// </summary>
    public class ES3ArrayType : ES3Type
    {
        public ES3ArrayType(Type arrayType, ES3Type elementType) : base(arrayType)
        {
        }

        public override void Write(object obj, ES3Writer writer)
        {
            writer.token = ES3Serializer.WritePlain(obj);
        }

        public override object Read<T>(ES3Reader reader)
        {
            return ES3Serializer.ReadPlain(reader.token, type);
        }
    }

    /// <summary>
    /// Values written as they are by reflection: plain JSON values, or the public fields of Unity's structs.
    /// </summary>
    public abstract class ES3BuiltInType : ES3Type
    {
        protected ES3BuiltInType(Type type) : base(type)
        {
        }

        public override void Write(object obj, ES3Writer writer)
        {
            writer.token = ES3Serializer.WritePlain(obj);
        }

        public override object Read<T>(ES3Reader reader)
        {
            return ES3Serializer.ReadPlain(reader.token, type);
        }
    }

    public class ES3Type_string : ES3BuiltInType
    {
        public static ES3Type Instance;

        public ES3Type_string() : base(typeof(string))
        {
            Instance = this;
        }
    }

    public class ES3Type_Vector3 : ES3BuiltInType
    {
        public static ES3Type Instance;

        public ES3Type_Vector3() : base(typeof(Vector3))
        {
            Instance = this;
        }
    }

    public class ES3Type_Quaternion : ES3BuiltInType
    {
        public static ES3Type Instance;

        public ES3Type_Quaternion() : base(typeof(Quaternion))
        {
            Instance = this;
        }
    }
}
