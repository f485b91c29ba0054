// Stand-in for Unity's engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;

        internal bool m_Destroyed;
        private string m_Name = "";
        private readonly int m_InstanceId = nextInstanceId++;

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value ?? "";
        }

        /// <summary>True for a live object: not null and not destroyed (Unity's fake null).</summary>
        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !IsAlive(a), bNull = !IsAlive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && !IsAlive(this);
        }

        public override int GetHashCode() => m_InstanceId;

        public override string ToString() => IsAlive(this) ? $"{name} ({GetType().FullName})" : "null";

        // ---- lifetime ----

        /// <summary>Destroys the object at the end of the frame (or after t seconds of game time).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsAlive(obj)) return;
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
                return;
            }
            Engine.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (!IsAlive(target)) return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            Transform root = go.transform.root;
            if (go.transform != root)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_Scene = SceneManagerState.DontDestroyScene;
        }

        // ---- instantiation ----

        /// <summary>A copy of the object (of its whole GameObject for a GameObject or component) in the active scene.</summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original);

        // ---- search ----

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.AllGameObjectsSnapshot())
            {
                if (!go.activeInHierarchy || go.IsTemplate) continue;
                if (go is T self) return self;
                foreach (Component c in go.m_Components)
                    if (c is T t) return t;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        /// <summary>Root only: the object is a prefab template (outside every scene; no messages).</summary>
        internal bool m_Template;
        /// <summary>Root only: the scene the hierarchy belongs to.</summary>
        internal SceneData m_Scene;
        /// <summary>Last activation state delivered to the components (active in hierarchy and not a template).</summary>
        internal bool m_Live;
        private string m_Tag = "Untagged";

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool template, params Type[] components)
        {
            this.name = name;
            m_Template = template;
            bool rect = false;
            foreach (Type t in components)
                if (typeof(RectTransform).IsAssignableFrom(t)) rect = true;
            Transform tr = rect ? new RectTransform() : new Transform();
            tr.m_GameObject = this;
            m_Components.Add(tr);
            if (!template)
                m_Scene = SceneManagerState.ActiveSceneData;
            Engine.Register(this);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
            Engine.Refresh(this);
        }

        public Transform transform => (Transform)m_Components[0];

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        internal GameObject RootObject => transform.root.m_GameObject;

        internal bool IsTemplate => RootObject.m_Template;

        public string tag
        {
            get => m_Tag;
            // Any non-empty string is accepted here, and null or empty becomes Untagged; Unity
            // rejects a tag that is not defined in its tag manager.
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        /// <summary>
        /// Any int is kept here; Unity only accepts layers 0 to 31 and reports an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.Refresh(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed) throw new InvalidOperationException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (typeof(Transform).IsAssignableFrom(componentType))
                return ReplaceTransform(componentType);
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add a component of type " + componentType.Name);
                return null;
            }
            // Only the first required type is added here; Unity's RequireComponent can name up to
            // three types, and Unity adds each one that is missing.
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            }
            Component c = Engine.CreateComponent(componentType, this);
            m_Components.Add(c);
            if (m_Live) Engine.Activate(c);
            return c;
        }

        private Component ReplaceTransform(Type type)
        {
            Transform old = transform;
            if (type.IsInstanceOfType(old)) return old;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.CopyFrom(old);
            m_Components[0] = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list, false);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
            {
                if (c is T t)
                {
                    list.Add(t);
                    if (firstOnly) return;
                }
            }
            foreach (Transform child in go.transform.m_Children)
            {
                CollectInChildren(child.m_GameObject, includeInactive, list, firstOnly);
                if (firstOnly && list.Count > 0) return;
            }
        }

        /// <summary>Finds an active GameObject in a scene by name.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (GameObject go in Engine.AllGameObjectsSnapshot())
                if (go.name == name && !go.IsTemplate && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject.transform;

        public override string name
        {
            get => m_GameObject != null ? m_GameObject.name : base.name;
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get => m_GameObject.tag;
            set => m_GameObject.tag = value;
        }

        /// <summary>The engine's notice that the object became active in a scene (true) or stopped being so.</summary>
        internal virtual void OnLiveChanged(bool live) { }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);

    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && m_GameObject != null && m_GameObject.m_Live && mb.m_Awoken)
                {
                    if (value) Engine.Activate(this);
                    else Engine.Deactivate(this);
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && !m_GameObject.IsTemplate;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_On;       // OnEnable delivered without a matching OnDisable
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_GameObject.IsTemplate || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            if (routine.m_Owner == this) Scheduler.Stop(routine);
        }

        public void StopAllCoroutines() => Scheduler.StopAll(this);
    }

    /// <summary>
    /// Unity's ScriptableObject offers CreateInstance and sends messages such as Awake and
    /// OnEnable; here it adds nothing to Object.
    /// </summary>
    public class ScriptableObject : Object
    {
    }
}
