// Stand-in for Rewired.ControllerStatusChangedEventArgs and Rewired.ControllerType (Rewired input plug-in).
namespace Rewired
{
    /// <summary>
    /// Kind of input device.
    /// </summary>
    public enum ControllerType
    {
        Joystick
    }

    /// <summary>
    /// Tells which controller was connected or disconnected.
    /// </summary>
    public class ControllerStatusChangedEventArgs
    {
        internal ControllerStatusChangedEventArgs()
        {
        }

        public int controllerId { get; }

        public ControllerType controllerType { get; }
    }
}
