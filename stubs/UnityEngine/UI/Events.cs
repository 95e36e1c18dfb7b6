// Stand-in for the engine's event types (UnityEngine.Events): UnityEvent holds listeners added at run
// time and Invoke calls them in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Listeners = new List<Delegate>();

        public void RemoveAllListeners() => m_Listeners.Clear();

        protected void Add(Delegate listener)
        {
            if (listener != null) m_Listeners.Add(listener);
        }

        protected void Remove(Delegate listener) => m_Listeners.Remove(listener);

        /// <summary>A copy, so a listener may add or remove listeners while the event runs.</summary>
        protected Delegate[] Listeners() => m_Listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (var listener in Listeners()) ((UnityAction)listener)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in Listeners()) ((UnityAction<T0>)listener)(arg0);
        }
    }
}
