/*
 * Base for controllers that drive one BaseAgent. Assigning CurrentAgent links the agent back to
 * this controller, copies the side code and tells agent-valid listeners whether an agent is now
 * present. Input commands reach the agent only while control is not forbidden, the game is not
 * paused and the agent is not dizzy. A forbid-control event clears the agent's commands and
 * releases held input.
 */
using UnityEngine;

public abstract class BaseController
{
    private BaseAgent _currentAgent;
    private System.Action<bool> _onAgentValid;

    /// <summary>
    /// Reads false when no agent is set.
    /// </summary>
    public bool IsSwitchingStance { get { return _currentAgent ? _currentAgent.IsSwitchingStance : false; } }
    public abstract void OnObjectOrderReturn(GameObject obj, OrderInfo info = null);
    public virtual ESideCode SideCode { get; set; }
    public BaseAgent CurrentAgent
    {
        get { return _currentAgent; }
        protected set
        {
            // The field is assigned before listeners run, so a listener that reads CurrentAgent
            // sees the new value. Assigning null still notifies listeners, with false.
            _currentAgent = value;
            if (_currentAgent)
            {
                _currentAgent.SetController(this);
                _currentAgent.SideCode = SideCode;
            }
            if(_onAgentValid != null)
            {
                _onAgentValid(_currentAgent);
            }
        }
    }
    public bool IsBoss { get; protected set; }

    /// <summary>
    /// Registers for forbid-control events at construction; AIController.Destroy removes the
    /// listener, other controllers remove it only in the finalizer.
    /// </summary>
    public BaseController()
    {
        Singleton<ManagerRoot>.Instance.GM.AddForbidControlListoner(OnForbidControl);
    }
    ~BaseController()
    {
        // Unregisters only when the garbage collector finalizes the controller.
        Singleton<ManagerRoot>.Instance.GM.RemoveForbidControlListoner(OnForbidControl);
    }

    public abstract void PossessAgent(BaseAgent agent);

    public abstract void DepossessAgent();

    public virtual void OnObjectReturnFromABM(string assetName, GameObject prefab)
    {
        // The new instance is passed on with no OrderInfo, so the override receives the default
        // null.
        var go = Object.Instantiate(prefab);
        OnObjectOrderReturn(go);
    }

    public virtual void InputCommandHandler(InputCommandState inCmdState)
    {
        // Every condition must hold. If any fails, the command is dropped rather than queued.
        if (_currentAgent && !Singleton<ManagerRoot>.Instance.GM.ForbidControl && !Singleton<ManagerRoot>.Instance.GM.IsGamePaused && !CurrentAgent.IsDizzy)
        {
            CurrentAgent.HandleInputCommand(inCmdState);
        }
    }

    public virtual void BattleStateChanged(bool isInBattle)
    {
    }

    public virtual void ReleaseAllInput()
    {

    }

    public abstract void Destroy();

    public void AddAgentValidListoner(System.Action<bool> listoner)
    {
        // Removing before adding means a listener registered twice is still called only once per
        // change.
        _onAgentValid -= listoner;
        _onAgentValid += listoner;
        if(listoner != null)
        {
            // Called at once with the current state, so a late subscriber starts in sync without
            // waiting for the next assignment.
            listoner(_currentAgent);
        }
    }

    public void RemoveAgentValidListoner(System.Action<bool> listoner)
    {
        _onAgentValid -= listoner;
    }

    protected virtual void OnForbidControl(bool forbid)
    {
        // Only the forbid edge acts; lifting the ban does nothing here. Commands are reset before
        // input is released.
        if (_currentAgent && forbid)
        {
            CurrentAgent.ResetAllCommands();
            ReleaseAllInput();
        }
    }
}
