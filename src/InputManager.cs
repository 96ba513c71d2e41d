using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;
using Rewired.ControllerExtensions;
using UnityEngine.UI;

public enum EInputState
{
    /// <summary>
    /// Starts at 1, so an unset field (0) matches no state.
    /// </summary>
    Down = 1,
    Press,
    Up,
}

public class InputCommandMessage
{
    public EInGameCommand InputCommand;
    public EInputState InputState;
}
