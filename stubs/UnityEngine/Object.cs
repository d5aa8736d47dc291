// Stand-in for Unity's Object (UnityEngine.Object): names, instance ids, Unity's fake null, Destroy at the end of the frame and Instantiate as a deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Sirenix.OdinInspector;

namespace UnityEngine
{
    public enum HideFlags
    {
        /// <summary>
        /// Only None is declared; Unity's HideFlags also has values such as HideInHierarchy,
        /// DontSave and HideAndDontSave.
        /// </summary>
        None = 0
    }

    public class Object
    {
        private static int nextInstanceId;
        private int instanceId;
        private string objectName = "";
        internal bool isDestroyed;

        public Object()
        {
            Register();
        }

        internal void Register()
        {
            instanceId = ++nextInstanceId;
            UnityPlayer.objects[instanceId] = this;
        }

        // A component has the name of its GameObject, as in Unity.
        public string name
        {
            get { return this is Component c && (object)c.gameObjectRef != null ? c.gameObjectRef.objectName : objectName; }
            set
            {
                if (this is Component c && (object)c.gameObjectRef != null)
                {
                    c.gameObjectRef.objectName = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override bool Equals(object other)
        {
            return other == null ? !IsAlive(this) : other is Object o && this == o;
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.isDestroyed;
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = IsAlive(a);
            bool bAlive = IsAlive(b);
            return aAlive && bAlive ? ReferenceEquals(a, b) : aAlive == bAlive;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsAlive(obj))
            {
                UnityPlayer.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            UnityPlayer.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsAlive(go))
            {
                SceneManagement.SceneManager.MoveToScene(go.transform.root.gameObject, SceneManagement.SceneManager.dontDestroyHandle);
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, false, position, rotation);
        }
    }

    // Unity's serialization copy: the fields Unity serializes (public or [SerializeField] or Odin's [OdinSerialize], all
    // fields of the engine's own types), with references into the copied hierarchy re-pointed to the copies and
    // serializable class instances, arrays, lists and dictionaries copied rather than shared. Odin serializes the fields
    // of a SerializedMonoBehaviour or SerializedScriptableObject and of [OdinSerialize] values whatever their type, and so
    // does the copy, down to the values inside them.
    internal static class ObjectCloner
    {
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(object o)
            {
                return RuntimeHelpers.GetHashCode(o);
            }
        }

        private static readonly object Skip = new object();
        private static readonly Dictionary<Type, KeyValuePair<FieldInfo, bool>[]> fieldCache = new Dictionary<Type, KeyValuePair<FieldInfo, bool>[]>();
        private static readonly Dictionary<Type, bool> plainStructCache = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(new ReferenceComparer());
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if ((object)source == null)
            {
                Object copy = (Object)CreateRaw(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                {
                    UnityPlayer.Send(copy, "Awake");
                    UnityPlayer.Send(copy, "OnEnable");
                }
                return copy;
            }

            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            Transform rootTransform = root.transform;
            if ((object)parent != null)
            {
                rootTransform.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                rootTransform.position = position.Value;
                rootTransform.rotation = rotation.Value;
            }
            else if ((object)parent == null || worldPositionStays)
            {
                rootTransform.position = source.transform.position;
                rootTransform.rotation = source.transform.rotation;
            }
            root.SetActive(source.activeSelf);
            return (Object)map[original];
        }

        // Builds the copy of the hierarchy, all inactive at its root, with its components created but not yet woken.
        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            copy.SetActive(false);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.isStatic = source.isStatic;
            copy.hideFlags = source.hideFlags;
            map[source] = copy;
            Transform from = source.transform;
            Transform to = copy.ReplaceTransform(from.GetType());
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            foreach (Component component in source.components)
            {
                if (component is Transform || component.isDestroyed)
                {
                    continue;
                }
                var added = (Component)CreateRaw(component.GetType());
                added.gameObjectRef = copy;
                copy.components.Add(added);
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)added).enabledFlag = behaviour.enabledFlag;
                }
                map[component] = added;
            }
            foreach (Transform child in from.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(to, false);
                childCopy.activeFlag = child.gameObject.activeSelf;
            }
            return copy;
        }

        internal static object CreateRaw(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                object created = FormatterServices.GetUninitializedObject(type);
                (created as Object)?.Register();
                return created;
            }
        }

        // A new object as Unity's serializer leaves it: a serialized field of a [Serializable] class, List or array type
        // holds an empty value, never null.
        internal static object CreateSerialized(Type type)
        {
            object created = CreateRaw(type);
            FillSerialized(created, 0);
            return created;
        }

        private static void FillSerialized(object target, int depth)
        {
            foreach (KeyValuePair<FieldInfo, bool> pair in SerializedFields(target.GetType()))
            {
                FieldInfo field = pair.Key;
                Type type = field.FieldType;
                // Filling stops once depth passes 6, so nested classes get empty values only seven
                // levels down, while Unity's serializer goes on to its depth limit of 10.
                if (pair.Value || depth > 6 || field.GetValue(target) != null)
                {
                    continue;
                }
                if (type.IsArray && type.GetArrayRank() == 1)
                {
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(target, Activator.CreateInstance(type));
                }
                else if (type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Object).IsAssignableFrom(type)
                    && !typeof(Delegate).IsAssignableFrom(type) && (type.Namespace == null || !type.Namespace.StartsWith("System")))
                {
                    object value = CreateRaw(type);
                    FillSerialized(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map, bool deep = false)
        {
            deep |= from is SerializedMonoBehaviour || from is SerializedScriptableObject;
            var receiver = from as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                receiver.OnBeforeSerialize();
            }
            foreach (KeyValuePair<FieldInfo, bool> field in SerializedFields(from.GetType()))
            {
                object value = CopyValue(field.Key.GetValue(from), map, field.Value || deep);
                if (value != Skip)
                {
                    field.Key.SetValue(to, value);
                }
            }
            if (receiver != null)
            {
                ((ISerializationCallbackReceiver)to).OnAfterDeserialize();
            }
        }

        // The serialized fields of a type, each with whether it is copied deeply whatever its type (Odin's
        // [OdinSerialize] and the engine's own state).
        private static KeyValuePair<FieldInfo, bool>[] SerializedFields(Type type)
        {
            KeyValuePair<FieldInfo, bool>[] fields;
            if (fieldCache.TryGetValue(type, out fields))
            {
                return fields;
            }
            var list = new List<KeyValuePair<FieldInfo, bool>>();
            for (Type t = type; t != null && t != typeof(object) && !IsCoreBase(t); t = t.BaseType)
            {
                bool engineType = t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    bool odin = Array.Exists(field.GetCustomAttributes(false), a => a.GetType().Name == "OdinSerializeAttribute");
                    // Names starting with "<" are compiler-made backing fields of auto-properties.
                    // They are copied here even without [field: SerializeField], which Unity needs
                    // before it serializes one.
                    if (engineType || odin || field.IsPublic || field.Name.StartsWith("<") || field.IsDefined(typeof(SerializeField), false))
                    {
                        list.Add(new KeyValuePair<FieldInfo, bool>(field, engineType || odin));
                    }
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        private static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject);
        }

        private static object CopyValue(object value, Dictionary<object, object> map, bool deep)
        {
            // When deep is false, a null field of a [Serializable] class type stays null in the
            // copy. Unity's serializer does not keep null there and gives the clone a new empty
            // instance, as CreateSerialized does.
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            // A System.Type value is passed on as the same reference, though Unity's serializer
            // does not copy Type fields at all.
            if (type.IsPrimitive || type.IsEnum || value is string || value is Type)
            {
                return value;
            }
            if (type.IsValueType)
            {
                if (IsPlainStruct(type))
                {
                    return value;
                }
                object boxed = RuntimeHelpers.GetObjectValue(value);
                CopyFields(value, boxed, map, deep);
                return boxed;
            }
            object mapped;
            // One copy is kept per source object, so two fields sharing an instance still share
            // one copy. Outside [SerializeReference], Unity's serializer writes each field's value
            // on its own and gives each field a separate copy.
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            if (value is Delegate)
            {
                return Skip;
            }
            // Arrays of any rank are copied here, while Unity serializes only one-dimensional
            // arrays and does not copy a multidimensional array field.
            if (value is Array array)
            {
                var lengths = new int[array.Rank];
                for (int d = 0; d < lengths.Length; d++)
                {
                    lengths[d] = array.GetLength(d);
                }
                Array copy = Array.CreateInstance(type.GetElementType(), lengths);
                map[value] = copy;
                var index = new int[array.Rank];
                for (int n = 0; n < array.Length; n++)
                {
                    int rest = n;
                    for (int d = array.Rank - 1; d >= 0; d--)
                    {
                        index[d] = rest % lengths[d];
                        rest /= lengths[d];
                    }
                    object element = CopyValue(array.GetValue(index), map, deep);
                    copy.SetValue(element == Skip ? null : element, index);
                }
                return copy;
            }
            bool dictionary = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>);
            if (dictionary && !deep)
            {
                return Skip;
            }
            if (dictionary || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                object copy = Activator.CreateInstance(type);
                map[value] = copy;
                if (dictionary)
                {
                    foreach (DictionaryEntry entry in (IDictionary)value)
                    {
                        ((IDictionary)copy)[CopyValue(entry.Key, map, deep)] = CopyValue(entry.Value, map, deep);
                    }
                }
                else
                {
                    foreach (object element in (IList)value)
                    {
                        object item = CopyValue(element, map, deep);
                        ((IList)copy).Add(item == Skip ? null : item);
                    }
                }
                return copy;
            }
            bool systemType = type.Namespace != null && type.Namespace.StartsWith("System");
            if (systemType && deep && type.IsGenericType)
            {
                // Other collections (HashSet, Queue, ...) through their constructor taking the items.
                try
                {
                    return Activator.CreateInstance(type, value);
                }
                catch (MissingMethodException)
                {
                    return value;
                }
            }
            if (systemType || !(type.IsSerializable || deep))
            {
                return deep ? value : Skip;
            }
            object instance = CreateRaw(type);
            map[value] = instance;
            CopyFields(value, instance, map, deep);
            return instance;
        }

        // A struct whose fields hold no references is copied by assignment.
        private static bool IsPlainStruct(Type type)
        {
            bool plain;
            if (plainStructCache.TryGetValue(type, out plain))
            {
                return plain;
            }
            plain = true;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type ft = field.FieldType;
                if (!(ft.IsPrimitive || ft.IsEnum || (ft.IsValueType && ft != type && IsPlainStruct(ft))))
                {
                    plain = false;
                }
            }
            plainStructCache[type] = plain;
            return plain;
        }
    }
}
