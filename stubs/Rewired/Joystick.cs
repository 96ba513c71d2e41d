// Stand-in for Rewired.Joystick (Rewired input plug-in): a gamepad; it has no motors.
namespace Rewired
{
    /// <summary>
    /// A joystick device; vibration levels set on it are kept, nothing rumbles.
    /// </summary>
    public class Joystick : Controller
    {
        internal Joystick()
        {
        }

        public bool supportsVibration
        {
            get { return false; }
        }

        public float vibrationLeftMotor { get; private set; }

        public float vibrationRightMotor { get; private set; }

        public void SetVibration(float leftMotorLevel, float rightMotorLevel)
        {
            vibrationLeftMotor = leftMotorLevel;
            vibrationRightMotor = rightMotorLevel;
        }
    }
}
