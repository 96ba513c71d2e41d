// Stand-in for XInputDotNetPure.GamePad, GamePadState and PlayerIndex (XInputDotNet): no pad is connected.
namespace XInputDotNetPure
{
    /// <summary>
    /// Slot of an XInput pad.
    /// </summary>
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    /// <summary>
    /// State of one pad as read this frame.
    /// </summary>
    public struct GamePadState
    {
        public bool IsConnected { get; }
    }

    /// <summary>
    /// Reads and rumbles XInput pads; every slot is empty.
    /// </summary>
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return default(GamePadState);
        }

        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
        }
    }
}
