// Stand-in for Unity's engine: the player loop (object registry, message dispatch, activation, destruction, frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        /// <summary>Frames run so far; game time is Frame / 60.</summary>
        internal static int Frame;

        private static bool inStep;

        /// <summary>The first frame that has not begun: the next one during a frame, the coming one between frames.</summary>
        internal static int NextFrame => inStep ? Frame + 1 : Frame;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly List<KeyValuePair<int, Action>> frameActions = new List<KeyValuePair<int, Action>>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static void Register(GameObject go) => objects.Add(go);

        internal static GameObject[] AllGameObjectsSnapshot() => objects.ToArray();

        internal static Component CreateComponent(Type type, GameObject go)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            return c;
        }

        /// <summary>Runs an action at the start of a later frame (before Start/Update).</summary>
        internal static void AtFrame(int frame, Action action) => frameActions.Add(new KeyValuePair<int, Action>(frame, action));

        internal static bool HasPendingFrameActions => frameActions.Count > 0;

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null, fallback = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == (withArg ? 1 : 0)) { found = m; break; }
                    if (fallback == null && (n == 0 || (n == 1 && !withArg && m.GetParameters()[0].HasDefaultValue))) fallback = m;
                }
                if (found != null) break;
            }
            found = found ?? fallback;
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message method found by name; exceptions are reported, not thrown. An IEnumerator result runs as a coroutine.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, withArg);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { withArg ? arg : ps[0].DefaultValue };
            object result;
            try
            {
                result = m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.ReportCaught(e.InnerException ?? e);
                return true;
            }
            catch (ArgumentException e)
            {
                Debug.ReportCaught(e);
                return true;
            }
            if (result is IEnumerator routine && Object.IsAlive(mb) && mb.gameObject.m_Live)
                mb.StartCoroutine(routine);
            return true;
        }

        /// <summary>Sends a message to every MonoBehaviour of the object; true when one had the method.</summary>
        internal static bool SendMessage(GameObject go, string name, object arg, bool withArg)
        {
            bool found = false;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && Object.IsAlive(mb) && Call(mb, name, arg, withArg)) found = true;
            return found;
        }

        // ---- activation ----

        /// <summary>
        /// Brings a hierarchy's components up to date with its state: an object that became active in a scene
        /// gets Awake (once) and OnEnable; one that stopped being active gets OnDisable and loses its coroutines.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (go.m_Destroyed) return;
            bool live = go.activeInHierarchy && !go.IsTemplate;
            if (live != go.m_Live)
            {
                go.m_Live = live;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (go.m_Destroyed || go.m_Live != live) break;
                    if (c.m_Destroyed) continue;
                    c.OnLiveChanged(live);
                    if (live) Activate(c);
                    else
                    {
                        Deactivate(c);
                        if (c is MonoBehaviour mb) Scheduler.StopAll(mb);
                    }
                }
            }
            if (go.m_Destroyed) return;
            foreach (Transform child in go.transform.m_Children.ToArray())
                Refresh(child.m_GameObject);
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Destroyed || !mb.m_GameObject.m_Live) return;
            if (mb.m_Enabled && !mb.m_On)
            {
                mb.m_On = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb && mb.m_On)
            {
                mb.m_On = false;
                Call(mb, "OnDisable");
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + Math.Max(0f, delay)));
        }

        private static void ProcessDestroyQueue()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = new List<Object>();
                for (int i = 0; i < destroyQueue.Count; i++)
                {
                    if (destroyQueue[i].Value <= Time.timeAsDouble + 1e-6)
                    {
                        due.Add(destroyQueue[i].Key);
                        destroyQueue.RemoveAt(i--);
                    }
                }
                if (due.Count == 0) return;
                foreach (Object o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                // Destroying a Transform does nothing in this stub and reports nothing, unlike
                // Unity, which refuses it and logs an error saying to destroy the GameObject
                // instead.
                case Transform _:
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.m_Children)
                Collect(child.m_GameObject, list);
        }

        private static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
            {
                if (!g.m_Live) continue;
                g.m_Live = false;
                foreach (Component c in g.m_Components.ToArray())
                {
                    Deactivate(c);
                    if (c is MonoBehaviour mb) Scheduler.StopAll(mb);
                }
            }
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");

            Transform t = go.transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) Scheduler.StopAll(mb);
                }
                g.m_Destroyed = true;
                objects.Remove(g);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                Scheduler.StopAll(mb);
                if (mb.m_Awoken) Call(mb, "OnDestroy");
                Scheduler.StopAll(mb);
            }
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        // ---- the frame ----

        private static void ForEachLiveBehaviour(Action<MonoBehaviour> action)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.m_Destroyed || !go.m_Live) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (go.m_Destroyed || !go.m_Live) break;
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_On) action(mb);
                }
            }
        }

        internal static void Step()
        {
            inStep = true;
            try
            {
                RunFrame();
            }
            finally
            {
                inStep = false;
            }
            Frame++;
        }

        private static void RunFrame()
        {
            // Scene loads and other work scheduled for this frame.
            foreach (KeyValuePair<int, Action> pair in frameActions.ToArray())
            {
                if (pair.Key > Frame) continue;
                frameActions.Remove(pair);
                try { pair.Value(); }
                catch (Exception e) { Debug.ReportCaught(e); }
            }

            Input.BeginFrame();

            ForEachLiveBehaviour(mb =>
            {
                if (mb.m_Started) return;
                mb.m_Started = true;
                Call(mb, "Start");
            });
            ForEachLiveBehaviour(mb => { if (mb.m_Started) Call(mb, "Update"); });

            Scheduler.RunFrame();

            foreach (GameObject go in objects.ToArray())
            {
                if (go.m_Destroyed || !go.m_Live) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is Animator a && !a.m_Destroyed && a.m_Enabled && go.m_Live) a.Advance(Time.deltaTime * a.speed);
            }

            ForEachLiveBehaviour(mb => { if (mb.m_Started) Call(mb, "LateUpdate"); });

            ProcessDestroyQueue();
        }

        internal static void SendToAllActive(string message, object arg)
        {
            ForEachLiveBehaviour(mb => Call(mb, message, arg, true));
        }

        /// <summary>Destroys every object (with OnDisable/OnDestroy) and clears the loop's state.</summary>
        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
            objects.Clear();
            destroyQueue.Clear();
            frameActions.Clear();
            Scheduler.Clear();
            Frame = 0;
            inStep = false;
        }
    }
}
