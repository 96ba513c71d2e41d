// Stand-in for UnityEngine.EventSystems.ExecuteEvents (Unity uGUI): sends an event to the handler components of an object.
using System;

namespace UnityEngine.EventSystems
{
    /// <summary>Calls a handler interface on the enabled components of a GameObject.</summary>
    public static class ExecuteEvents
    {
        /// <summary>Calls one handler with the event data.</summary>
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

        /// <summary>Calls the functor on every enabled T component of target; true if any was found. Handler exceptions are logged.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }
            bool handled = false;
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T handler) || (c is Behaviour b && !b.isActiveAndEnabled))
                {
                    continue;
                }
                handled = true;
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handled;
        }
    }
}
