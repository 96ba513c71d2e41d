// Stand-in for UnityEngine.UI.RectMask2D (Unity uGUI): rectangular clip of a UI subtree (no clipping here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Clips its children to its rect (nothing is drawn on this host).</summary>
    public class RectMask2D : UIBehaviour
    {
    }
}
