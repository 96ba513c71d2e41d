// Stand-in for UnityEngine.MonoBehaviour (Unity engine): base of game scripts; receives messages by name and runs coroutines.
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base of scripts; the frame loop finds Awake, Start, Update and the like by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);

        public void StopCoroutine(IEnumerator routine) => Coroutine.StopWhere(c => ReferenceEquals(c.m_owner, this) && c.m_routine == routine);

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        public void StopAllCoroutines() => Coroutine.StopWhere(c => ReferenceEquals(c.m_owner, this));
    }
}
