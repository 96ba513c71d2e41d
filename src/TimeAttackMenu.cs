/*
 * Builds the time-attack menu: the player picks one of two protagonists and one of three boss
 * modes, sees the saved records for that pair, and starts a run from here. InitView binds the
 * child widgets once, and OnShow then picks a default protagonist and mode, records the result of
 * a run that just ended, and refreshes icons and lock markers. Selecting a boss button updates the
 * shared mode, highlight, record list and unlock text, and left/right input switches protagonist.
 * Confirm checks both unlocks before GotoTA sets the run state and starts loading in a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 时间攻击菜单
/// </summary>
public class TimeAttackMenu : MenuBase
{
    public GameObject HideNoCharacter;

    private Image _imgIconLYC;
    private Image _imgIconXHX;

    private Image _imgLeftArrow;
    private Image _imgRightArrow;

    private XButton _btnLeftArrow;
    private XButton _btnRightArrow;

    private Image _imgLYCBoss;
    private Image _imgXHXBoss;
    private Image _imgAllBoss;

    private Image _imgLYCBossLock;
    private Image _imgXHXBossLock;
    private Image _imgAllBossLock;

    private Image _imgLYCSelect;
    private Image _imgXHXSelect;
    private Image _imgAllSelect;

    private Canvas _canvasLYC;
    private Canvas _canvasXHX;

    private XButton _btnLYCBoss;
    private XButton _btnXHXBoss;
    private XButton _btnAllBoss;

    private XTextMeshUGUI _txtLYCBoss;
    private XTextMeshUGUI _txtXHXBoss;
    private XTextMeshUGUI _txtAllBoss;

    private GameObject _objLYCBossClear;
    private GameObject _objXHXBossClear;
    private GameObject _objAllBossClear;

    private XTextMeshUGUI _txtUnlockDesc;

    /// <summary>
    /// Rank slots found under RankList, in hierarchy order; slot i shows record i of the current
    /// protagonist and mode.
    /// </summary>
    private TARankItem[] _taRankItems;
    /// <summary>
    /// Extra row used only to show a new result whose rank falls past the last slot.
    /// </summary>
    private TARankItem _otherRankItem;

    /// <summary>
    /// Button used as the anchor for the interaction tip when a run cannot start.
    /// </summary>
    XButton _btnCurrentSelect;

    /// <summary>
    /// None means no protagonist is chosen yet; OnShow uses this to decide whether to pick a
    /// default.
    /// </summary>
    private EProtagnist _currProtag;
    private ETimeAttackMode _currTAMode;


    /// <summary>
    /// Guards InitView so that lookups and listener registration happen only once, even though both
    /// Awake and OnShow call it.
    /// </summary>
    bool _bInitView;

    /// <summary>
    /// Last focused boss button; once set, it is given focus again on the next show instead of the
    /// button mapped from the mode.
    /// </summary>
    private XButton _lastSelectBtn;

    private void Clear()
    {
        // Resetting protagonist and mode to None makes the next OnShow pick the default
        // protagonist and the first boss button again.
        _lastSelectBtn = null;

        FirstSelectButton = null;
        _btnCurrentSelect = null;

        _currProtag = EProtagnist.None;
        _currTAMode = ETimeAttackMode.None;
        if (_otherRankItem)
        {
            _otherRankItem.gameObject.SetActive(false);
        }
    }

    void Awake()
    {
        InitView();
    }

    protected override void OnShow()
    {
        // Has no effect if Awake already ran, because of the _bInitView flag.
        InitView();

        Singleton<SaveDataManager>.Instance.SaveGameSettings();

        // XiaHouXue is tried first and LuYunChuan second, and each call only changes the choice if
        // that protagonist is cleared. With both cleared LuYunChuan wins; with only XiaHouXue
        // cleared it stays; with neither cleared the protagonist stays None.
        if (_currProtag == EProtagnist.None)
        {
            ChangeSelectProtag(EProtagnist.XiaHouXue);
            ChangeSelectProtag(EProtagnist.LuYunChuan);
        }

        SelectTAMode();

        // Must run before the protagonist icons and locks are refreshed; it writes the finished
        // run into the saved records and shows it.
        RefreshLastTAData();

        RefreshProtagIcon();
        RefreshUnlockProtag();
       
        base.OnShow();
    }

    /// <summary>
    /// Does nothing when the requested protagonist has not been cleared, so the previous choice is
    /// kept.
    /// </summary>
    private void ChangeSelectProtag(EProtagnist newProtag)
    {
        bool bHasClearedLYC = false;
        bool bHasClearedXHX = false;

        GameSettingRuntimeData gameSettings = Singleton<SaveDataManager>.Instance.GameSettings;
        if(gameSettings != null)
        {
            bHasClearedLYC = gameSettings.HasClearedLYC;
            bHasClearedXHX = gameSettings.HasClearedXHX;
        }

        bool isLYC = newProtag == EProtagnist.LuYunChuan;
        bool isXHX = newProtag == EProtagnist.XiaHouXue;

        // Also returns for EProtagnist.None, since it matches neither flag.
        if(!(isLYC && bHasClearedLYC || isXHX && bHasClearedXHX))
        {
            return;
        }

        _currProtag = newProtag;

        // Override sorting is turned on only for the chosen icon's canvas, so that icon draws on
        // top of the other one.
        _canvasLYC.overrideSorting = isLYC;
        _canvasXHX.overrideSorting = isXHX;

        // The icon that is not chosen is greyed and set to alpha 0.3; the chosen one stays at full
        // alpha.
        _imgIconLYC.Grey(isXHX);
        _imgIconXHX.Grey(isLYC);
        _imgIconLYC.ColorAlpha(isLYC ? 1 : 0.3f);
        _imgIconXHX.ColorAlpha(isXHX ? 1 : 0.3f);
    }

    /// <summary>
    /// Decides for each boss mode whether to show the lock icon or, once unlocked, the clear
    /// marker. All three maxima use the current protagonist's records.
    /// </summary>
    private void RefreshUnlockProtag()
    {
        bool bHasClearedLYC = false;
        bool bHasClearedXHX = false;

        GameSettingRuntimeData gameSettings = Singleton<SaveDataManager>.Instance.GameSettings;
        if (gameSettings != null)
        {
            bHasClearedLYC = gameSettings.HasClearedLYC;
            bHasClearedXHX = gameSettings.HasClearedXHX;
        }
        int MaxKillLYCBossCount = GetMaxKillBoss(_currProtag, ETimeAttackMode.LYCBoss);
        int MaxKillXHXBossCount= GetMaxKillBoss(_currProtag, ETimeAttackMode.XHXBoss);
        int MaxKillAllBossCount = GetMaxKillBoss(_currProtag, ETimeAttackMode.AllBoss);

        int MaxLYCBossCount = XUtil.GetGGC().TA_LYCBoss_Limit;
        int MaxXHXBossCount = XUtil.GetGGC().TA_XHXBoss_Limit;
        int MaxAllBossCount = XUtil.GetGGC().TA_AllBoss_Limit;

        // A mode counts as passed when the best kill count reaches its limit; for example, a best
        // of 5 against a limit of 5 shows the clear marker.
        bool LYCPassedMax = MaxKillLYCBossCount >= MaxLYCBossCount;
        bool XHXPassedMax = MaxKillXHXBossCount >= MaxXHXBossCount;
        bool BossPassedMax = MaxKillAllBossCount >= MaxAllBossCount;

        // While a mode is locked, its clear marker is not touched and stays in whatever state it
        // had, which is hidden after InitView.
        if(bHasClearedLYC)
        {
            _objLYCBossClear.SetActive(LYCPassedMax);
            _imgLYCBossLock.enabled = false;
        }
        else
        {
            _imgLYCBossLock.enabled = true;
        }

        if(bHasClearedXHX)
        {
            _objXHXBossClear.SetActive(XHXPassedMax);
            _imgXHXBossLock.enabled = false;
        }
        else
        {
            _imgXHXBossLock.enabled = true;
        }

        // The AllBoss mode needs both clear flags.
        if (bHasClearedXHX && bHasClearedLYC)
        {
            _objAllBossClear.SetActive(BossPassedMax);
            _imgAllBossLock.enabled = false;
        }
        else
        {
            _imgAllBossLock.enabled = true;
        }
    }

    private void SelectTAMode()
    {
        // Focus goes back to the last selected button first; only without one is the button mapped
        // from the mode, where None falls back to the LYC button.
        if(_lastSelectBtn == null)
        {
            switch (_currTAMode)
            {
                case ETimeAttackMode.None:
                case ETimeAttackMode.LYCBoss:
                    FirstSelectButton = _btnLYCBoss;
                    break;
                case ETimeAttackMode.XHXBoss:
                    FirstSelectButton = _btnXHXBoss;
                    break;
                case ETimeAttackMode.AllBoss:
                    FirstSelectButton = _btnAllBoss;
                    break;
                default:
                    FirstSelectButton = _btnLYCBoss;
                    break;
            }
        }
        else
        {
            FirstSelectButton = _lastSelectBtn;
        }

        ResetCursor();
    }

    private void InitView()
    {
        if (!_bInitView)
        {
            _bInitView = true;

            // Slots are taken in hierarchy order, which sets which slot shows which rank.
            _taRankItems = transform.Find("RankList").GetComponentsInChildren<TARankItem>();
            _otherRankItem = transform.FindComponentAtPath<TARankItem>("OtherRankItem");

            _imgIconLYC = transform.FindComponentAtPath<Image>("IconLYC");
            _imgIconXHX = transform.FindComponentAtPath<Image>("IconXHX");

            _canvasLYC = transform.FindComponentAtPath<Canvas>("IconLYC");
            _canvasXHX = transform.FindComponentAtPath<Canvas>("IconXHX");

            _imgLeftArrow = transform.FindComponentAtPath<Image>("LeftArrow");
            _imgRightArrow = transform.FindComponentAtPath<Image>("RightArrow");

            _btnLeftArrow = transform.FindComponentAtPath<XButton>("LeftArrow");
            _btnRightArrow = transform.FindComponentAtPath<XButton>("RightArrow");

            _btnLeftArrow.onClick.AddListener(OnClickLeftArrow);
            _btnRightArrow.onClick.AddListener(OnClickRightArrow);

            _txtUnlockDesc = transform.FindComponentAtPath<XTextMeshUGUI>("UnlockDesc");

            // These Clear markers start hidden; RefreshUnlockProtag shows them only for unlocked
            // modes that reach their limit.
            _objLYCBossClear = transform.Find("BossLYC/Clear").gameObject;
            _objXHXBossClear = transform.Find("BossXHX/Clear").gameObject;
            _objAllBossClear = transform.Find("BossGame/Clear").gameObject;

            _objLYCBossClear.SetActive(false);
            _objXHXBossClear.SetActive(false);
            _objAllBossClear.SetActive(false);

            _imgLYCBoss = transform.FindComponentAtPath<Image>("BossLYC/Bg");
            _imgXHXBoss = transform.FindComponentAtPath<Image>("BossXHX/Bg");
            _imgAllBoss = transform.FindComponentAtPath<Image>("BossGame/Bg");

            _imgLYCBossLock = transform.FindComponentAtPath<Image>("BossLYC/lock");
            _imgXHXBossLock = transform.FindComponentAtPath<Image>("BossXHX/lock");
            _imgAllBossLock = transform.FindComponentAtPath<Image>("BossGame/lock");

            _imgLYCSelect = transform.FindComponentAtPath<Image>("BossLYC/Select");
            _imgXHXSelect = transform.FindComponentAtPath<Image>("BossXHX/Select");
            _imgAllSelect = transform.FindComponentAtPath<Image>("BossGame/Select");

            _txtLYCBoss = transform.FindComponentAtPath<XTextMeshUGUI>("BossLYC/Txt");
            _txtXHXBoss = transform.FindComponentAtPath<XTextMeshUGUI>("BossXHX/Txt");
            _txtAllBoss = transform.FindComponentAtPath<XTextMeshUGUI>("BossGame/Txt");

            _btnLYCBoss = transform.FindComponentAtPath<XButton>("BossLYC");
            _btnXHXBoss = transform.FindComponentAtPath<XButton>("BossXHX");
            _btnAllBoss = transform.FindComponentAtPath<XButton>("BossGame");


            // The select callbacks, not the click callbacks, set the current mode, so moving focus
            // alone changes the records shown.
            _btnLYCBoss.AddOnSelectAct(OnSelectLYCBoss);
            _btnXHXBoss.AddOnSelectAct(OnSelectXHXBoss);
            _btnAllBoss.AddOnSelectAct(OnSelectAllBoss);

            _btnLYCBoss.onClick.AddListener(OnClickLYCBoss);
            _btnXHXBoss.onClick.AddListener(OnClickXHXBoss);
            _btnAllBoss.onClick.AddListener(OnClickAllBoss);
        }
    }

    /// <summary>
    /// Both arrows call the same toggle because there are just two protagonists; direction does not
    /// matter.
    /// </summary>
    private void OnClickRightArrow()
    {
        OnSelectProtag();
    }

    private void OnClickLeftArrow()
    {
        OnSelectProtag();
    }

    /// <summary>
    /// All three boss buttons share one entry path; the mode was already set when the button gained
    /// focus.
    /// </summary>
    private void OnClickAllBoss()
    {
        EnterGotoTA();
    }

    private void OnClickXHXBoss()
    {
        EnterGotoTA();
    }

    private void OnClickLYCBoss()
    {
        EnterGotoTA();
    }

    private void EnterGotoTA()
    {
        // A failed check shows its own tip, so nothing else happens here.
        if (CheckValidGotoTA())
        {
            GotoTA();
        }
    }

    private void OnSelectAllBoss()
    {
        // Both fields get the same button: one restores focus on the next show, the other anchors
        // tips.
        _lastSelectBtn = _btnAllBoss;
        _btnCurrentSelect = _btnAllBoss;
        _currTAMode = ETimeAttackMode.AllBoss;
        // Order matters: the mode must be set before the records and the unlock text, which read
        // _currTAMode.
        RefreshSelect(_txtAllBoss);
        RefreshRecords();
        RefreshUnlockDesc();

    }

    private void OnSelectXHXBoss()
    {
        _lastSelectBtn = _btnXHXBoss;
        _btnCurrentSelect = _btnXHXBoss;
        _currTAMode = ETimeAttackMode.XHXBoss;
        RefreshSelect(_txtXHXBoss);
        RefreshRecords();
        RefreshUnlockDesc();
    }

    private void OnSelectLYCBoss()
    {
        _lastSelectBtn = _btnLYCBoss;
        _btnCurrentSelect = _btnLYCBoss;
        _currTAMode = ETimeAttackMode.LYCBoss;
        RefreshSelect(_txtLYCBoss);
        RefreshRecords();
        RefreshUnlockDesc();
    }

    /// <summary>
    /// Shows the unlock hint only while the selected mode is still locked; None is treated as
    /// LYCBoss, as in SelectTAMode.
    /// </summary>
    private void RefreshUnlockDesc()
    {
        bool bHasClearedLYC = false;
        bool bHasClearedXHX = false;

        GameSettingRuntimeData gameSettings = Singleton<SaveDataManager>.Instance.GameSettings;
        if (gameSettings != null)
        {
            bHasClearedLYC = gameSettings.HasClearedLYC;
            bHasClearedXHX = gameSettings.HasClearedXHX;
        }

        bool bShow = false;
        switch (_currTAMode)
        {
            case ETimeAttackMode.None:
            case ETimeAttackMode.LYCBoss:
                bShow = !bHasClearedLYC;
                break;
            case ETimeAttackMode.XHXBoss:
                bShow = !bHasClearedXHX;
                break;
            case ETimeAttackMode.AllBoss:
                // AllBoss stays locked until both flags are set, so the hint shows if either one
                // is missing.
                bShow = !bHasClearedXHX || !bHasClearedLYC;
                break;
            default:
                break;
        }
        _txtUnlockDesc.gameObject.SetActive(bShow);
    }

    /// <param name="txt">高亮选中项文字</param>
    private void RefreshSelect(XTextMeshUGUI txt)
    {
        // Exactly one of the three flags is true for a known text, which gives one highlighted
        // entry. For example, passing _txtXHXBoss makes its text white at size 20, while the
        // others turn gray at size 18 with half-alpha backgrounds, and only the XHX select frame
        // is enabled.
        bool isLYC = _txtLYCBoss == txt;
        bool isXHX = _txtXHXBoss == txt;
        bool isAllBoss = _txtAllBoss == txt;

        _txtLYCBoss.color =isLYC? Color.white: StaticColor.CustomGray;
        _txtXHXBoss.color =isXHX? Color.white: StaticColor.CustomGray;
        _txtAllBoss.color =isAllBoss? Color.white: StaticColor.CustomGray;

        _txtLYCBoss.fontSize = isLYC ? 20 : 18;
        _txtXHXBoss.fontSize = isXHX ? 20 : 18;
        _txtAllBoss.fontSize = isAllBoss ? 20 : 18;

        _imgLYCBoss.color = isLYC ? Color.white : StaticColor.CustomAlphaHalf;
        _imgXHXBoss.color = isXHX ? Color.white : StaticColor.CustomAlphaHalf;
        _imgAllBoss.color = isAllBoss ? Color.white : StaticColor.CustomAlphaHalf;

        _imgLYCSelect.enabled = isLYC;
        _imgXHXSelect.enabled = isXHX;
        _imgAllSelect.enabled = isAllBoss;

        // A text outside the three gives ID 0.
        var multipleDescLTID = isLYC ? 1423 : isXHX ? 1424 : isAllBoss ? 1425 : 0;
        _txtUnlockDesc.SetMultipleLText(multipleDescLTID);
    }

    /// <summary>
    /// Fills the rank slots from the saved list for the current protagonist and mode, in list
    /// order.
    /// </summary>
    private void RefreshRecords()
    {
        var recordList = Singleton<SaveDataManager>.Instance.GameSettings.GetTimeAttackRecords(_currProtag, _currTAMode);
        if(recordList == null)
        {
            // With no list, the slots keep their previous contents.
            return;
        }

        TimeAttackRecord record = null;
        TARankItem rankItem = null;
        for(int i = 0, n = _taRankItems.Length; i < n; i ++)
        {
            rankItem = _taRankItems[i];
            // Slots past the end of the list are cleared; with 5 slots and 3 records, slots 0 to 2
            // get data and slots 3 and 4 are emptied.
            if (i >= recordList.Count)
            {
                rankItem.Clear();
                continue;
            }
            record = recordList[i];
            rankItem.SetData(record.KilledBossCount, record.UsedTime);
        }
    }

    /// <summary>
    /// Returns the highest kill count among the saved records, or 0 when the list is null or empty.
    /// </summary>
    private int GetMaxKillBoss(EProtagnist Protag, ETimeAttackMode taMode)
    {
        int maxKillCount = 0;
        var recordList = Singleton<SaveDataManager>.Instance.GameSettings.GetTimeAttackRecords(Protag, taMode);
        if (recordList == null)
        {
            return maxKillCount;
        }

        TimeAttackRecord record = null;
        for (int i = 0, n = recordList.Count; i < n; i++)
        {
            record = recordList[i];
            // Records that test false are skipped.
            if(record && record.KilledBossCount > maxKillCount)
            {
                maxKillCount = record.KilledBossCount;
            }
        }
        return maxKillCount;
    }

    #region Input Command
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        // Only presses are handled here; every command, handled or not, is still passed to the
        // base class afterwards.
        if (inCmdState.InputState == EInputState.Press)
        {
            switch (inCmdState.InputCommand)
            {
                case EInGameCommand.UI_Right:
                case EInGameCommand.UI_Left:
                case EInGameCommand.Game_RightArrow:
                case EInGameCommand.Game_LeftArrow:
                {
                    // All four horizontal commands toggle the protagonist, as the arrow buttons
                    // do.
                    OnSelectProtag();
                    inCmdState.Do();
                }
                break;

                case EInGameCommand.UI_Cancel:
                case EInGameCommand.UI_Escape:
                {
                    // State is cleared before leaving, so coming back starts again from the
                    // default protagonist and mode, and the level mode goes back to None.
                    Clear();
                    Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.None);
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);

                    inCmdState.Do();
                }
                break;

                case EInGameCommand.UI_Confirm:
                {
                    EnterGotoTA();
                    inCmdState.Do();
                }
                break;
                default:
                    break;
            }
        }

        base.HandleInputCommand(inCmdState);
    }
    #endregion

    /// <summary>
    /// Switches to the other protagonist, or to LuYunChuan when none is chosen. If the target is
    /// not cleared, ChangeSelectProtag keeps the current one, but the locks and records are still
    /// refreshed.
    /// </summary>
    private void OnSelectProtag()
    {
        ChangeSelectProtag(_currProtag == EProtagnist.LuYunChuan ? EProtagnist.XiaHouXue : EProtagnist.LuYunChuan);
        RefreshUnlockProtag();
        RefreshRecords();
    }

    /// <summary>
    /// Checks the protagonist first and the boss mode second, showing the tip for the first check
    /// that fails. If GameSettings is null, it returns false with no tip.
    /// </summary>
    private bool CheckValidGotoTA()
    {
        int descLTID = 0;
        bool isValid = false;
        GameSettingRuntimeData gameSettings = Singleton<SaveDataManager>.Instance.GameSettings;
        if (gameSettings != null)
        {
            bool bHasClearedLYC = gameSettings.HasClearedLYC;
            bool bHasClearedXHX = gameSettings.HasClearedXHX;

            // 角色解锁检测
            switch (_currProtag)
            {
                case EProtagnist.LuYunChuan:
                    isValid = bHasClearedLYC;
                    descLTID = 1426;
                    break;
                case EProtagnist.XiaHouXue:
                    isValid = bHasClearedXHX;
                    descLTID = 1427;
                    break;
                default:
                    break;
            }
            // With no protagonist chosen, this check fails with text ID 0.
            if (!isValid)
            {
                Singleton<UIManager>.Instance.ShowInteractionTip(descLTID, _btnCurrentSelect);
                return isValid;
            }

            // BOSS 解锁检测
            switch (_currTAMode)
            {
                case ETimeAttackMode.None:
                case ETimeAttackMode.LYCBoss:
                    isValid = bHasClearedLYC;
                    descLTID = 1426;
                    break;
                case ETimeAttackMode.XHXBoss:
                    isValid = bHasClearedXHX;
                    descLTID = 1427;
                    break;
                case ETimeAttackMode.AllBoss:
                    // AllBoss needs both protagonists cleared, which matches the lock shown by
                    // RefreshUnlockProtag.
                    isValid = bHasClearedXHX && bHasClearedLYC;
                    descLTID = 1428;
                    break;
                default:
                    break;
            }
            if (!isValid)
            {
                Singleton<UIManager>.Instance.ShowInteractionTip(descLTID, _btnCurrentSelect);
                return isValid;
            }
        }

        return isValid;
    }

    private void GotoTA()
    {
        // The level mode and the time-attack mode and protagonist are set before the HUD is shown
        // and the level starts, so both can read them.
        Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.TimaAttack);
        Singleton<TAInfo>.Instance.SetTAMode(_currTAMode, _currProtag);
        // The HUD starts its timer in the callback passed to ShowUI.
        Singleton<UIManager>.Instance.ShowUI<TimerHUD>(EMenuType.TimerHUD,(hud,info)=>{
			hud.Play();
			hud.SetMSVisible(true);
		});
        TeleportTAPage();
    }

    private void TeleportTAPage()
    {
        // Order: the level is started, the protagonist's time-attack save slot is selected, and
        // difficulty is set to 1 before the coroutine starts play.
        Singleton<GameInfo>.Instance.StartTALevel();
        Singleton<SaveDataManager>.Instance.PlayWithSaveSlot_TA(_currProtag);
        Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.
        SetDifficulty(1);
        GoPlayGame();
    }

    private void GoPlayGame()
    {
        StartCoroutine(ClickCharactor());
    }

    private IEnumerator ClickCharactor()
    {
        // Menu navigation stays off while the loading screen is up, so input cannot act on this
        // menu during the handoff.
        Singleton<UIManager>.Instance.CanNavigateMenu = false;
        Singleton<UIManager>.Instance.ShowUI(EMenuType.LoadingScreen);

        // Waiting one frame lets the loading screen be shown before the game starts with the
        // selected character.
        yield return null;

        Singleton<ManagerRoot>.Instance.GM.StartWithSelectedCharacter();

        Singleton<UIManager>.Instance.CanNavigateMenu = true;
    }

    /// <summary>
    /// Switching needs both protagonists, so the arrows show only when both are cleared.
    /// </summary>
    private void RefreshProtagIcon()
    {
        bool hasClearedLYC = false;
        bool hasClearedXHX = false;

        GameSettingRuntimeData gameSettings = Singleton<SaveDataManager>.Instance.GameSettings;
        if (gameSettings != null)
        {
            hasClearedLYC = gameSettings.HasClearedLYC;
            hasClearedXHX = gameSettings.HasClearedXHX;
        }

        bool hasCleard = hasClearedLYC && hasClearedXHX;
        _imgLeftArrow.enabled = _imgRightArrow.enabled = hasCleard;
    }

    /// <summary>
    /// Stores the result of a run that just ended and marks where it ranked. The time-attack info
    /// is cleared on every path at the end.
    /// </summary>
    private void RefreshLastTAData()
    {
        if (Singleton<GameInfo>.Instance.IsTAMode)
        {
            int killCnt = Singleton<TAInfo>.Instance.TaBossNum;
            float time = Singleton<TAInfo>.Instance.TaTime;
            // A run with no kills that took 0.1 or less is not recorded.
            if (killCnt > 0 || time > 0.1f)
            {
                // The value returned by AddNewRecord minus 1, clamped at 0, is used as a slot
                // index; a return of 3 points at slot 2, and a return of 0 or less gives slot 0.
                int rank = Mathf.Max(0, Singleton<SaveDataManager>.Instance.GameSettings.AddNewRecord(
                    Singleton<TAInfo>.Instance.TAProtag, Singleton<TAInfo>.Instance.TAMode, killCnt, time) - 1);
                
                // Saved before refreshing, so the slots show the list that now includes the new
                // record.
                Singleton<SaveDataManager>.Instance.SaveGameSettings();
                RefreshRecords();

                // A rank inside the slot list flags that slot as new; otherwise the extra row
                // shows this run's kills and time.
                if (rank < _taRankItems.Length)
                {
                    _otherRankItem.gameObject.SetActive(false);
                    var rankItem = _taRankItems[rank];
                    rankItem.SetNew(true);
                }
                else
                {
                    _otherRankItem.gameObject.SetActive(true);
                    _otherRankItem.SetData(killCnt, time);
                }
            }
            else
            {
                _otherRankItem.gameObject.SetActive(false);
            }
        }
        else
        {
            _otherRankItem.gameObject.SetActive(false);
        }

        Singleton<TAInfo>.Instance.ClearTA();
    }
}
