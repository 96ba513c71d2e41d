/*
 * Shows one grid row per input command mapping, with its name, keyboard keys and gamepad buttons,
 * and lets the player rebind a row. Clicking a row starts the KeyChangeMonitor on that row's
 * command, unless a gamepad is active and the command is in the fixed gamepad list. The monitor's
 * submit callback stops capture and redraws the grid. Leaving the tab saves settings and hides the
 * UI only when IsClashKey is false; otherwise a tip is shown. RefreshWindow runs on enable, after
 * a restore, after a tip closes and after a rebind.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class Pause_OptionControl : UIMenuChild
{
    #region 属性
    [Header("Property")]
    public GameObject GridContainer;
    public GameObject GridItem;
    public Transform AppendRoot;
    #endregion

    #region Grid
    [Header("Grid")]
    public UIContainerInitializeVo.VeriticalContainerVo VeriticalVo;
    private UIVerticalContainer<ControlItem> m_ControlGrid;
    #endregion

    protected KeyChangeMonitor m_KeyChangeMonitor;

    private int m_LastItemIndex;

    /// <summary>
    /// 是否进入设置模式
    /// </summary>
    public bool IsInputMonitor
    {
        get
        {
            // Needs both a monitor component and its IsValid flag, so it stays false before
            // InitView runs.
            return m_KeyChangeMonitor && m_KeyChangeMonitor.IsValid;
        }
    }

    #region UI生命周期函数
    void Awake()
    {
        InitView();
    }

    private bool m_bInit = false;

    /// <summary>
    /// m_bInit makes this run once. In Unity, Awake runs before OnEnable, so m_ControlGrid exists
    /// by the time the first RefreshWindow runs.
    /// </summary>
    void InitView()
    {
        if (!m_bInit)
        {
            m_bInit = true;
            m_KeyChangeMonitor = gameObject.AddComponent<KeyChangeMonitor>();
            // The monitor is stopped at once. Only OnClickItem starts it, and OnSubmitCall stops
            // it again.
            m_KeyChangeMonitor.StopMonitor();       // 没有任何事情不需要按键监视
            m_KeyChangeMonitor.AddSubmitAct(OnSubmitCall);

            RebuildControlItemS();
        }
    }


    /// <summary>
    /// One grid row. commandItem is the mapping the row shows, and it is replaced on every Refresh.
    /// </summary>
    public class ControlItem : UIContainer<ControlItem>.UIGridItem
    {
        public InputCommandItem commandItem;

        Image m_BtnImage;
        Image m_SelecteTitle;
        Image m_SelecteContent;
        XTextMeshUGUI m_Name;
        XTextMeshUGUI m_KeyboardKey;
        XTextMeshUGUI m_XBoxTXT;

        bool m_IsSelecte = false;
        Color m_SelecteColor = new Color(0.6f,0.49f,0.19f,1);
        Color m_DselecteColor = new Color(0.47f, 0.47f, 0.47f, 1);

        List<Image> m_ImgXBoxS = new List<Image>();

        /// <summary>
        /// Reused per row. RefreshKeycoard sets its Length to 0 before each build, so text never
        /// carries over from an earlier refresh.
        /// </summary>
        StringBuilder stringBuilder = new StringBuilder();

        protected override void OnInitialize(Transform itemTrans)
        {
            if (itemTrans)
            {
                m_BtnImage = itemTrans.GetComponent<Image>();
                m_SelecteTitle = itemTrans.FindComponentAtPath<Image>("SelecteTitle");
                m_SelecteContent = itemTrans.FindComponentAtPath<Image>("SelecteContent");
                m_Name = itemTrans.FindComponentAtPath<XTextMeshUGUI>("Name");
                m_KeyboardKey = itemTrans.FindComponentAtPath<XTextMeshUGUI>("KeyboardKey");
                m_XBoxTXT = itemTrans.FindComponentAtPath<XTextMeshUGUI>("XBox");
            }
        }

        public void Refresh(InputCommandItem vo, bool isMultipleKey, bool isMultipleXBox)
        {
            commandItem = vo;
            RefreshContent(isMultipleKey, isMultipleXBox);
        }

        /// <summary>
        /// Called on every row with the newly selected row. Only the row equal to it shows both
        /// highlight images and a white name. All others hide them and use the grey
        /// m_DselecteColor.
        /// </summary>
        public void UpdateSelecte(ControlItem selecteItem)
        {
            m_IsSelecte = this == selecteItem;

            if (m_IsSelecte)
            {
                if (m_SelecteTitle)
                { 
                    m_SelecteTitle.enabled = true;
                }
                if (m_SelecteContent)
                {
                    m_SelecteContent.enabled = true;
                }
                if (m_Name)
                {
                    m_Name.color = Color.white;
                }
            }
            else
            {
                if (m_SelecteTitle)
                { 
                    m_SelecteTitle.enabled = false;
                }
                if (m_SelecteContent)
                {
                    m_SelecteContent.enabled = false;
                }
                if (m_Name)
                {
                    m_Name.color = m_DselecteColor;
                }
            }
        }

        private void RefreshContent(bool isMultipleKey, bool isMultipleXBox)
        {
            RefreshName();
            RefreshKeycoard(isMultipleKey);
            RefreshXBox(isMultipleXBox);
        }

        void RefreshName()
        {
            if (m_Name)
            {
                if (commandItem != null)
                {
                    // The localized name is looked up by the command enum's integer value.
                    m_Name.SetMultipleLText((int)commandItem.eCommannd);
                }
                else
                {
                    m_Name.EmptyLText();
                }
            }
        }

        void RefreshKeycoard(bool isMultipleKey)
        {
            if (commandItem != null)
            {
                stringBuilder.Length = 0;
                // One sprite name is appended per bound keycode, in list order with no separator.
                // An empty list yields empty text.
                commandItem.listKeycode.ForEach(keycode =>
                {
                    stringBuilder.Append(XUtil.GetTeshMeshSpriteName(KeyboardUtil.GetkeyBoardName(keycode)));
                });
                m_KeyboardKey.text = stringBuilder.ToString();
            }
        }

        void RefreshXBox(bool isMultipleXBox)
        {
            if (commandItem != null)
            {
                m_XBoxTXT.text = XBoxUtil.GetXBoxNameWithCommand(commandItem.listXbox, true);
            }
        }
    }

    /// <summary>
    /// Choose only acts if the container already has items. GridItem is the template that
    /// RefreshWindow clones, so it is hidden to keep it from showing as a row.
    /// </summary>
    void RebuildControlItemS()
    {
        m_ControlGrid = UIVerticalContainer<ControlItem>.CreateGridContainer(GridContainer, AppendRoot, VeriticalVo);
        m_ControlGrid.AddClickItemAct(OnClickItem);
        m_ControlGrid.AddSelectItemAct(OnSelecteItemCall);

        Choose();
        GridItem.SetActive(false);
    }

    protected void OnEnable()
    {
        RefreshWindow();
    }

    #endregion

    /// <summary>
    /// 按键设置
    /// </summary>
    private void OnClickItem(ControlItem selectItem)
    {
        if (selectItem != null && m_KeyChangeMonitor != null)
        {
            // Stored before the early return, so RefreshWindow reselects this row after a tip
            // closes as well as after a rebind.
            m_LastItemIndex = selectItem.itemIndex;

            EInputDevice device = UserInputManager.Instance.currentInput;

            if (CannotChangeCommand(selectItem))
            {
                // Both tip callbacks are OnCloseTip, so however the tip ends, the grid is redrawn.
                UIManager.Instance.ShowTip(1247, selectItem.ItemButton, OnCloseTip, OnCloseTip);
                return;
            }

            // Monitoring starts before the target command is set on the monitor.
            m_KeyChangeMonitor.StartMonitor();
            m_KeyChangeMonitor.SetMonitorVo(selectItem.commandItem);
        }
    }

    /// <summary>
    /// True only when the current device is XBOX or DualShock4 and the command is in
    /// NoChangeCommandGamePad. On keyboard it is always false.
    /// </summary>
    private bool CannotChangeCommand(ControlItem selectItem)
    {
        EInputDevice device = UserInputManager.Instance.currentInput;
        bool isKeyboard = device == EInputDevice.Keyboard;
        bool isGamePad = device == EInputDevice.XBOX || device == EInputDevice.DualShock4;
        EInGameCommand useCommand = selectItem.commandItem.eCommannd;
        bool isClashCommand = XBoxUtil.NoChangeCommandGamePad.Contains(useCommand);
        return isGamePad && isClashCommand;
    }

    void OnSelecteItemCall(ControlItem item)
    {
        foreach(var eachItem in m_ControlGrid.GridItemS)
        {
            eachItem.UpdateSelecte(item);
        }
    }

    /// <summary>
    /// When a clash exists nothing is written, and the current mapping stays unsaved.
    /// </summary>
    public void SaveKeyData()
    {
        if (!IsClashKey)
        {
            Singleton<SaveDataManager>.Instance.SaveGameSettings();
        }
    }

    /// <summary>
    /// 恢复初始状态
    /// </summary>
    public void Choose()
    {
        // Selects and force-highlights the first row. With no rows it does nothing.
        List<ControlItem> gridItemS = m_ControlGrid.GridItemS;
        if (gridItemS.Count > 0)
        {
            gridItemS[0].ItemButton.Select();
            gridItemS[0].ItemButton.ForceHighlight();
        }
    }

    #region Option
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        // While a key is being captured, Do is called first, but the switch and the base handler
        // still receive the command.
        if (IsInputMonitor)
        {
            inCmdState.Do();
        }

        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Operator1:
                // Only a press opens tip 1431, with OnRestore and OnCloseTip as its two callbacks.
                // Do runs for every state of this command.
                if (inCmdState.InputState == EInputState.Press)
                {
                    UIManager.Instance.ShowInteractionTip(1431, m_ControlGrid.SelectItem.ItemButton, OnRestore, OnCloseTip);
                }
                inCmdState.Do();
                break;

            case EInGameCommand.UI_Cancel:
            case EInGameCommand.UI_Escape:
            case EInGameCommand.UI_PrevTab:
            case EInGameCommand.UI_NextTab:
                // On a press of cancel, escape or tab switch, a clash keeps the tab open and shows
                // tip 1265. Otherwise settings are saved and this UIType is hidden.
                if (inCmdState.InputState == EInputState.Press)
                {
                    if (IsClashKey)
                    {
                        UIManager.Instance.ShowTip(1265, m_ControlGrid.SelectItem.ItemButton, OnCloseTip, OnCloseTip);
                    }
                    else
                    {
                        SaveKeyData();
                        UIManager.Instance.HideUI(UIType);
                    }
                    inCmdState.Do();
                }
                break;
        }
        base.HandleInputCommand(inCmdState);
    }

    private void OnRestore()
    {
        // Resets the whole mapping, then redraws so every row shows the restored bindings.
        UIManager.Instance.UIInputCommand.InputMaping.Restore();
        RefreshWindow();
    }
    #endregion

    private void OnCloseTip()
    {
        RefreshWindow();
    }

    private void OnSubmitCall()
    {
        // Stops capture so IsInputMonitor turns false, then redraws to show the new binding.
        m_KeyChangeMonitor.StopMonitor();

        RefreshWindow();
    }

    /// <summary>
    /// 是否存在有冲突的按键绑定
    /// </summary>
    public bool IsClashKey
    {
        // Scans commands in order and stops at the first hit. The keyboard check applies only
        // while the keyboard is active. The gamepad check runs for every device, but it skips
        // commands in NoChangeCommandGamePad. A result above 1 from GetCountKeyCode or
        // GetCountXboxCode over all commands counts as a clash.
        get
        {
            bool isClashKey = false;
            EInputDevice device = UserInputManager.Instance.currentInput;

            InputCommandItem[] commandItemS = UIManager.Instance.UIInputCommand.InputMaping.ArrayCommandItem;
            InputCommandItem eachCommandItem = null;
            for (int index = 0; index < commandItemS.Length; index++)
            {
                eachCommandItem = commandItemS[index];
                if (device == EInputDevice.Keyboard && eachCommandItem.listKeycode.GetCountKeyCode(commandItemS) > 1)
                {
                    isClashKey = true;
                    break;
                }

                if (XBoxUtil.NoChangeCommandGamePad.Contains(eachCommandItem.eCommannd))
                    continue;

                if (eachCommandItem.listXbox.GetCountXboxCode(commandItemS) > 1)
                {
                    isClashKey = true;
                    break;
                }
            }
            return isClashKey;
        }
    }

    void RefreshWindow()
    {
        List<ControlItem> gridItemS = m_ControlGrid.GridItemS;
        InputCommandItem[] commandItemS = UIManager.Instance.UIInputCommand.InputMaping.ArrayCommandItem;

        // 数量相同不需要重建
        if (gridItemS == null || gridItemS.Count != commandItemS.Length)
        {
            gridItemS = m_ControlGrid.RecycleAndCreateItemS(GridItem, commandItemS.Length, false);
        }

        int index = 0;
        InputCommandItem eachCommandItem = null;
        for (int commandIndex = 0; commandIndex < commandItemS.Length; commandIndex++)
        {
            eachCommandItem = commandItemS[commandIndex];

            // These flags use the same counts as IsClashKey and are passed to each row's Refresh.
            bool isMultipleKey = eachCommandItem.listKeycode.GetCountKeyCode(commandItemS) > 1;
            bool isMultipleXBox = eachCommandItem.listXbox.GetCountXboxCode(commandItemS) > 1;

            // Row i always shows command i, because index and commandIndex advance together.
            gridItemS[index++].Refresh(eachCommandItem, isMultipleKey, isMultipleXBox);
        }

        // m_LastItemIndex starts at 0, so the first row is selected before any click. The bounds
        // check skips reselection when the list has shrunk below the stored index.
        if(m_LastItemIndex < m_ControlGrid.GridItemS.Count)
            m_ControlGrid.GridItemS[m_LastItemIndex].Select();
    }

}
