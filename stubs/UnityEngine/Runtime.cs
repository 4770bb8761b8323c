// Part of the stand-in for Unity's UnityEngine: the object registry, the lifecycle messages and the coroutine scheduler behind the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        private sealed class CoroutineRun
        {
            public MonoBehaviour Owner;
            public IEnumerator Routine;
            public string MethodName;
            public Coroutine Handle;
            public object Wait;
            public int SteppedFrame;
            public float ResumeTime;
        }

        private sealed class InvokeCall
        {
            public MonoBehaviour Owner;
            public string MethodName;
            public float Time;
        }

        private static readonly List<WeakReference<Object>> s_tracked = new List<WeakReference<Object>>();
        private static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        private static readonly List<Component> s_components = new List<Component>();
        private static readonly List<CoroutineRun> s_coroutines = new List<CoroutineRun>();
        private static readonly List<InvokeCall> s_invokes = new List<InvokeCall>();
        private static readonly List<Object> s_pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static List<GameObject> s_loadedObjects;
        private static AsyncOperation s_pendingLoad;
        private static float s_fixedTime;

        internal static bool IsLoading
        {
            get { return s_loadedObjects != null; }
        }

        #region Registry

        internal static void Track(Object obj)
        {
            s_tracked.Add(new WeakReference<Object>(obj));
        }

        internal static void Register(GameObject go)
        {
            s_gameObjects.Add(go);
            if (s_loadedObjects != null)
            {
                s_loadedObjects.Add(go);
            }
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_gameObject = go;
            go.m_components.Add(c);
            s_components.Add(c);
        }

        /// <summary>Components and GameObjects of the scene, in creation order; inactive ones only when asked.</summary>
        internal static IEnumerable<Object> SceneObjects(bool includeInactive)
        {
            foreach (var go in s_gameObjects.ToArray())
            {
                if (!go.m_destroyed && (includeInactive || go.activeInHierarchy))
                {
                    yield return go;
                }
            }
            foreach (var c in s_components.ToArray())
            {
                if (!c.m_destroyed && (includeInactive || c.m_gameObject.activeInHierarchy))
                {
                    yield return c;
                }
            }
        }

        internal static IEnumerable<Object> AllObjects()
        {
            Object obj;
            foreach (var reference in s_tracked.ToArray())
            {
                if (reference.TryGetTarget(out obj) && !obj.m_destroyed)
                {
                    yield return obj;
                }
            }
        }

        #endregion

        #region Messages

        private static MethodInfo FindMethod(Type type, string name, object value, bool withValue)
        {
            MethodInfo method;
            var key = (type, withValue ? name + "/" + (value == null ? "null" : value.GetType().FullName) : name);
            if (s_methods.TryGetValue(key, out method))
            {
                return method;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; method == null && t != null && t != typeof(Object); t = t.BaseType)
            {
                method = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && Accepts(m, value, withValue));
            }
            s_methods[key] = method;
            return method;
        }

        /// <summary>A message method takes no argument, or one that the value fits.</summary>
        private static bool Accepts(MethodInfo method, object value, bool withValue)
        {
            var parameters = method.GetParameters();
            if (parameters.Length == 0 || !withValue)
            {
                return parameters.Length == 0;
            }
            var type = parameters[0].ParameterType;
            return parameters.Length == 1 && (value == null ? !type.IsValueType : type.IsInstanceOfType(value));
        }

        private static object Call(object target, MethodInfo method, object value)
        {
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Calls an engine message (Awake, Start, Update, ...) declared on the behaviour's type or a base, whatever its access.</summary>
        private static object Message(Behaviour b, string name)
        {
            var method = FindMethod(b.GetType(), name, null, false);
            return method == null ? null : Call(b, method, null);
        }

        internal static object CallByName(MonoBehaviour b, string name, object value)
        {
            var method = FindMethod(b.GetType(), name, value, true);
            if (method == null)
            {
                Debug.LogError("Method " + name + " not found on " + b.GetType().Name);
                return null;
            }
            return Call(b, method, value);
        }

        internal static bool SendMessage(MonoBehaviour b, string name, object value)
        {
            var method = FindMethod(b.GetType(), name, value, true);
            if (method != null)
            {
                Call(b, method, value);
            }
            return method != null;
        }

        #endregion

        #region Lifecycle

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (go.m_components.All(c => !require.m_Type0.IsInstanceOfType(c)))
                {
                    AddComponent(go, require.m_Type0);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(go, component);
            var behaviour = component as Behaviour;
            if (behaviour != null && !IsLoading && go.activeInHierarchy)
            {
                Activate(behaviour);
            }
            return component;
        }

        private static void Activate(Behaviour b)
        {
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                Message(b, "Awake");
            }
            if (b.m_enabled && !b.m_onEnabled && !b.m_destroyed && b.m_gameObject.activeInHierarchy)
            {
                b.m_onEnabled = true;
                Message(b, "OnEnable");
            }
        }

        private static void Deactivate(Behaviour b)
        {
            if (b.m_onEnabled)
            {
                b.m_onEnabled = false;
                Message(b, "OnDisable");
            }
            StopCoroutines(b as MonoBehaviour, null);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_enabled == value)
            {
                return;
            }
            b.m_enabled = value;
            if (IsLoading || !b.m_awoken || !b.m_gameObject.activeInHierarchy)
            {
                return;
            }
            if (value)
            {
                Activate(b);
            }
            else if (b.m_onEnabled)
            {
                b.m_onEnabled = false;
                Message(b, "OnDisable");
            }
        }

        /// <summary>Each GameObject of the hierarchy with whether it is active in hierarchy now.</summary>
        internal static List<KeyValuePair<GameObject, bool>> Activity(GameObject root)
        {
            return root.transform.SelfAndDescendants().Select(go => new KeyValuePair<GameObject, bool>(go, go.activeInHierarchy)).ToList();
        }

        /// <summary>Sends Awake/OnEnable or OnDisable to the behaviours whose GameObject changed activity since Activity() was taken.</summary>
        internal static void ApplyActivity(List<KeyValuePair<GameObject, bool>> before)
        {
            if (IsLoading)
            {
                return;
            }
            foreach (var pair in before)
            {
                bool now = pair.Key.activeInHierarchy;
                if (now == pair.Value)
                {
                    continue;
                }
                foreach (var b in pair.Key.m_components.OfType<Behaviour>().ToArray())
                {
                    if (now)
                    {
                        Activate(b);
                    }
                    else
                    {
                        Deactivate(b);
                    }
                }
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_activeSelf == value)
            {
                return;
            }
            var before = Activity(go);
            go.m_activeSelf = value;
            ApplyActivity(before);
        }

        /// <summary>Awake and OnEnable for every active behaviour of objects made while loading or instantiating.</summary>
        internal static void Awaken(IEnumerable<GameObject> objects)
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.m_destroyed && go.activeInHierarchy)
                {
                    foreach (var b in go.m_components.OfType<Behaviour>().ToArray())
                    {
                        Activate(b);
                    }
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if ((object)obj != null && !obj.m_destroyed && !obj.m_destroyPending)
            {
                obj.m_destroyPending = true;
                s_pendingDestroy.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            var component = obj as Component;
            if (go != null)
            {
                var objects = go.transform.SelfAndDescendants().ToList();
                var behaviours = objects.SelectMany(o => o.m_components.OfType<Behaviour>()).ToList();
                behaviours.ForEach(Deactivate);
                foreach (var b in behaviours.Where(b => b.m_awoken))
                {
                    Message(b, "OnDestroy");
                }
                if ((object)go.transform.m_parent != null)
                {
                    go.transform.m_parent.m_children.Remove(go.transform);
                }
                foreach (var o in objects)
                {
                    o.m_components.ForEach(c => c.m_destroyed = true);
                    o.m_destroyed = true;
                }
            }
            else if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (component != null)
            {
                var b = component as Behaviour;
                if (b != null)
                {
                    Deactivate(b);
                    if (b.m_awoken)
                    {
                        Message(b, "OnDestroy");
                    }
                }
                component.m_destroyed = true;
                component.m_gameObject.m_components.Remove(component);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        private static void DestroyPending()
        {
            while (s_pendingDestroy.Count > 0)
            {
                var obj = s_pendingDestroy[0];
                s_pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
            s_gameObjects.RemoveAll(go => go.m_destroyed);
            s_components.RemoveAll(c => c.m_destroyed);
            s_coroutines.RemoveAll(r => r.Handle.m_done);
            Object unused;
            s_tracked.RemoveAll(r => !r.TryGetTarget(out unused));
        }

        #endregion

        #region Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var run = new CoroutineRun { Owner = owner, Routine = routine, MethodName = methodName, Handle = new Coroutine() };
            s_coroutines.Add(run);
            Step(run);
            return run.Handle;
        }

        private static void Step(CoroutineRun run)
        {
            bool more;
            try
            {
                more = run.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                Finish(run);
                return;
            }
            run.Wait = run.Routine.Current;
            run.SteppedFrame = Time.frameCount;
            var seconds = run.Wait as WaitForSeconds;
            if (seconds != null)
            {
                run.ResumeTime = Time.time + seconds.m_seconds;
            }
        }

        private static void Finish(CoroutineRun run)
        {
            if (run.Handle.m_done)
            {
                return;
            }
            run.Handle.m_done = true;
            foreach (var waiting in s_coroutines.Where(r => !r.Handle.m_done && r.Wait == run.Handle).ToArray())
            {
                Step(waiting);
            }
        }

        private static bool IsReady(CoroutineRun run, bool endOfFrame)
        {
            var wait = run.Wait;
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.time >= run.ResumeTime;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).m_done;
            }
            if (wait is AsyncOperation)
            {
                return ((AsyncOperation)wait).isDone;
            }
            if (wait is WWW)
            {
                return ((WWW)wait).isDone;
            }
            return run.SteppedFrame < Time.frameCount;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var run in s_coroutines.ToArray())
            {
                if (!run.Handle.m_done && IsReady(run, endOfFrame))
                {
                    Step(run);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (var run in s_coroutines.ToArray())
            {
                if (run.Owner == (object)owner && (methodName == null || run.MethodName == methodName))
                {
                    run.Handle.m_done = true;
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float delay)
        {
            s_invokes.Add(new InvokeCall { Owner = owner, MethodName = methodName, Time = Time.time + delay });
        }

        private static void RunInvokes()
        {
            foreach (var call in s_invokes.Where(i => Time.time >= i.Time).ToArray())
            {
                s_invokes.Remove(call);
                if (!call.Owner.m_destroyed)
                {
                    // CallByName passes withValue true, so a method that takes one reference-type
                    // parameter also matches here and is called with null, whereas Unity's Invoke
                    // calls only parameterless methods.
                    CallByName(call.Owner, call.MethodName, null);
                }
            }
        }

        #endregion

        #region Frame

        private static void ForEachBehaviour(string message, bool startedOnly)
        {
            foreach (var b in s_components.OfType<Behaviour>().ToArray())
            {
                if (!b.m_destroyed && b.m_enabled && b.m_awoken && (b.m_started || !startedOnly) && b.m_gameObject.activeInHierarchy)
                {
                    Message(b, message);
                }
            }
        }

        private static void RunStarts()
        {
            foreach (var b in s_components.OfType<Behaviour>().ToArray())
            {
                if (!b.m_destroyed && !b.m_started && b.m_enabled && b.m_awoken && b.m_gameObject.activeInHierarchy)
                {
                    b.m_started = true;
                    var routine = Message(b, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine((MonoBehaviour)b, routine, null);
                    }
                }
            }
        }

        /// <summary>Each live camera in depth order: OnPreRender on its object, OnWillRenderObject on the renderers it sees, OnPostRender.</summary>
        private static void Render()
        {
            foreach (var camera in s_components.OfType<Camera>().Where(c => !c.m_destroyed && c.enabled && c.m_gameObject.activeInHierarchy)
                .OrderBy(c => c.depth).ToArray())
            {
                SendToObject(camera.m_gameObject, "OnPreRender", null);
                foreach (var renderer in s_components.OfType<Renderer>().ToArray())
                {
                    // Visibility here is only the object being active plus the camera's culling
                    // mask, with no frustum test. Every active renderer on a culled-in layer
                    // therefore gets OnWillRenderObject from each enabled camera.
                    if (!renderer.m_destroyed && renderer.isVisible && (camera.cullingMask & (1 << renderer.m_gameObject.layer)) != 0)
                    {
                        SendToObject(renderer.m_gameObject, "OnWillRenderObject", null);
                    }
                }
                SendToObject(camera.m_gameObject, "OnPostRender", null);
            }
        }

        /// <summary>Calls the message on every started, enabled behaviour of the object that has it.</summary>
        internal static void SendToObject(GameObject go, string message, object value)
        {
            foreach (var b in go.m_components.OfType<MonoBehaviour>().ToArray())
            {
                if (!b.m_destroyed && b.m_enabled && b.m_started && go.activeInHierarchy)
                {
                    SendMessage(b, message, value);
                }
            }
        }

        internal static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.NewFrame();
            RunStarts();
            s_fixedTime += deltaTime;
            // Unity limits the catch-up steps by Time.maximumDeltaTime, but here every owed step
            // runs: a deltaTime of 1 second at the fixed 0.02 gives 50 FixedUpdate calls and 50
            // trigger passes in one frame.
            while (s_fixedTime >= Time.fixedDeltaTime)
            {
                s_fixedTime -= Time.fixedDeltaTime;
                ForEachBehaviour("FixedUpdate", true);
                Physics.SendTriggerMessages();
            }
            ForEachBehaviour("Update", true);
            RunCoroutines(false);
            RunInvokes();
            ForEachBehaviour("LateUpdate", true);
            Render();
            ForEachBehaviour("OnGUI", true);
            RunCoroutines(true);
            DestroyPending();
            LoadPending();
        }

        #endregion

        #region Scenes

        internal static AsyncOperation LoadLevel(string name)
        {
            s_pendingLoad = new AsyncOperation(name);
            return s_pendingLoad;
        }

        private static void LoadPending()
        {
            var load = s_pendingLoad;
            if (load == null)
            {
                return;
            }
            s_pendingLoad = null;
            Action build;
            if (!Application.Scenes.TryGetValue(load.m_levelName, out build))
            {
                Debug.LogError("Level '" + load.m_levelName + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                load.isDone = true;
                return;
            }
            foreach (var go in s_gameObjects.ToArray())
            {
                if (!go.m_destroyed && (object)go.transform.m_parent == null && !go.m_dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            DestroyPending();
            Application.loadedLevelName = load.m_levelName;
            Application.loadedLevel = Application.Scenes.IndexOf(load.m_levelName);
            var loaded = s_loadedObjects = new List<GameObject>();
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_loadedObjects = null;
            }
            Awaken(loaded);
            foreach (var b in s_components.OfType<MonoBehaviour>().ToArray())
            {
                if (!b.m_destroyed && b.m_gameObject.activeInHierarchy)
                {
                    SendMessage(b, "OnLevelWasLoaded", Application.loadedLevel);
                }
            }
            load.isDone = true;
        }

        /// <summary>Destroys every object and forgets all pending work: the player quits.</summary>
        internal static void Reset()
        {
            // Unlike Unity, which sends OnApplicationQuit to every object before the player quits,
            // objects here get only OnDisable and OnDestroy from DestroyNow.
            foreach (var go in s_gameObjects.ToArray())
            {
                if ((object)go.transform.m_parent == null)
                {
                    DestroyNow(go);
                }
            }
            PlayerPrefs.SaveAtQuit();
            s_gameObjects.Clear();
            s_components.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_pendingDestroy.Clear();
            s_tracked.Clear();
            s_pendingLoad = null;
            s_fixedTime = 0f;
            Physics.ResetTriggers();
            Input.Reset();
            Time.frameCount = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Application.loadedLevelName = "";
            Application.loadedLevel = -1;
        }

        #endregion
    }
}
