/*
 * Keeps one InputCommandState per EInGameCommand value, keyed by its int value, and forwards their
 * state changes to button-state listeners. Each DoUpdate first hooks OnUpdateAllHandleS into the
 * UI input command source when it exists without a handler, then advances every state by unscaled
 * frame time. Incoming command packages are routed to the matching state, and a change of input
 * device is recorded and broadcast as ChangeInput. It also produces keyboard or XBox labels for
 * commands.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;


public sealed class UserInputManager : ManagerSingleton<UserInputManager>
{
    private System.Action<Vector2> _onRightAnalog;

    private System.Action<InputCommandState> _onInputCommand;

    private Dictionary<int, InputCommandState> _inputStateDict;

    /// <summary>
    /// One-element list reused by the single-command label methods; element 0 is overwritten per
    /// call instead of allocating a new list.
    /// </summary>
    private List<EInGameCommand> OneCommand;

    /// <summary>
    /// Starts as Keyboard and follows the device of the last handled package.
    /// </summary>
    public EInputDevice currentInput;

    public UserInputManager()
    {
        this._inputStateDict = new Dictionary<int, InputCommandState>();
        OneCommand = new List<EInGameCommand>(1) { EInGameCommand.None };
        currentInput = EInputDevice.Keyboard;
    }


    #region Public methods
    public override void DoUpdate()
    {
        AddInputCommandSystemAct();
        UpdateAllCommandStatesFinally();
    }
    #endregion

    /// <summary>
    /// Registers the handler whenever the UI input source exists and reports no handler, so it is
    /// attached again if the handler is lost.
    /// </summary>
    private void AddInputCommandSystemAct()
    {
        if (Singleton<UIManager>.Instance.UIInputCommand && !Singleton<UIManager>.Instance.UIInputCommand.HasInputAct) { Singleton<UIManager>.Instance.UIInputCommand.AddInputChangeAct(OnUpdateAllHandleS); }
    }

    /// <summary>
    /// For each non-None command in each package, the matching state first receives the package and
    /// then its state message. Commands with no state are ignored, and a device change is only
    /// recorded and dispatched for a command that matched.
    /// </summary>
    private void OnUpdateAllHandleS(PackageCmd[] frameCommand)
    {
        for (int i = 0; i < frameCommand.Length; i++)
        {
            var curPackage = frameCommand[i];
            for (int j = 0; j < curPackage.commandS.Length; j++)
            {
                var curCmd = curPackage.commandS[j];
                if (curCmd == EInGameCommand.None) { continue; }
                foreach (var pair in _inputStateDict)
                {
                    if (pair.Key == (int)curCmd)
                    {
                        pair.Value.SetPackageCmd(curPackage);
                        pair.Value.HandleInputMessage(curPackage.state);
                        if (currentInput != curPackage.device)
                        {
                            currentInput = curPackage.device;
                            EventManager.Dispatch(EEventComamnd.ChangeInput, curPackage.device);
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>强制释放所有输入命令状态</summary>
    public void ForceReleaseAllInputCommand()// 当GM暂停时需要调用
    {
        var i = _inputStateDict.GetEnumerator();// 获取枚举器
        while (i.MoveNext())
        {
            var cmdState = i.Current.Value;// 获取状态类引用
            cmdState.ForceRelease();
        }
    }

    #region Listeners and delegates
    /// <summary>
    /// Removing before adding keeps a listener from being registered twice.
    /// </summary>
    public void AddRightAnalogListoner(System.Action<Vector2> listoner)
    {
        _onRightAnalog -= listoner;
        _onRightAnalog += listoner;
    }

    public void RemoveRightAnalogListoner(System.Action<Vector2> listoner)
    {
        _onRightAnalog -= listoner;
    }

    public void AddButtonStateListoner(System.Action<InputCommandState> listoner)
    {
        _onInputCommand -= listoner;
        _onInputCommand += listoner;
    }

    public void RemoveButtonStateListoner(System.Action<InputCommandState> listoner)
    {
        _onInputCommand -= listoner;
    }
    #endregion


    #region InGame Input Text
    /// <summary>
    /// Overwrites the shared list, so the result is valid only for this call.
    /// </summary>
    public string GetKeyboardNameWithCommand(EInGameCommand command)
    {
        OneCommand[0] = command;
        return GetKeyboardNameWithCommand(OneCommand);
    }

    /// <summary>
    /// Returns an empty string while there is no UI input source.
    /// </summary>
    public string GetKeyboardNameWithCommand(List<EInGameCommand> commands)
    {
        if (Singleton<UIManager>.Instance.UIInputCommand)
        {
            return KeyboardUtil.GetKeyBoardNameWithCommand(commands);
        }
        return string.Empty;
    }

    public string GetXBoxNameWithCommand(EInGameCommand command)
    {
        OneCommand[0] = command;
        return GetXBoxNameWithCommand(OneCommand);
    }

    public string GetXBoxNameWithCommand(List<EInGameCommand> commands)
    {
        if (Singleton<UIManager>.Instance.UIInputCommand)
        {
            return XBoxUtil.GetXBoxNameWithCommand(commands);
        }
        return string.Empty;
    }
    #endregion


    #region Protected methods
    protected override bool InitExecute()
    {
        IsUpdating = true;
        InitButtonStateDict();
        return true;
    }
    #endregion


    #region Private methods
    /// <summary>
    /// One state per enum value, each reporting changes to OnButtonCommandStateChanged. Two enum
    /// names with the same number would make Dictionary.Add throw.
    /// </summary>
    private void InitButtonStateDict()
    {
        var values = System.Enum.GetValues(typeof(EInGameCommand));
        for (int i = 0; i < values.Length; i++)
        {
            EInGameCommand cmd = (EInGameCommand)values.GetValue(i);
            InputCommandState buttonState = new InputCommandState(cmd);
            buttonState.AddStateChangeListoner(OnButtonCommandStateChanged);
            this._inputStateDict.Add((int)cmd, buttonState);
        }
    }

    /// <summary>
    /// Uses unscaled delta time, so command timing ignores Time.timeScale.
    /// </summary>
    private void UpdateAllCommandStatesFinally()
    {
        var e = _inputStateDict.GetEnumerator();
        while (e.MoveNext())
        {
            e.Current.Value.UpdateCommandState(Time.unscaledDeltaTime);
        }
    }

    private void OnButtonCommandStateChanged(InputCommandState cmdState)
    {
        if (_onInputCommand != null)
        {
            _onInputCommand(cmdState);
        }
    }
    #endregion
}
