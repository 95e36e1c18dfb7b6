// Stand-in for the engine (UnityEngine): behaviours, coroutines and delayed invokes, driven by EngineLoop.Step.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        /// <summary>Turning a behaviour off or on calls its OnDisable / OnEnable (when its object is active).</summary>
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                EngineLoop.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => m_enabled && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        internal readonly List<PendingInvoke> m_invokes = new List<PendingInvoke>();

        /// <summary>Runs the routine up to its first yield at once, then on with each EngineLoop.Step.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            m_coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_coroutines) c.m_done = true;
            m_coroutines.Clear();
        }

        /// <summary>Calls the named method of this behaviour after the delay.</summary>
        public void Invoke(string methodName, float time) =>
            m_invokes.Add(new PendingInvoke { m_method = methodName, m_due = Time.time + time });

        public void CancelInvoke() => m_invokes.Clear();

        internal sealed class PendingInvoke
        {
            public string m_method;
            public float m_due;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds) => m_seconds = seconds;
    }

    /// <summary>A running routine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour m_owner;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private float m_waitUntil = float.MinValue;
        private Coroutine m_waitFor;
        private int m_frame = -1;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        /// <summary>True while its wait lasts, and in the frame in which it last ran.</summary>
        internal bool Waiting => m_frame == Time.frameCount || Time.time < m_waitUntil || (m_waitFor != null && !m_waitFor.m_done);

        /// <summary>Runs the routine until its next yield; false once it has ended.</summary>
        internal bool Advance()
        {
            m_frame = Time.frameCount;
            while (!m_done && m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    m_stack.Clear();
                    break;
                }
                if (!more)
                {
                    m_stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        m_stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        m_waitUntil = Time.time + wait.m_seconds;
                        break;
                    case Coroutine other:
                        m_waitFor = other;
                        break;
                }
                return true;
            }
            m_done = true;
            m_owner.m_coroutines.Remove(this);
            return false;
        }

        internal void Resume()
        {
            m_waitUntil = float.MinValue;
            m_waitFor = null;
            Advance();
        }
    }

    /// <summary>Runs a behaviour before (negative) or after (positive) the others in each frame.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrderAttribute : Attribute
    {
        public DefaultExecutionOrderAttribute(int order) => this.order = order;

        public int order { get; }
    }
}
