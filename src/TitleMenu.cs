/*
 * Drives the title screen. Awake wires each menu button to a click action and a select callback.
 * OnShow chooses the initially selected button from save data and refreshes the new-world and
 * time-attack hints. Update fades a black cover along BlackCoverAlpha; OnHide resets the cover to
 * opaque, so the fade replays on the next show. Selecting a button enlarges its label and shrinks
 * the others, and the time-attack label is grey while no character has cleared the game.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleMenu : MenuBase
{

    #region Field
    [Space(5)]
    public AnimationCurve BlackCoverAlpha;

    public UnityEngine.UI.Image BG_LYC_Only;

    [Space(5)]
    public GameObject[] ShowWhenInCN;

    public GameObject[] ShowWhenInEN;

    [Space(10)]
    public XButton BtnStart;
    public XButton BtnContinue;

    public XButton BtnOption;

    public XButton BtnStaffs;

    public XButton BtnQuit;

    public XButton BtnTimeAttack;

    public GameObject ObjTimeAttackTip;

    public GameObject ObjNewWorldTip;

    public XTextMeshUGUI TxtStart;
    public XTextMeshUGUI TxtContinue;

    public XTextMeshUGUI TxtOption;

    public XTextMeshUGUI TxtStaffs;

    public XTextMeshUGUI TxtQuit;

    public XTextMeshUGUI TxtTimeAttack;

    private XTextMeshUGUI _txtXHXDemo;

    private XButton _btnXHXDemo;

    public TMPro.TextMeshProUGUI Version;

    private UnityEngine.UI.Image _blackCover;
    private float _coverTimer;

    #endregion Field

    #region Public Method

    /// <summary>
    /// Cancel and Escape are consumed here without any action instead of reaching the base handler;
    /// every other command goes to MenuBase.
    /// </summary>
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Cancel:
            case EInGameCommand.UI_Escape:
                break;
            default:
                base.HandleInputCommand(inCmdState);
                break;
        }
    }

    #endregion Public Method

    #region EventButton

    /// <summary>
    /// New game and Continue both open the save-file menu and differ only in the start type they
    /// record in GameInfo first.
    /// </summary>
    private void OnStartGame()
    {
        Singleton<GameInfo>.Instance.CurrentGameStart = EGameStartType.New;
        Singleton<UIManager>.Instance.ShowUI(EMenuType.SelectSaveFileMenu);
    }

    private void Demo_StartGame()
    {
    }

    private void RefreshVersion()
    {
        Version.text = "version " + Application.version;
    }

    private void OnClickContinue()
    {
        Singleton<GameInfo>.Instance.CurrentGameStart = EGameStartType.Continue;
        Singleton<UIManager>.Instance.ShowUI(EMenuType.SelectSaveFileMenu);
    }

    private void OnOption()
    {
        Singleton<UIManager>.Instance.ShowUI(EMenuType.PauseOptionMenu);
    }

    private void OnStaff()
    {
        Singleton<UIManager>.Instance.ShowUI(EMenuType.FinWindowCtrl);
    }

    private void OnExitGame()
    {
        Singleton<ManagerRoot>.Instance.GM.QuitGame();
    }

    private void OnClickTimeAttack()
    {
        // This is the same condition that greys the time-attack label, so clicking a grey entry
        // does nothing.
        if(Singleton<SaveDataManager>.Instance.GameSettings.IsAnyCharacterClearedGame)
        {
            Singleton<UIManager>.Instance.ShowUI(EMenuType.TimeAttackMenu);
        }
    }

    #endregion EventButton

    #region Unity Lifecycle

    private void Awake()
    {
        RefreshVersion();
        DisenableBackAudio = true;

        BtnStart.onClick.AddListener(this.OnStartGame);
        BtnStart.AddOnSelectAct(OnSelectStart);

        BtnContinue.onClick.AddListener(this.OnClickContinue);
        BtnContinue.AddOnSelectAct(OnSelectContinue);

        BtnOption.onClick.AddListener(this.OnOption);
        BtnOption.AddOnSelectAct(OnSelectOption);

        BtnStaffs.onClick.AddListener(this.OnStaff);
        BtnStaffs.AddOnSelectAct(OnSelectStaff);

        BtnQuit.onClick.AddListener(this.OnExitGame);
        BtnQuit.AddOnSelectAct(OnSelectQuit);

        BtnTimeAttack.onClick.AddListener(OnClickTimeAttack);
        BtnTimeAttack.AddOnSelectAct(OnSelectTimeAttack);

        // The XHXDEMO_Btn child, when present, is hidden and gets no listener.
        var objXHXDemo = transform.Find("XHXDEMO_Btn");
        if (objXHXDemo)
        {
            var go_XHX = objXHXDemo.gameObject;
            go_XHX.SetActive(false);
        }

        // The BlackCover child must exist, since its Image component is read without a null check.
        _blackCover = transform.Find("BlackCover").GetComponent<UnityEngine.UI.Image>();
        _coverTimer = 0f;
    }

    protected override void OnShow()
    {
        base.OnShow();
        SelectCursorButton();
        RefreshNewWorld();
        RefreshTimeAttack(false);

        // The BG_LYC_Only image is made fully transparent each time the menu is shown.
        BG_LYC_Only.ColorAlpha(0f);
    }

    /// <summary>
    /// The new-world tip appears when at least one non-null save entry has a cleared character;
    /// null entries are skipped.
    /// </summary>
    private void RefreshNewWorld()
    {
        bool anyFileClear = false;
        var dataArray = Singleton<SaveDataManager>.Instance.RuntimeDatas;
        if (dataArray != null)
        {
            GameRuntimeData data = null;
            for (int i = 0; i < dataArray.Count; i++)
            {
                data = dataArray[i];
                if (data != null && data.CharaData.Cleared)
                {
                    anyFileClear = true;
                    break;
                }
            }
        }
        ObjNewWorldTip.SetActive(anyFileClear);
    }

    /// <summary>
    /// Continue is shown only when at least one save entry is non-null. In that case the cursor
    /// goes to Continue; otherwise it goes to Start.
    /// </summary>
    private void SelectCursorButton()
    {
        bool fileFound = false;
        var dataArray = Singleton<SaveDataManager>.Instance.RuntimeDatas;
        if (dataArray != null)
        {
            var data = dataArray.Find(file => file != null);
            fileFound = data != null;
        }

        // 有存档, 显示继续游戏
        BtnContinue.gameObject.SetActive(fileFound);

        // 当前选择装置
        var currEventObj = Singleton<UIManager>.Instance.UIEventSystem.currentSelectedGameObject;

        // 选择继续游戏按钮
        if (fileFound)
        {
            if (currEventObj != BtnContinue)
            {
                BtnContinue.Select();
                BtnContinue.ForceHighlight();
            }
        }
        // 没有存档, 选择开始新游戏
        else
        {
            if (currEventObj != BtnStart)
            {
                BtnStart.Select();
                BtnStart.ForceHighlight();
            }
        }
    }

    private void OnSelectTimeAttack()
    {
        SelectButton(TxtTimeAttack);
    }

    private void OnSelectQuit()
    {
        SelectButton(TxtQuit);
    }

    private void OnSelectOption()
    {
        SelectButton(TxtOption);
    }

    private void OnSelectStaff()
    {
        SelectButton(TxtStaffs);
    }

    private void OnSelectStart()
    {
        SelectButton(TxtStart);
    }

    private void OnSelectContinue()
    {
        SelectButton(TxtContinue);
    }

    private void SelectButton(XTextMeshUGUI selectTxt)
    {
        // The selected label is drawn at size 37 and the other five at 28, so every selection
        // resets all six labels.
        TxtStart.SetFontSize(TxtStart == selectTxt ? 37 : 28);
        TxtContinue.SetFontSize(TxtContinue == selectTxt ? 37 : 28);
        TxtOption.SetFontSize(TxtOption == selectTxt ? 37 : 28);
        TxtStaffs.SetFontSize(TxtStaffs == selectTxt ? 37 : 28);
        TxtQuit.SetFontSize(TxtQuit == selectTxt ? 37 : 28);
        TxtTimeAttack.SetFontSize(TxtTimeAttack == selectTxt ? 37 : 28);

        RefreshTimeAttack(TxtTimeAttack == selectTxt);
    }

    /// <summary>
    /// The label colour depends only on whether any character has cleared the game; selection only
    /// decides whether the tip is shown.
    /// </summary>
    private void RefreshTimeAttack(bool isSelect)
    {
        var anyFileClear = Singleton<SaveDataManager>.Instance.GameSettings.IsAnyCharacterClearedGame;
        if (isSelect)
        {
            TxtTimeAttack.color = anyFileClear ? Color.white : Color.grey;
            ObjTimeAttackTip.SetActive(!anyFileClear);
        }
        else
        {
            TxtTimeAttack.color = anyFileClear ? Color.white : Color.grey;
            ObjTimeAttackTip.SetActive(false);
        }
    }

    private void Update()
    {
        if (_blackCover != null)
        {
            _coverTimer += Time.deltaTime;
            // The curve's time axis is read as seconds since Awake or since the last hide, because
            // _coverTimer is reset only in those two places.
            float alpha = BlackCoverAlpha.Evaluate(_coverTimer);
            _blackCover.color = _blackCover.color.SetColorAlpha(alpha);
        }
    }

    protected override void OnHide()
    {
        base.OnHide();

        if (_blackCover != null)
        {
            _coverTimer = 0f;
            // Resetting to alpha 1 and timer 0 makes the cover start opaque and fade again from
            // the start of the curve on the next show.
            _blackCover.color = _blackCover.color.SetColorAlpha(1f);
        }
    }

    #endregion Unity Lifecycle
}
