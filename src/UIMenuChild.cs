/*
 * Interactive UI piece whose input handling is exactly the base behaviour.
 */
using UnityEngine;

public class UIMenuChild : UIIntercation
{
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        base.HandleInputCommand(inCmdState);
    }
}
