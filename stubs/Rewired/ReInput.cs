// Stand-in for Rewired.ReInput (Rewired input plug-in): always ready, four players, no joystick connected.
using System;
using System.Collections.Generic;

namespace Rewired
{
    /// <summary>
    /// Entry point of the input system: its players and the connected controllers (none).
    /// </summary>
    public static class ReInput
    {
        public static bool isReady
        {
            get { return true; }
        }

        public static PlayerHelper players { get; } = new PlayerHelper();

        public static ControllerHelper controllers { get; } = new ControllerHelper();

        /// <summary>
        /// Never raised: no controller is ever connected.
        /// </summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

        /// <summary>
        /// The players of the input configuration, ids 0 to 3.
        /// </summary>
        public sealed class PlayerHelper
        {
            internal readonly Player[] All = { new Player(), new Player(), new Player(), new Player() };

            public int playerCount
            {
                get { return All.Length; }
            }

            public Player GetPlayer(int playerId)
            {
                return playerId >= 0 && playerId < All.Length ? All[playerId] : null;
            }
        }

        /// <summary>
        /// The connected joysticks: none.
        /// </summary>
        public sealed class ControllerHelper
        {
            public IList<Joystick> Joysticks { get; } = Array.Empty<Joystick>();

            public Joystick GetJoystick(int joystickId)
            {
                return null;
            }

            public bool IsJoystickAssigned(Joystick joystick)
            {
                return Array.Exists(players.All, p => p.controllers.Joysticks.Contains(joystick));
            }
        }
    }
}
