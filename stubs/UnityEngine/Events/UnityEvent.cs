// Stand-in for UnityEngine.Events.UnityEvent and UnityEvent<T0>/<T0,T1,T2> (Unity engine): listener lists invoked in order; listeners are not copied by Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>Holds the runtime listeners of an event.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added with AddListener are held and invoked; unlike Unity, this stub has
        /// no persistent listeners set up in the Inspector, so none of those ever run.
        /// </summary>
        [NonSerialized]
        private List<Delegate> m_calls = new List<Delegate>();

        private protected void Add(Delegate call) => Calls.Add(call);

        private protected void Remove(Delegate call) => Calls.RemoveAll(c => c.Equals(call));

        private protected Delegate[] Snapshot() => Calls.ToArray();

        private List<Delegate> Calls => m_calls ??= new List<Delegate>();

        public void RemoveAllListeners() => Calls.Clear();
    }

    /// <summary>An event without arguments.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in Snapshot())
            {
                call();
            }
        }
    }

    /// <summary>An event with one argument.</summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot())
            {
                call(arg0);
            }
        }
    }

    /// <summary>An event with three arguments.</summary>
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);

        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> call in Snapshot())
            {
                call(arg0, arg1, arg2);
            }
        }
    }
}
