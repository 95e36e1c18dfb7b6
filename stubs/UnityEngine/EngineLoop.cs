// Stand-in for the engine (UnityEngine): the frame loop. The engine itself runs frames; here a start or a
// test calls Step. It also keeps the live GameObjects and sends the lifecycle messages (Awake, OnEnable,
// Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy) found by name on each component type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Object> s_toDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, int> s_order = new Dictionary<Type, int>();

        /// <summary>Runs one frame: advances Time by dt; Start for behaviours not started yet; FixedUpdate and
        /// Update; due Invokes; coroutines; LateUpdate; then destroys what Destroy() named (OnDestroy runs).</summary>
        public static void Step(float dt = 0.02f)
        {
            Time.Advance(dt);
            List<MonoBehaviour> live = LiveBehaviours();
            foreach (MonoBehaviour b in live)
            {
                if (b.m_started || !IsRunning(b)) continue;
                b.m_started = true;
                Send(b, "Start");
            }
            // FixedUpdate runs exactly once per Step, before Update, whatever dt is; Unity runs it
            // on a fixed timestep, zero or more times per frame.
            foreach (MonoBehaviour b in live)
                if (b.m_started && IsRunning(b)) Send(b, "FixedUpdate");
            foreach (MonoBehaviour b in live)
                if (b.m_started && IsRunning(b)) Send(b, "Update");
            foreach (MonoBehaviour b in live)
                RunInvokes(b);
            foreach (MonoBehaviour b in live)
            {
                if (!b || !b.m_gameObject.activeInHierarchy) continue;
                foreach (Coroutine c in b.m_coroutines.ToArray())
                    if (!c.m_done && !c.Waiting) c.Resume();
            }
            foreach (MonoBehaviour b in live)
                if (b.m_started && IsRunning(b)) Send(b, "LateUpdate");
            FlushDestroyed();
            Input.EndFrame();
        }

        public static void Run(int frames, float dt = 0.02f)
        {
            for (int i = 0; i < frames; i++) Step(dt);
        }

        /// <summary>Destroys every object at once (OnDisable/OnDestroy run) and sets Time back to zero.</summary>
        public static void Reset()
        {
            s_toDestroy.Clear();
            foreach (GameObject go in s_objects.ToArray())
                if (go && go.m_transform.m_parent == null) DestroyNow(go);
            foreach (GameObject go in s_objects.ToArray())
                if (go) DestroyNow(go);
            s_objects.Clear();
            s_toDestroy.Clear();
            Time.Reset();
            Input.Reset();
        }

        internal static void Register(GameObject go) => s_objects.Add(go);

        internal static List<T> FindObjects<T>(bool includeInactive) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in s_objects)
            {
                if (!go || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T asT) found.Add(asT);
                foreach (Component c in go.m_components)
                    if (c is T t) found.Add(t);
            }
            return found;
        }

        private static bool IsRunning(MonoBehaviour b) => b && b.m_enabled && b.m_gameObject.activeInHierarchy;

        private static List<MonoBehaviour> LiveBehaviours()
        {
            var live = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components)
                    if (c is MonoBehaviour b) live.Add(b);
            }
            // OrderBy is stable, so behaviours with equal order keep the order of object creation
            // and then component order; Unity promises no order among them.
            return live.OrderBy(b => ExecutionOrder(b.GetType())).ToList();
        }

        private static int ExecutionOrder(Type type)
        {
            if (!s_order.TryGetValue(type, out int order))
                s_order[type] = order = type.GetCustomAttribute<DefaultExecutionOrderAttribute>(true)?.order ?? 0;
            return order;
        }

        private static void RunInvokes(MonoBehaviour b)
        {
            if (!b || b.m_invokes.Count == 0 || !b.m_gameObject.activeInHierarchy) return;
            foreach (MonoBehaviour.PendingInvoke pending in b.m_invokes.ToArray())
            {
                if (Time.time < pending.m_due || !b.m_invokes.Contains(pending)) continue;
                b.m_invokes.Remove(pending);
                // A method name the type lacks is dropped here without a word; Unity logs a
                // message that the Invoke could not be called.
                Send(b, pending.m_method);
            }
        }

        /// <summary>Brings a component in line with its object's state: Awake once the object is active,
        /// OnEnable / OnDisable as it turns on or off. Coroutines stop when the object goes inactive.</summary>
        internal static void Refresh(Component c)
        {
            if (c.m_destroyed) return;
            bool active = c.m_gameObject.activeInHierarchy;
            if (active && !c.m_awoken)
            {
                c.m_awoken = true;
                Send(c, "Awake");
                if (c.m_destroyed) return;
                active = c.m_gameObject.activeInHierarchy;
            }
            bool on = active && (c is not Behaviour b || b.m_enabled);
            if (on && !c.m_live)
            {
                c.m_live = true;
                Send(c, "OnEnable");
            }
            else if (!on && c.m_live)
            {
                c.m_live = false;
                if (!active && c is MonoBehaviour mb) mb.StopAllCoroutines();
                Send(c, "OnDisable");
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray()) Refresh(c);
            foreach (Transform child in go.m_transform.m_children.ToArray()) RefreshTree(child.m_gameObject);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!s_toDestroy.Contains(obj)) s_toDestroy.Add(obj);
        }

        private static void FlushDestroyed()
        {
            while (s_toDestroy.Count > 0)
            {
                Object[] batch = s_toDestroy.ToArray();
                s_toDestroy.Clear();
                foreach (Object obj in batch) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyTree(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying a Transform is not allowed: destroy its GameObject.");
                    break;
                case Component c:
                    Retire(c);
                    c.m_gameObject.m_components.Remove(c);
                    c.m_destroyed = true;
                    break;
                default:
                    Send(obj, "OnDestroy");
                    obj.m_destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            var objects = new List<GameObject>();
            Collect(go, objects);
            foreach (GameObject o in objects)
                foreach (Component c in o.m_components.ToArray())
                    Retire(c);
            go.m_transform.m_parent?.m_children.Remove(go.m_transform);
            go.m_transform.m_parent = null;
            foreach (GameObject o in objects)
            {
                foreach (Component c in o.m_components) c.m_destroyed = true;
                o.m_destroyed = true;
                s_objects.Remove(o);
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_transform.m_children) Collect(child.m_gameObject, into);
        }

        /// <summary>OnDisable (if on) and OnDestroy (if awoken) for a component about to go.</summary>
        private static void Retire(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                mb.m_invokes.Clear();
            }
            if (c.m_live)
            {
                c.m_live = false;
                Send(c, "OnDisable");
            }
            if (c.m_awoken) Send(c, "OnDestroy");
        }

        /// <summary>Calls the parameterless instance method of that name (any access) if the type has one;
        /// an exception is logged, as the engine does, and the frame goes on.</summary>
        internal static void Send(Object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (s_messages.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            s_messages[(type, message)] = found;
            return found;
        }
    }
}
