// Stand-in for the Unity player loop (UnityEngine): frames at a fixed step, the lifecycle messages found by name on each component, coroutines, async operations, deferred Destroy and a full reset for tests.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives components by hand through a frame loop kept in static lists. Step runs one frame in
    /// a fixed order. AwakeAndEnable puts any component that declares Start or an update message
    /// into the update list and the start queue. Messages are found by name through reflection on
    /// the type and its bases, and the lookups are cached per type. Activation changes, Destroy and
    /// Reset walk GameObject trees so that enabled components get OnDisable and awoken ones get
    /// OnDestroy. The lists are shared by all tests until Reset clears them, while the method
    /// caches are kept.
    /// </summary>
    public static class UnityPlayer
    {
        internal static readonly Dictionary<int, Object> objects = new Dictionary<int, Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        private static readonly List<Component> updateList = new List<Component>();
        private static readonly List<Component> startQueue = new List<Component>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly Dictionary<(Type, string), List<MethodInfo>> namedMethods = new Dictionary<(Type, string), List<MethodInfo>>();
        internal static bool inEndOfFrame;

        // Raised by Reset after everything is destroyed, so that other stand-ins clear their static state.
        public static event Action onReset;

        public static bool quitRequested { get; internal set; }

        // One frame: async operations, FixedUpdate and physics, Start, Update, coroutines, LateUpdate, end-of-frame
        // coroutines, then pending Destroy calls.
        public static void Step()
        {
            Time.BeginFrame();
            foreach (AsyncOperation operation in operations.ToArray())
            {
                if (operation.Tick())
                {
                    operations.Remove(operation);
                }
            }
            if (Time.timeScale > 0f)
            {
                float frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                // FixedUpdate and Physics.Simulate run exactly once per frame here, whatever the
                // frame's length, unlike Unity, which runs them zero or more times per frame as
                // the accumulated fixed time requires.
                Dispatch("FixedUpdate");
                try
                {
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                Time.deltaTime = frameDelta;
            }
            RunStarts();
            Dispatch("Update");
            RunCoroutines(false);
            Dispatch("LateUpdate");
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            // Pending Destroy calls take effect only here, after the end-of-frame coroutines;
            // Unity destroys objects before rendering, so before a WaitForEndOfFrame coroutine
            // resumes.
            RunDestroys();
            updateList.RemoveAll(c =>
            {
                bool remove = !c.enabledRun || c.isDestroyed;
                c.inUpdateList = !remove;
                return remove;
            });
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        // Steps until done returns true (checked before each frame and after the last); false if maxFrames ran out.
        public static bool StepUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; ; i++)
            {
                if (done())
                {
                    return true;
                }
                if (i >= maxFrames)
                {
                    return false;
                }
                Step();
            }
        }

        // Destroys every GameObject and ScriptableObject (with OnDisable/OnDestroy), then resets Time, scenes, the
        // loop and PlayerPrefs' cache, and raises onReset.
        public static void Reset()
        {
            for (int pass = 0; pass < 3; pass++)
            {
                foreach (Object o in new List<Object>(objects.Values))
                {
                    if (o is GameObject go && (object)go.transform.parentRef == null || o is ScriptableObject)
                    {
                        DestroyNow(o);
                    }
                }
            }
            coroutines.Clear();
            operations.Clear();
            updateList.Clear();
            startQueue.Clear();
            pendingDestroy.Clear();
            inEndOfFrame = false;
            quitRequested = false;
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            PlayerPrefs.ClearCache();
            onReset?.Invoke();
        }

        private static void Dispatch(string message)
        {
            foreach (Component component in updateList.ToArray())
            {
                if (component.enabledRun && component.started && !component.isDestroyed)
                {
                    Send(component, message);
                }
            }
        }

        private static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                Component[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (Component component in batch)
                {
                    component.startQueued = false;
                    if (component.enabledRun && !component.started && !component.isDestroyed)
                    {
                        component.started = true;
                        Send(component, "Start");
                    }
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.waitsForEndOfFrame == endOfFrame && coroutine.Ready())
                {
                    coroutine.Advance();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void RunDestroys()
        {
            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                if (pendingDestroy[i].Value <= Time.timeD + 1e-6)
                {
                    Object target = pendingDestroy[i].Key;
                    pendingDestroy.RemoveAt(i--);
                    DestroyNow(target);
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, double>(target, Time.timeD + delay));
        }

        internal static void DestroyNow(Object target)
        {
            if (!Object.IsAlive(target))
            {
                return;
            }
            switch (target)
            {
                case GameObject go:
                    if (go.activeInHierarchy)
                    {
                        Deactivate(go);
                    }
                    go.transform.parentRef?.children.Remove(go.transform);
                    DestroyTree(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.", target);
                    break;
                case Component component:
                    if (component.enabledRun)
                    {
                        Disable(component);
                    }
                    StopCoroutines(component);
                    if (component.awoken)
                    {
                        Send(component, "OnDestroy");
                    }
                    component.gameObjectRef.components.Remove(component);
                    MarkDestroyed(component);
                    break;
                case ScriptableObject _:
                    Send(target, "OnDisable");
                    Send(target, "OnDestroy");
                    MarkDestroyed(target);
                    break;
                default:
                    MarkDestroyed(target);
                    break;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component.awoken)
                {
                    Send(component, "OnDestroy");
                }
                MarkDestroyed(component);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObjectRef);
            }
            MarkDestroyed(go);
        }

        private static void MarkDestroyed(Object target)
        {
            target.isDestroyed = true;
            objects.Remove(target.GetInstanceID());
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            if (active == wasActive)
            {
                return;
            }
            if (active)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        private static void Activate(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!component.isDestroyed)
                {
                    AwakeAndEnable(component);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObjectRef.activeFlag && go.activeInHierarchy)
                {
                    Activate(child.gameObjectRef);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component.enabledRun)
                {
                    Disable(component);
                }
                StopCoroutines(component);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObjectRef.activeFlag)
                {
                    Deactivate(child.gameObjectRef);
                }
            }
        }

        // Awake once, then OnEnable if the component is enabled; the component then takes part in the frame.
        internal static void AwakeAndEnable(Component component)
        {
            if (!component.awoken)
            {
                component.awoken = true;
                Send(component, "Awake");
                if (component.isDestroyed || !component.gameObjectRef.activeInHierarchy)
                {
                    return;
                }
            }
            if (component.enabledRun || component is Behaviour behaviour && !behaviour.enabledFlag)
            {
                return;
            }
            component.enabledRun = true;
            if (HasLoopMessages(component.GetType()))
            {
                if (!component.inUpdateList)
                {
                    component.inUpdateList = true;
                    updateList.Add(component);
                }
                if (!component.started && !component.startQueued)
                {
                    component.startQueued = true;
                    startQueue.Add(component);
                }
            }
            Send(component, "OnEnable");
        }

        internal static void Disable(Component component)
        {
            component.enabledRun = false;
            Send(component, "OnDisable");
        }

        private static void StopCoroutines(Component component)
        {
            if (component is MonoBehaviour behaviour && coroutines.Count > 0)
            {
                behaviour.StopAllCoroutines();
            }
        }

        // Sends OnApplicationQuit and the like to every component of the active GameObjects.
        internal static void SendToAll(string message)
        {
            foreach (Object o in new List<Object>(objects.Values))
            {
                if (o is GameObject go && go.activeInHierarchy)
                {
                    foreach (Component component in go.components.ToArray())
                    {
                        Send(component, message);
                    }
                }
            }
        }

        private static bool HasLoopMessages(Type type)
        {
            return FindMessage(type, "Update") != null || FindMessage(type, "LateUpdate") != null
                || FindMessage(type, "FixedUpdate") != null || FindMessage(type, "Start") != null;
        }

        // Sends a message without arguments, declared on the object's type or a base type, private or not.
        internal static void Send(Object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method != null)
            {
                Invoke(target, method, null);
            }
        }

        internal static void Invoke(Object target, MethodInfo method, object[] arguments)
        {
            try
            {
                // The return value is dropped, so the body of a Start or other message declared as
                // IEnumerator never runs here, unlike Unity, which starts such a Start as a
                // coroutine.
                method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, target);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            Dictionary<string, MethodInfo> found;
            if (!messages.TryGetValue(type, out found))
            {
                found = new Dictionary<string, MethodInfo>();
                messages[type] = found;
            }
            MethodInfo method;
            if (!found.TryGetValue(message, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                found[message] = method;
            }
            return method;
        }

        // A method for SendMessage: without parameters, or with one that accepts the value.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            List<MethodInfo> candidates;
            if (!namedMethods.TryGetValue((type, name), out candidates))
            {
                candidates = new List<MethodInfo>();
                for (Type t = type; t != null; t = t.BaseType)
                {
                    foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (method.Name == name && method.GetParameters().Length <= 1)
                        {
                            candidates.Add(method);
                        }
                    }
                }
                namedMethods[(type, name)] = candidates;
            }
            foreach (MethodInfo method in candidates)
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 0 || (value == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value)))
                {
                    return method;
                }
            }
            return null;
        }
    }
}
