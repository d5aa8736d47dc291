// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject (UnityEngine): lookups forwarded to the GameObject, enabled with OnEnable/OnDisable, coroutines, CreateInstance.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;
        internal bool awoken;
        internal bool enabledRun;
        internal bool started;
        internal bool startQueued;
        internal bool inUpdateList;

        public GameObject gameObject => gameObjectRef;

        public Transform transform => gameObjectRef.transform;

        public string tag
        {
            get { return gameObjectRef.tag; }
            set { gameObjectRef.tag = value; }
        }

        public T GetComponent<T>()
        {
            return gameObjectRef.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObjectRef.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObjectRef.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return gameObjectRef.GetComponentInParent<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                if (!awoken || !gameObjectRef.activeInHierarchy)
                {
                    return;
                }
                if (value)
                {
                    UnityPlayer.AwakeAndEnable(this);
                }
                else if (enabledRun)
                {
                    UnityPlayer.Disable(this);
                }
            }
        }

        public bool isActiveAndEnabled => enabledFlag && !isDestroyed && gameObjectRef.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!", this);
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            UnityPlayer.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        /// <summary>
        /// Only parameterless methods returning IEnumerator are found here, searched from the
        /// object's own type up to but not into MonoBehaviour; Unity's overload can also pass one
        /// argument to the method.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null && typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
                {
                    return StartCoroutine((IEnumerator)method.Invoke(this, null));
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!", this);
            return null;
        }

        /// <summary>
        /// This takes only a Coroutine handle, while Unity can also stop a coroutine by its
        /// IEnumerator or by method name; the coroutine is only marked done and stays in the
        /// player's list.
        /// </summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in UnityPlayer.coroutines)
            {
                if (coroutine.owner == this)
                {
                    coroutine.done = true;
                }
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)ObjectCloner.CreateSerialized(type);
            UnityPlayer.Send(instance, "Awake");
            UnityPlayer.Send(instance, "OnEnable");
            return instance;
        }
    }
}
