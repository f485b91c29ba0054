// Stand-in for Unity's engine: Object.Instantiate (deep copy of a hierarchy, fields copied, references inside it remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies objects as Unity's serializer would for Instantiate: every instance field of the components
    /// (public and private, inherited too; not readonly or [NonSerialized] ones) is copied; references to
    /// objects and components inside the copied hierarchy point to the copies, other Object references stay.
    /// Arrays, List&lt;T&gt; and [Serializable] classes of the game are copied deeply; other reference types
    /// (dictionaries, coroutines, ...) are not copied: the copy keeps what its constructor made.
    /// </summary>
    internal static class Cloner
    {
        private static readonly object NotCopied = new object();

        /// <summary>Engine base classes whose fields are the engine's own state, never copied by reflection.</summary>
        private static bool IsEngineBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) ||
            t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);

        internal static Object Instantiate(Object original)
        {
            if (!Object.IsAlive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

            if (srcGo == null)
            {
                Object copy = CreateLike(original);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyHierarchy(srcGo, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
            }
            root.name = srcGo.name + "(Clone)";

            // A root of the active scene where the original is; then it wakes up (Awake/OnEnable) if active.
            root.transform.CopyPlacement(srcGo.transform);
            root.transform.m_LocalPosition = srcGo.transform.position;
            root.transform.m_LocalRotation = srcGo.transform.rotation;
            root.m_Template = false;
            root.m_Scene = SceneManagerState.ActiveSceneData;
            Engine.Refresh(root);
            return (Object)map[original];
        }

        private static GameObject CopyHierarchy(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = src.transform is RectTransform
                ? new GameObject(src.name, true, typeof(RectTransform))
                : new GameObject(src.name, true);
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = Engine.CreateComponent(c.GetType(), go);
                go.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject childCopy = CopyHierarchy(child.m_GameObject, map, pairs);
                childCopy.transform.CopyPlacement(child);
                childCopy.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(childCopy.transform);
            }
            return go;
        }

        private static Object CreateLike(Object original)
        {
            Type type = original.GetType();
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return (Object)Activator.CreateInstance(type, true);
            return (Object)RuntimeHelpers.GetUninitializedObject(type);
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && !IsEngineBase(t) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
#pragma warning disable SYSLIB0050 // [NonSerialized]/[Serializable] are what Unity's serializer reads too
                    // Private fields are copied whatever their attributes, auto-property backing
                    // fields included, unlike Unity, whose serializer copies only public fields
                    // and [SerializeField] ones and leaves the rest of the clone as its
                    // constructor and field initializers set them.
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
#pragma warning restore SYSLIB0050
                    object value = CopyValue(f.GetValue(src), map);
                    if (!ReferenceEquals(value, NotCopied)) f.SetValue(dst, value);
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            // Delegate fields are copied here, with targets inside the copied hierarchy swapped
            // for their copies; Unity does not serialize delegates, so its clone keeps what its
            // constructor set.
            if (value is Delegate d) return RemapDelegate(d, map);
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal) return value;
            if (type.IsValueType)
            {
                if (type.Assembly == typeof(object).Assembly || type.Assembly == typeof(Object).Assembly) return value;
                object boxed = RuntimeHelpers.GetUninitializedObject(type);
                CopyAllFields(value, boxed, map);
                return boxed;
            }
            // An object met twice gives one shared copy here, so a list or [Serializable] object
            // held by two fields stays shared in the clone and cycles are kept; Unity serializes
            // these by value, giving each field its own copy.
            if (map.TryGetValue(value, out object already)) return already;
            if (value is Array array)
            {
                // Arrays of any rank are copied here, while Unity's serializer skips
                // multidimensional arrays.
                var lengths = new int[array.Rank];
                for (int i = 0; i < lengths.Length; i++) lengths[i] = array.GetLength(i);
                Array copy = Array.CreateInstance(type.GetElementType(), lengths);
                map[value] = copy;
                var index = new int[array.Rank];
                for (int n = 0; n < array.Length; n++)
                {
                    int rest = n;
                    for (int i = array.Rank - 1; i >= 0; i--)
                    {
                        index[i] = rest % lengths[i];
                        rest /= lengths[i];
                    }
                    object element = CopyValue(array.GetValue(index), map);
                    copy.SetValue(ReferenceEquals(element, NotCopied) ? array.GetValue(index) : element, index);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object element in (IList)value)
                {
                    object c = CopyValue(element, map);
                    copy.Add(ReferenceEquals(c, NotCopied) ? element : c);
                }
                return copy;
            }
#pragma warning disable SYSLIB0050
            bool serializable = (type.Attributes & TypeAttributes.Serializable) != 0;
#pragma warning restore SYSLIB0050
            if (serializable && type.Assembly != typeof(object).Assembly)
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopyAllFields(value, copy, map);
                return copy;
            }
            return NotCopied;
        }

        /// <summary>Copies every field of a plain [Serializable] object or struct (a field that cannot be copied is shared).</summary>
        private static void CopyAllFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object original = f.GetValue(src);
                    object value = CopyValue(original, map);
                    f.SetValue(dst, ReferenceEquals(value, NotCopied) ? original : value);
                }
            }
        }

        private static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate single in d.GetInvocationList())
            {
                Delegate part = single;
                if (single.Target is Object target && map.TryGetValue(target, out object copy))
                    part = Delegate.CreateDelegate(single.GetType(), copy, single.Method);
                result = Delegate.Combine(result, part);
            }
            return result;
        }
    }
}
