// Stand-in for UnityEngine.EventSystems.RaycastResult (Unity uGUI): what a pointer ray hit.
namespace UnityEngine.EventSystems
{
    /// <summary>The object a pointer ray hit, if any.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
