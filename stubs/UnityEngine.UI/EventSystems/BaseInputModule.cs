// Stand-in for UnityEngine.EventSystems.BaseInputModule (Unity uGUI): base of the modules that turn input into UI events.
namespace UnityEngine.EventSystems
{
    /// <summary>Turns input into UI events for the EventSystem on the same object.</summary>
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
    }
}
