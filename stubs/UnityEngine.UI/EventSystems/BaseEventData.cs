// Stand-in for UnityEngine.EventSystems.BaseEventData (Unity uGUI): data passed with a UI event.
namespace UnityEngine.EventSystems
{
    /// <summary>Event data of an event system.</summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
