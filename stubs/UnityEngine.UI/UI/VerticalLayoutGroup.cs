// Stand-in for UnityEngine.UI.VerticalLayoutGroup (Unity uGUI): lays children out in a column (settings only here).
namespace UnityEngine.UI
{
    /// <summary>Column layout; keeps settings only.</summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
