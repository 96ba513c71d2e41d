// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine and the scheduler that resumes it on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Handle of a coroutine started by MonoBehaviour.StartCoroutine; yield it to wait for it.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private const int NextFrame = 0, Seconds = 1, EndOfFrame = 2, Operation = 3, Child = 4;
        private static readonly List<Coroutine> s_all = new List<Coroutine>();
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        private bool m_done;
        private Coroutine m_waiter;
        private int m_kind, m_frame;
        private float m_until;
        private AsyncOperation m_operation;

        private Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
            s_all.Add(this);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            co.Resume();
            return co;
        }

        internal void Stop()
        {
            m_done = true;
            s_all.Remove(this);
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_all.ToArray())
            {
                if (match(co))
                {
                    co.Stop();
                }
            }
        }

        internal static void Clear() => StopWhere(c => true);

        /// <summary>Resumes the coroutines due in this phase: after Update, or at the end of the frame.</summary>
        internal static void RunPhase(bool endOfFrame)
        {
            foreach (Coroutine co in s_all.ToArray())
            {
                bool due = endOfFrame
                    ? co.m_kind == EndOfFrame
                    : co.m_frame < Time.frameCount && (co.m_kind == NextFrame
                        || co.m_kind == Seconds && Time.time >= co.m_until
                        || co.m_kind == Operation && co.m_operation.isDone);
                if (due && !co.m_done)
                {
                    co.Resume();
                }
            }
        }

        private void Resume()
        {
            while (!m_done)
            {
                bool more;
                try
                {
                    more = m_routine.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    more = false;
                }
                if (m_done)
                {
                    return;
                }
                if (!more)
                {
                    Stop();
                    Coroutine waiter = m_waiter;
                    m_waiter = null;
                    waiter?.Resume();
                    return;
                }
                object current = m_routine.Current;
                m_frame = Time.frameCount;
                Coroutine child = current as Coroutine;
                if (child == null && current is IEnumerator nested)
                {
                    child = new Coroutine(m_owner, nested);
                    child.Resume();
                }
                if (child != null)
                {
                    if (child.m_done)
                    {
                        continue;
                    }
                    child.m_waiter = this;
                    m_kind = Child;
                    return;
                }
                switch (current)
                {
                    case WaitForSeconds wait:
                        m_kind = Seconds;
                        m_until = Time.time + wait.m_seconds;
                        break;
                    case WaitForEndOfFrame _:
                        m_kind = EndOfFrame;
                        break;
                    case AsyncOperation operation:
                        m_kind = Operation;
                        m_operation = operation;
                        break;
                    // Any other value waits for the next Update here, WaitForFixedUpdate included,
                    // unlike Unity, which resumes that one after the next FixedUpdate.
                    default:
                        m_kind = NextFrame;
                        break;
                }
                return;
            }
        }
    }
}
