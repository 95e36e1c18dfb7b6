// Stand-in for the engine (UnityEngine): Instantiate's copying. A GameObject is copied with its components
// and children; a component's public and [SerializeField] fields (and those of nested [Serializable] objects) are copied, as the
// engine copies serialized fields; engine stand-in types (namespaces UnityEngine*, TMPro) copy all their fields.
// References to objects inside the copied tree point to the copies; other references are kept; arrays and
// lists are copied; delegates and other collections keep the copy's own initial values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? placement)
        {
            if (!original) throw new ArgumentException("The Object to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                EngineLoop.Send(copy, "Awake");
                return copy;
            }
            GameObject source = original is Component c ? c.m_gameObject : (GameObject)original;
            var pairs = new List<(GameObject, GameObject)>();
            GameObject root = CopyTree(source, null, map, pairs);
            foreach ((GameObject from, GameObject to) in pairs)
            {
                for (int i = 0; i < from.m_components.Count; i++)
                {
                    if (from.m_components[i] is Transform t) to.m_transform.CopyLocal(t);
                    if (from.m_components[i] is Behaviour b) ((Behaviour)to.m_components[i]).m_enabled = b.m_enabled;
                    CopyFields(from.m_components[i], to.m_components[i], map);
                }
            }
            root.name = source.name + "(Clone)";
            if (parent != null)
            {
                root.m_transform.SetParent(parent, false);
                if (worldPositionStays)
                {
                    root.m_transform.position = source.m_transform.position;
                    root.m_transform.rotation = source.m_transform.rotation;
                }
            }
            if (placement is (Vector3 position, Quaternion rotation))
            {
                root.m_transform.position = position;
                root.m_transform.rotation = rotation;
            }
            root.m_activeSelf = source.m_activeSelf;
            EngineLoop.RefreshTree(root);
            return (Object)map[original];
        }

        /// <summary>New GameObjects with new components (no fields yet, no Awake), inactive in the hierarchy until done.</summary>
        private static GameObject CopyTree(GameObject from, Transform parent, Dictionary<object, object> map, List<(GameObject, GameObject)> pairs)
        {
            var to = new GameObject(from.m_transform.GetType(), from.name);
            to.layer = from.layer;
            // The copy's root stays inactive until it is complete, so no Awake runs early.
            to.m_activeSelf = parent != null && from.m_activeSelf;
            map[from] = to;
            map[from.m_transform] = to.m_transform;
            foreach (Component c in from.m_components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = to;
                to.m_components.Add(copy);
                map[c] = copy;
            }
            pairs.Add((from, to));
            foreach (Transform child in from.m_transform.m_children)
            {
                GameObject childCopy = CopyTree(child.m_gameObject, to.m_transform, map, pairs);
                childCopy.m_transform.m_parent = to.m_transform;
                to.m_transform.m_children.Add(childCopy.m_transform);
            }
            return to;
        }

        private static bool IsEngineType(Type t) =>
            t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("TMPro"));

        private static bool IsEngineBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) ||
            t == typeof(ScriptableObject) || t == typeof(Transform);

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
            {
                bool all = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!all && ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly)) continue;
                    object value = CopyValue(f.GetValue(from), map);
                    if (!ReferenceEquals(value, Skip)) f.SetValue(to, value);
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            switch (value)
            {
                case Object:
                    return value;
                case Delegate:
                    return Skip;
                // This stub also copies arrays of arrays and lists of lists. Unity does not
                // serialize nested collections, so in Unity such fields keep the clone's own
                // initial values.
                case Array array:
                {
                    Type element = array.GetType().GetElementType();
                    if (typeof(Delegate).IsAssignableFrom(element)) return Skip;
                    var copy = Array.CreateInstance(element, array.Length);
                    map[value] = copy;
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                }
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (typeof(Delegate).IsAssignableFrom(type.GetGenericArguments()[0])) return Skip;
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value is IEnumerable) return Skip;
            if (type.IsDefined(typeof(SerializableAttribute), false) || IsEngineType(type))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                // This map keeps shared references shared: two fields that point to one
                // [Serializable] object end up pointing to one copy. Unity serializes such objects
                // inline, so each field gets its own separate copy.
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            // Here the copy shares the original's object. Unity does not serialize instances of
            // classes without [Serializable], so in Unity the clone's field keeps its own initial
            // value.
            return value;
        }
    }
}
