// Stand-in for the engine (UnityEngine): the base of every engine object. A destroyed object equals null;
// Instantiate copies objects (see Cloner.cs).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string m_name = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get => m_name;
            set => m_name = value;
        }

        /// <summary>Destroys the object at the end of the current frame (EngineLoop.Step).</summary>
        public static void Destroy(Object obj)
        {
            if (obj) EngineLoop.QueueDestroy(obj);
        }

        /// <summary>There are no scenes to unload: nothing to do.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, false, null);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Clone(original, parent, worldPositionStays, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, false, (position, rotation));

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, false, (position, rotation));

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null);

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) =>
            Cloner.Clone(original, parent, worldPositionStays, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Clone(original, null, false, (position, rotation));

        /// <summary>Live components (or GameObjects) of type T on active GameObjects.</summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            EngineLoop.FindObjects<T>(false).ToArray();

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_destroyed;
            bool bNull = b is null || b.m_destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj is not null && !obj.m_destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && m_destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().Name})";
    }

    /// <summary>Marks a non-public field that Instantiate copies like a public one.</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute { }

    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }

    public static class Resources
    {
        /// <summary>Every live object of type T, also those on inactive GameObjects (such as prefabs).</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => EngineLoop.FindObjects<T>(true).ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)System.Activator.CreateInstance(typeof(T), true);
            EngineLoop.Send(instance, "Awake");
            return instance;
        }
    }
}
