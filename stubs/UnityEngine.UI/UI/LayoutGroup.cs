// Stand-in for UnityEngine.UI.LayoutGroup (Unity uGUI): base of the layout components (children are not moved here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the layout groups; keeps settings only.</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
    }
}
