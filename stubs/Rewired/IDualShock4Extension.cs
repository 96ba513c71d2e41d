// Stand-in for Rewired.ControllerExtensions.IDualShock4Extension (Rewired input plug-in): marks a DualShock 4 pad.
namespace Rewired.ControllerExtensions
{
    /// <summary>
    /// Extension of a DualShock 4 joystick; no device here has it.
    /// </summary>
    public interface IDualShock4Extension
    {
    }
}
