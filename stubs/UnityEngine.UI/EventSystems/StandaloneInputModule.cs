// Stand-in for UnityEngine.EventSystems.StandaloneInputModule (Unity uGUI): the keyboard/mouse input module.
namespace UnityEngine.EventSystems
{
    /// <summary>Keyboard and mouse module; on this host the game's own subclass sends every UI event.</summary>
    public class StandaloneInputModule : BaseInputModule
    {
    }
}
