// Stand-in for UnityEngine.Canvas (Unity engine UI module): keeps the sorting values set on it; draws nothing.
namespace UnityEngine
{
    /// <summary>Root of a UI tree; keeps its sorting settings.</summary>
    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting;
        public bool pixelPerfect;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }
}
