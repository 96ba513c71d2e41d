/*
 * Pairs an in-game command with the input state reported for it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;
using Rewired.ControllerExtensions;
using UnityEngine.UI;

public class InputCommandMessage
{
    public EInGameCommand InputCommand;
    public EInputState InputState;
}
