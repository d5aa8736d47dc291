// Stand-in for Unity's GameObject (UnityEngine): components, activation with the lifecycle messages, tags, layers, scene membership, lookups and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal int sceneHandle;
        private Transform transformRef;

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            sceneHandle = SceneManagement.SceneManager.activeHandle;
            transformRef = new Transform();
            transformRef.gameObjectRef = this;
            this.components.Add(transformRef);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => transformRef;

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is kept here, while Unity accepts only 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool isStatic { get; set; }

        public bool activeSelf => activeFlag;

        public bool activeInHierarchy => activeFlag && !isDestroyed && ((object)transformRef.parentRef == null || transformRef.parentRef.gameObjectRef.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeFlag == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeFlag = value;
            UnityPlayer.ActivationChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return ReplaceTransform(componentType);
            }
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type needed = required.m_Type0;
                if (needed != null && !needed.IsAbstract && FindComponent(needed) == null)
                {
                    AddComponent(needed);
                }
            }
            var component = (Component)ObjectCloner.CreateSerialized(componentType);
            component.gameObjectRef = this;
            components.Add(component);
            if (activeInHierarchy)
            {
                UnityPlayer.AwakeAndEnable(component);
            }
            return component;
        }

        // Gives the GameObject a Transform of the given kind (RectTransform), keeping its place in the hierarchy.
        internal Transform ReplaceTransform(Type type)
        {
            if (transformRef.GetType() == type)
            {
                return transformRef;
            }
            Transform old = transformRef;
            var replacement = (Transform)ObjectCloner.CreateRaw(type);
            replacement.gameObjectRef = this;
            replacement.localPosition = old.localPosition;
            replacement.localRotation = old.localRotation;
            replacement.localScale = old.localScale;
            replacement.parentRef = old.parentRef;
            if ((object)old.parentRef != null)
            {
                old.parentRef.children[old.parentRef.children.IndexOf(old)] = replacement;
            }
            replacement.children.AddRange(old.children);
            foreach (Transform child in replacement.children)
            {
                child.parentRef = replacement;
            }
            components[components.IndexOf(old)] = replacement;
            transformRef = replacement;
            old.isDestroyed = true;
            UnityPlayer.objects.Remove(old.GetInstanceID());
            return replacement;
        }

        private Component FindComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component) && !component.isDestroyed)
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found && !component.isDestroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(this, includeInactive, found);
            }
            return found.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            foreach (Component component in go.components)
            {
                if (component is T match && !component.isDestroyed)
                {
                    found.Add(match);
                }
            }
            foreach (Transform child in go.transformRef.children)
            {
                if (includeInactive || child.gameObjectRef.activeFlag)
                {
                    CollectInChildren(child.gameObjectRef, includeInactive, found);
                }
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transformRef; (object)t != null; t = t.parentRef)
            {
                if (includeInactive || t.gameObjectRef.activeInHierarchy)
                {
                    T found = t.gameObjectRef.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (Object o in UnityPlayer.objects.Values)
            {
                // Only the whole name matches here, while Unity also reads a name containing '/'
                // as a path through the hierarchy.
                if (o is GameObject go && go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        // Calls the named method, with the value or without arguments, on every component of an active GameObject
        // (disabled behaviours too, as Unity does).
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component component in components.ToArray())
            {
                if (component.isDestroyed)
                {
                    continue;
                }
                MethodInfo method = UnityPlayer.FindMethod(component.GetType(), methodName, value);
                if (method != null)
                {
                    received = true;
                    UnityPlayer.Invoke(component, method, method.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
            }
        }
    }
}
