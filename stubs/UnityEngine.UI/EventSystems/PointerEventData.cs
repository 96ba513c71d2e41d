// Stand-in for UnityEngine.EventSystems.PointerEventData (Unity uGUI): state of a pointer.
namespace UnityEngine.EventSystems
{
    /// <summary>Event data of a pointer (no pointer reaches the UI on this host).</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>What the pointer's ray hits now.</summary>
        public RaycastResult pointerCurrentRaycast { get; set; }
    }
}
