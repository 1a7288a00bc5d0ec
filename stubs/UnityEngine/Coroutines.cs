// Stand-in for the Unity engine (UnityEngine): coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Like the engine's: an IEnumerator whose MoveNext is keepWaiting, so it runs as a nested routine.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_waitUntil;

        public WaitForSecondsRealtime(float time)
        {
            // The clock starts when the instruction is built. Unity's WaitForSecondsRealtime
            // starts it at the first keepWaiting and resets once the wait ends, so a Unity
            // instance can be built early or yielded again.
            m_waitUntil = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_waitUntil; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_predicate(); }
        }
    }

    /// <summary>A running routine: a stack of nested enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal bool m_done;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private readonly List<Coroutine> m_waiters = new List<Coroutine>();
        private object m_wait;
        private int m_waitFrame;
        private float m_resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        /// <summary>True when the routine may run in this phase of the frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (m_done)
            {
                return false;
            }
            if (m_wait is WaitForEndOfFrame)
            {
                return endOfFrame && Time.frameCount >= m_waitFrame;
            }
            if (endOfFrame || m_wait is Coroutine)
            {
                return false;
            }
            if (m_wait is WaitForSeconds)
            {
                return Time.frameCount > m_waitFrame && Time.time >= m_resumeTime;
            }
            return Time.frameCount > m_waitFrame;
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        internal void Step()
        {
            while (!m_done)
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
                    Stop();
                    return;
                }
                if (m_done)
                {
                    return;
                }
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    m_stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other && other.m_done)
                {
                    continue;
                }
                m_wait = current;
                m_waitFrame = Time.frameCount;
                if (current is WaitForEndOfFrame && Coroutines.s_inEndOfFrame)
                {
                    m_waitFrame = Time.frameCount + 1;
                }
                if (current is WaitForSeconds wait)
                {
                    m_resumeTime = Time.time + wait.m_Seconds;
                }
                if (current is Coroutine awaited)
                {
                    awaited.m_waiters.Add(this);
                }
                return;
            }
        }

        private void Finish()
        {
            Stop();
            foreach (Coroutine waiter in m_waiters)
            {
                if (!waiter.m_done && waiter.m_owner.gameObject.activeInHierarchy)
                {
                    waiter.Step();
                }
            }
        }

        internal void Stop()
        {
            m_done = true;
            m_owner.m_coroutines.Remove(this);
            Coroutines.s_all.Remove(this);
        }
    }

    /// <summary>The engine's coroutine scheduler.</summary>
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> s_all = new List<Coroutine>();
        internal static bool s_inEndOfFrame;

        internal static void Register(Coroutine c)
        {
            s_all.Add(c);
        }

        internal static void RunPhase(bool endOfFrame)
        {
            s_inEndOfFrame = endOfFrame;
            foreach (Coroutine c in s_all.ToArray())
            {
                if (c.Ready(endOfFrame) && Object.IsAlive(c.m_owner) && c.m_owner.gameObject.activeInHierarchy)
                {
                    c.Step();
                }
            }
            s_inEndOfFrame = false;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in owner.m_coroutines.ToArray())
            {
                c.Stop();
            }
        }
    }
}
