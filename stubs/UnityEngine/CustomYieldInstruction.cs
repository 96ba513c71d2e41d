// Stand-in for UnityEngine.CustomYieldInstruction, WaitForSecondsRealtime, WaitUntil and WaitWhile (Unity engine): waits polled once a frame.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>A yield value that keeps the coroutine waiting while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    /// <summary>Waits the given unscaled time.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_seconds;
        private float m_until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            m_seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0f)
                {
                    m_until = Time.realtimeSinceStartup + m_seconds;
                }
                if (Time.realtimeSinceStartup < m_until)
                {
                    return true;
                }
                m_until = -1f;
                return false;
            }
        }
    }

    /// <summary>Waits until the predicate is true.</summary>
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting => !m_predicate();
    }

    /// <summary>Waits while the predicate is true.</summary>
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting => m_predicate();
    }
}
