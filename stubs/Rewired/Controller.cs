// Stand-in for Rewired.Controller (Rewired input plug-in): an input device; it has no extensions.
namespace Rewired
{
    /// <summary>
    /// Base of the input devices.
    /// </summary>
    public class Controller
    {
        internal Controller()
        {
        }

        /// <summary>
        /// The device-specific extension of type T (for example IDualShock4Extension), or null: none here has one.
        /// </summary>
        public T GetExtension<T>() where T : class
        {
            return null;
        }
    }
}
