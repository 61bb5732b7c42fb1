// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine, stepped by EngineLoop.
// Nested enumerators run in place; other yields wait (see IsReady).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly string m_MethodName;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Finished;
        private object m_Wait;
        private int m_YieldFrame;
        private float m_ResumeTime;
        private bool m_Running;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Root = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame
        {
            get { return m_Wait is WaitForEndOfFrame; }
        }

        /// <summary>True when the current wait is over (endOfFrame: the end-of-frame phase is running).</summary>
        internal bool IsReady(bool endOfFrame)
        {
            if (m_Finished || m_Running)
            {
                return false;
            }
            object w = m_Wait;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= m_ResumeTime;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).m_Finished;
            }
            if (w is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)w).keepWaiting;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            return Time.frameCount > m_YieldFrame;
        }

        /// <summary>Runs the coroutine until its next yield that waits, or its end.</summary>
        internal void Step()
        {
            if (m_Running)
            {
                return;
            }
            m_Running = true;
            try
            {
                while (!m_Finished)
                {
                    if (m_Stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    IEnumerator top = m_Stack.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, m_Owner);
                        Finish();
                        return;
                    }
                    if (m_Finished)
                    {
                        return;
                    }
                    if (!moved)
                    {
                        m_Stack.Pop();
                        continue;
                    }
                    object y = top.Current;
                    IEnumerator nested = y as IEnumerator;
                    if (nested != null && !(y is CustomYieldInstruction))
                    {
                        m_Stack.Push(nested);
                        continue;
                    }
                    m_Wait = y;
                    m_YieldFrame = Time.frameCount;
                    if (y is WaitForSeconds)
                    {
                        m_ResumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
                    }
                    return;
                }
            }
            finally
            {
                m_Running = false;
            }
        }

        internal void Finish()
        {
            m_Finished = true;
            m_Stack.Clear();
            m_Wait = null;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Base of yield objects that wait while keepWaiting is true.</summary>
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
}
