// Stand-in for UnityEngine.UI.CanvasScaler (Unity uGUI): keeps the reference resolution.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Canvas scaling settings; only the reference resolution is kept.</summary>
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set => m_ReferenceResolution = value;
        }
    }
}
