/*
 * Captures one key or gamepad button press to rebind a single in-game command. SetMonitorVo loads
 * the command and shows its current binding, and StartMonitor opens the mask and arms capture
 * after a short delay in unscaled time. LateUpdate then polls the UI input every frame, records
 * the latest acceptable press and refreshes its label. A press mapped to confirm or cancel ends
 * capture through CheckSubmitOrCancle, which may write the binding into the shared input mapping
 * and raise the submit callbacks. _changeCount stops the first counted press after StartMonitor
 * from confirming.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class KeyChangeMonitor : MonoBehaviour
{

    // ---------------------------------------------------------------------

    // 是否接受按键改变事件
    public bool IsValid { get { return m_bInitView && m_bMonitor; } }

    private GameObject m_ChangeKeyMask;
    private XTextMeshUGUI m_ContentTxt;
    private XTextMeshUGUI _changeTargetKey;

    private EInGameCommand _gameCommand;
    private int _lastChangeKey;
    private int _newChangeKey;
    private Action m_OnSubmitCall;

    private bool m_bInitView;
    private bool m_bMonitor;
    
    /// <summary>
    /// Presses seen since StartMonitor; confirm, and cancel on gamepads, only take effect once this
    /// exceeds 1.
    /// </summary>
    private int _changeCount;

    /// <summary>
    /// StartMonitor copies this arming delay into m_DelayMonitorFrame, and LateUpdate counts that
    /// down in unscaled seconds, so capture still works while game time is paused.
    /// </summary>
    private float _delayMonitorTime = 0.125f;
    private float m_DelayMonitorFrame = 0.125f;

    private float _validSubmitInterval = 0.1f;

    // ---------------------------------------------------------------------
    // 初始化
    void Awake()
    {
        InitView();
    }

    void InitView()
    {
        if (!m_bInitView)
        {
            m_bInitView = true;
            // Expects a ChangeKeyMask child holding Text and NewKey; if ChangeKeyMask is missing,
            // Find returns null and this line throws.
            m_ChangeKeyMask = transform.Find("ChangeKeyMask").gameObject;
            m_ContentTxt = m_ChangeKeyMask.transform.FindComponentAtPath<XTextMeshUGUI>("Text");
            _changeTargetKey = m_ChangeKeyMask.transform.FindComponentAtPath<XTextMeshUGUI>("NewKey");
            m_ChangeKeyMask.SetActive(false);
        }
    }

    public void AddSubmitAct(Action onSubmitAct)
    {
        // Removing first means registering the same delegate twice still leaves a single
        // subscription.
        m_OnSubmitCall -= onSubmitAct;
        m_OnSubmitCall += onSubmitAct;
    }

    public void SetMonitorVo(InputCommandItem changVo)
    {
        InitView();

        _gameCommand = changVo.eCommannd;
        if (m_bInitView)
        {
            m_ContentTxt.SetMultipleLText(XTextEnum.XUI_BCN_OPERABTN_SET_TIP_FORMAT, MultipleLanguageParam.GetMultipLanguage(new int[] { (int)_gameCommand }));
        }

        // The label is cleared first; UpdateTargetkey redraws it only when _newChangeKey differs
        // from _lastChangeKey, so an unchanged key leaves it empty.
        _changeTargetKey.EmptyLText();
        // Only the first binding for the active device type is shown; an empty list keeps the
        // previous _newChangeKey.
        switch (Singleton<UserInputManager>.Instance.currentInput)
        {
            case EInputDevice.XBOX:
            case EInputDevice.DualShock4:
                if (changVo.listXbox.Count > 0)
                {
                    _newChangeKey = changVo.listXbox[0];
                }
                break;
            case EInputDevice.Keyboard:
                if (changVo.listKeycode.Count > 0)
                {
                    _newChangeKey = changVo.listKeycode[0];
                }
                break;
        }
        UpdateTargetkey();
    }

    public void StartMonitor()
    {
        if (!m_bInitView)
            return;
        m_bMonitor = true;
        // Restarts the arming delay and zeroes both keys, so the first accepted press differs from
        // _lastChangeKey and gets drawn.
        m_DelayMonitorFrame = _delayMonitorTime;
        _lastChangeKey = _newChangeKey = 0;
        _changeCount = 0;
        if (IsValid)
        {
            m_ChangeKeyMask.SetActive(true);
        }
    }

    public void StopMonitor()
    {
        // m_bMonitor and the mask stay active until the next frame, when the coroutine clears
        // them.
        StartCoroutine(DelayStopMonitor());
    }

    IEnumerator DelayStopMonitor()
    {
        yield return null;
        m_bMonitor = false;
        m_ChangeKeyMask.SetActive(false);
    }

    void LateUpdate()
    {
        // The counter keeps falling while idle; StartMonitor resets it, so only the time since the
        // latest start matters.
        m_DelayMonitorFrame -= Time.unscaledDeltaTime;
        if (m_bMonitor && m_DelayMonitorFrame < 0f)
        {
            UpdateInputS();
            UpdateTargetkey();
        }
    }

    void UpdateTargetkey()
    {
        if (_changeTargetKey)
        {
            // Skips the redraw on frames where the captured key did not change.
            if (_lastChangeKey == _newChangeKey)
            {
                return;
            }

            _lastChangeKey = _newChangeKey;

            string teshMeshSpriteName = string.Empty;
            // Keyboard codes become a sprite name through the key-name lookup, while gamepad
            // buttons go through XBoxUtil as a one-element list.
            switch (Singleton<UserInputManager>.Instance.currentInput)
            {
                case EInputDevice.Keyboard:
                    teshMeshSpriteName = XUtil.GetTeshMeshSpriteName(KeyboardUtil.GetkeyBoardName(_lastChangeKey));
                    break;
                case EInputDevice.XBOX:
                case EInputDevice.DualShock4:
                    List<int> list = new List<int>();
                    list.Add(_lastChangeKey);
                    teshMeshSpriteName = XBoxUtil.GetXBoxNameWithCommand(list, true);
                    break;
            }
            _changeTargetKey.SetText(teshMeshSpriteName);
        }
    }

    bool CheckValidChangeCode(KeyCode[] invalidCodes, KeyCode value)
    {
        // An empty invalidCodes array accepts every key.
        bool isValid = true;
        for (int i = 0; i < invalidCodes.Length; i++)
        {
            if (invalidCodes[i] == value)
            {
                isValid = false;
                break;
            }
        }
        return isValid;
    }

    void UpdateInputS()
    {
        if (Singleton<UIManager>.Instance.UIInputCommand)
        {
            var inputKeyboard = Singleton<UIManager>.Instance.UIInputCommand.InputKeyboard;
            var inputxbox = Singleton<UIManager>.Instance.UIInputCommand.InputXBox;
            // Keyboard wins when both devices report valid input; in each branch only the first
            // pressed entry of the frame is handled, because of the break.
            if (inputKeyboard.ValidInput)
            {
                var frameAxis = inputKeyboard.FrameKeycoardS;
                KeyCode[] invalidCodes = inputKeyboard.InvalidChangeCodes;
                for (int i = 0; i < frameAxis.Length; ++i)
                {
                    if (frameAxis[i].IsUsed &&
                        frameAxis[i].state == EInputState.Press)
                    {
                        _changeCount++;                           
                        // A confirm or cancel key ends or commits capture instead of becoming the
                        // new binding; keys listed in InvalidChangeCodes are counted but ignored.
                        if (!CheckSubmitOrCancle(EInputDevice.Keyboard, (int)frameAxis[i].keycode) 
                            && CheckValidChangeCode(invalidCodes, frameAxis[i].keycode))
                        {
                            _newChangeKey = (int)frameAxis[i].keycode;
                        }
                        break;
                    }
                }
            }
            else if (inputxbox.ValidInput)
            {
                var frameAxis = inputxbox.FrameXBoxS;
                for (int i = 0; i < frameAxis.Length; ++i)
                {
                    if (frameAxis[i].IsUsed &&
                        frameAxis[i].state == EInputState.Press)
                    {
                        _changeCount++;                        
                        // Gamepad presses have no invalid-code filter, so any button that is not
                        // confirm or cancel becomes the candidate.
                        if (!CheckSubmitOrCancle(EInputDevice.XBOX, (int)frameAxis[i].xbox))
                        {
                            _newChangeKey = (int)frameAxis[i].xbox;
                        }
                        break;
                    }
                }
            }
        }
    }

    private bool CheckSubmitOrCancle(EInputDevice inputDevice, int inputKey)
    {
        // Collects every command bound to this key on the given device; the first confirm or
        // cancel match found decides the outcome.
        List<EInGameCommand> result = new List<EInGameCommand>();
        switch (inputDevice)
        {
            case EInputDevice.Keyboard:
                Singleton<UIManager>.Instance.UIInputCommand.InputMaping.TryGetCommandKeycoard(inputKey, ref result);
                break;
            case EInputDevice.XBOX:
            case EInputDevice.DualShock4:
                Singleton<UIManager>.Instance.UIInputCommand.InputMaping.TryGetCommandGamePad((EXBoxName)inputKey, ref result);
                break;
        }

        bool isInputConfirm = false;
        bool isInputCancle = false;
        EInGameCommand monitorItemCommand = EInGameCommand.None;
        for (int j = 0; j < result.Count; j++)
        {
            monitorItemCommand = result[j];
            if (monitorItemCommand == EInGameCommand.UI_Confirm)
            {
                isInputConfirm = true;
                break;
            }
            else if (monitorItemCommand == EInGameCommand.UI_Cancel ||
                     monitorItemCommand == EInGameCommand.UI_Escape)
            {
                isInputCancle = true;
                break;
            }
        }

        bool isSubmitOrCancel = false;
        // Example: the first counted press gives _changeCount 1, so a confirm key pressed then is
        // not a submit; on keyboard it may be taken as the new binding unless it is listed as
        // invalid.
        bool isDirectSubmit = isInputConfirm &&  _changeCount >1;
        bool isDirectCancle = isInputCancle;
        // On keyboard, cancel acts on any press; on a gamepad, cancel needs _changeCount above 1,
        // just as confirm does.
        switch (inputDevice)
        {
            case EInputDevice.Keyboard:
                isDirectCancle = isInputCancle;
                break;
            case EInputDevice.XBOX:
            case EInputDevice.DualShock4:
                isDirectCancle = isInputCancle && _changeCount > 1;
                break;
            default:
                break;
        }

        // With DualShock4 active and StaticPlatform.IsEN false, the roles swap: confirm only stops
        // capture, and cancel commits the binding.
        if (!StaticPlatform.IsEN && Singleton<UserInputManager>.Instance.currentInput == EInputDevice.DualShock4)
        {
            if (isDirectSubmit)
            {
                isSubmitOrCancel = true;
                StopMonitor();
            }
            else if (isDirectCancle)
            {
                isSubmitOrCancel = true;
                Submit();
                StopMonitor();
            }
        }
        else
        {
            if (isDirectSubmit)
            {
                isSubmitOrCancel = true;
                Submit();
                StopMonitor();
            }
            else if (isDirectCancle)
            {
                isSubmitOrCancel = true;
                StopMonitor();
            }
        }        
        return isSubmitOrCancel;
    }

    void Submit()
    {
        // Nothing is written while no input device is current.
        if (Singleton<UserInputManager>.Instance.currentInput != EInputDevice.None)
        {
            SubmitChangeVo();
        }
    }

    private void SubmitChangeVo()
    {
        // A key of 0 means nothing was captured, so the mapping is left alone, but the submit
        // callbacks still run.
        switch (Singleton<UserInputManager>.Instance.currentInput)
        {
            case EInputDevice.Keyboard:
                if (_newChangeKey > 0)
                {
                    ChangeKeycode(_gameCommand, new List<int>() { _newChangeKey });
                }
                break;
            case EInputDevice.DualShock4:
            case EInputDevice.XBOX:
                if (_newChangeKey > 0)
                {
                    ChangeGamepad(_gameCommand, new List<int>() { _newChangeKey });
                }
                break;
        }
        if (m_OnSubmitCall != null)
        {
            m_OnSubmitCall();
        }
    }

    void ChangeKeycode(EInGameCommand eCommand, List<int> listKeycode)
    {
        // Command items come from the shared mapping, so zeroing entries below changes their lists
        // in place.
        InputCommandItem[] commandArray = Singleton<UIManager>.Instance.UIInputCommand.InputMaping.ArrayCommandItem;

        //清除冲突
        bool isRest = false;
        EInGameCommand resetCommand = EInGameCommand.None;
        List<int> resetkeyList = null;
        // Any other command already using one of the new keys has that slot set to 0, so no other
        // command item keeps the key.
        for (int i = 0; i < commandArray.Length; i++)
        {
            resetCommand = commandArray[i].eCommannd;
            resetkeyList = commandArray[i].listKeycode;
            if (resetCommand != eCommand)
            {
                if (resetkeyList != null)
                {
                    for (int j = 0; j < resetkeyList.Count; j++)
                    {
                        if (listKeycode.Contains(resetkeyList[j]))
                        {
                            resetkeyList[j] = 0;
                            isRest = true;
                        }
                    }
                }
            }
        }

        if (isRest)
        {
            Singleton<UIManager>.Instance.UIInputCommand.InputMaping.ResetKeyboardMaping(resetCommand, resetkeyList);
        }

        // Replaces the target command's keyboard list with the captured key.
        Singleton<UIManager>.Instance.UIInputCommand.InputMaping.ResetKeyboardMaping(eCommand, listKeycode);
    }

    void ChangeGamepad(EInGameCommand eCommand, List<int> listXbox)
    {
        // Every requested button must pass XBoxUtil.IsUpLT; if one fails, the method returns
        // before touching any mapping.
        for (int i = 0; i < listXbox.Count; i++)
        {
            if (!XBoxUtil.IsUpLT((EXBoxName)listXbox[i]))
            {
                return;
            }
        }

        InputCommandItem[] commandArray = Singleton<UIManager>.Instance.UIInputCommand.InputMaping.ArrayCommandItem;

        //清除冲突
        bool isRest = false;
        EInGameCommand resetCommand = EInGameCommand.None;
        List<int> resetkeyList = null;
        // Clears conflicts the same way as ChangeKeycode, but on the gamepad lists.
        for (int i = 0; i < commandArray.Length; i++)
        {
            resetCommand = commandArray[i].eCommannd;
            resetkeyList = commandArray[i].listXbox;
            if (resetCommand != eCommand)
            {
                if (resetkeyList != null)
                {
                    for (int j = 0; j < resetkeyList.Count; j++)
                    {
                        if (listXbox.Contains(resetkeyList[j]))
                        {
                            resetkeyList[j] = 0;
                            isRest = true;
                        }
                    }
                }
            }
        }

        if (isRest)
        {
            Singleton<UIManager>.Instance.UIInputCommand.InputMaping.ResetXboxMaping(resetCommand, resetkeyList);
        }

        Singleton<UIManager>.Instance.UIInputCommand.InputMaping.ResetXboxMaping(eCommand, listXbox);
    }
}
