/*
 * Defines a battle command as a set of button requirements, keyed by the integer value of each
 * input command. Each requirement pairs an expected input state with a minimum hold time.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonRequest
{
    public EInputState ButtonState;
    public float HoldTime;
    public ButtonRequest(EInputState state, float holdTime)
    {
        ButtonState = state;
        HoldTime = holdTime;
    }
}

public class BattleCommand
{
    public BattleCommand()
    {
        RequestButtonCombine = new Dictionary<int, ButtonRequest>();
    }
    public Dictionary<int,ButtonRequest> RequestButtonCombine { get; private set; }
    /// <summary>
    /// If cmd already has a request, this call is ignored and the first state and hold time stay.
    /// The default hold time of 0 passes the manager's &gt;= check for any non-negative hold time.
    /// </summary>
    public void AddButtonRequest(EInGameCommand cmd,EInputState state,float holdTime = 0.0f)
    {
        ButtonRequest btnReq;
        if(!RequestButtonCombine.TryGetValue((int)cmd,out btnReq))
        {
            RequestButtonCombine.Add((int)cmd, new ButtonRequest(state, holdTime));
        }
    }
    public void RemoveButtonRequest(EInGameCommand cmd)
    {
        RequestButtonCombine.Remove((int)cmd);
    }
}
