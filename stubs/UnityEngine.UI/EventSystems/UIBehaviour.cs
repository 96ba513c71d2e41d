// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity uGUI): base of the UI components, with virtual Unity messages.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components; its messages are virtual so a subclass's override is the one called.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>True while enabled on an active object.</summary>
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
