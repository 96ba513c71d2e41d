// Stand-in for Rewired.Player (Rewired input plug-in): a player with no device, so buttons read false and axes 0.
using System.Collections.Generic;

namespace Rewired
{
    /// <summary>
    /// One input player: reads its actions by name and holds the joysticks assigned to it.
    /// </summary>
    public class Player
    {
        internal Player()
        {
        }

        public ControllerHelper controllers { get; } = new ControllerHelper();

        public bool GetButton(string actionName)
        {
            return false;
        }

        public float GetAxis(string actionName)
        {
            return 0f;
        }

        /// <summary>
        /// The joysticks assigned to this player.
        /// </summary>
        public sealed class ControllerHelper
        {
            private readonly List<Joystick> _joysticks = new List<Joystick>();

            public IList<Joystick> Joysticks
            {
                get { return _joysticks; }
            }

            public int joystickCount
            {
                get { return _joysticks.Count; }
            }

            public void AddController(Joystick controller, bool removeFromOtherPlayers)
            {
                if (removeFromOtherPlayers)
                {
                    foreach (Player player in ReInput.players.All)
                    {
                        player.controllers._joysticks.Remove(controller);
                    }
                }
                if (!_joysticks.Contains(controller))
                {
                    _joysticks.Add(controller);
                }
            }
        }
    }
}
