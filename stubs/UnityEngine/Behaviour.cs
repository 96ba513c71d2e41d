// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled and disabled.
namespace UnityEngine
{
    /// <summary>A component with an enabled switch; toggling a MonoBehaviour sends OnEnable/OnDisable.</summary>
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    if (this is MonoBehaviour behaviour)
                    {
                        Engine.EnabledChanged(behaviour);
                    }
                }
            }
        }

        /// <summary>As in Unity, a MonoBehaviour counts only once its OnEnable has been sent (not yet while a parent's OnEnable runs).</summary>
        public bool isActiveAndEnabled => this is MonoBehaviour b ? b.m_onEnabled : m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
    }
}
