// Stand-in for UnityEngine.UI.HorizontalLayoutGroup (Unity uGUI): lays children out in a row (settings only here).
namespace UnityEngine.UI
{
    /// <summary>Row layout; keeps settings only.</summary>
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
