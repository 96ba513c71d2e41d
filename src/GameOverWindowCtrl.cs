/*
 * Shows the game-over screen. It uses either a plain layout or a monster layout that shows the
 * killer's icon, name, guide text and the player's death count against that monster. OnShow starts
 * a fade-in coroutine driven by FadeCurve, picks which layout to show and advances a rotating tip.
 * Confirm input is ignored for the first second. After that, confirm sends the player back to the
 * title, offers a restart choice, or moves to the revive page, depending on the level mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOverWindowCtrl : WindowBase
{
    private Transform _transNormal;
    private Transform _transMonster;

    private XTextMeshUGUI _txtNormalPunishment;
    private XTextMeshUGUI _txtMonsterPunishment;
    private Image _imgMonIcon;
    private XTextMeshUGUI _txtMonName;
    private XTextMeshUGUI _txtMonDeath;
    private XTextMeshUGUI _txtMonDesc;

    private XTextMeshUGUI _txtNormalTip;
    private XTextMeshUGUI _txtMonsterTip;
    /// <summary>
    /// Starts at -1 so the first showing uses tip 0; each showing moves to the next tip.
    /// </summary>
    private int _gameoverTipIndex = -1;

    public AnimationCurve FadeCurve;

    private CanvasGroup _cgp;
    public CanvasGroup CanvasGp
    {
        get
        {
            if(!_cgp)
            {
                _cgp = GetComponent<CanvasGroup>();
            }
            return _cgp;
        }
    }

    public float CurrAlpha
    {
        get { return CanvasGp.alpha; }
        set { CanvasGp.alpha = value; }
    }

    private float _fadeTimer;
    private float _timeOfLastFadeKey;
    private Coroutine _fadeCoro;

    private float _overTimestamp;

    private void Awake()
    {
        // The fade ends at the curve's last key. With no keys this is 0, the loop in StartFadeIn
        // never runs, and alpha stays 0.
        _timeOfLastFadeKey = FadeCurve.keys.Length > 0 ? FadeCurve.keys[FadeCurve.keys.Length - 1].time : 0;
        InitView();
    }
    private bool _bInit = false;
    private void InitView()
    {
        if(!_bInit)
        {
            _bInit = true;
            _transNormal = transform.Find("Normal");
            _transMonster = transform.Find("MonsterRoot");

            _txtNormalPunishment = transform.FindComponentAtPath<XTextMeshUGUI>("Normal/PunishmentText");
            _txtMonsterPunishment = transform.FindComponentAtPath<XTextMeshUGUI>("MonsterRoot/PunishmentText");
            _imgMonIcon = transform.FindComponentAtPath<Image>("MonsterRoot/Icon");
            _txtMonName = transform.FindComponentAtPath<XTextMeshUGUI>("MonsterRoot/MonsterName");
            _txtMonDeath = transform.FindComponentAtPath<XTextMeshUGUI>("MonsterRoot/DeathNum");
            _txtMonDesc = transform.FindComponentAtPath<XTextMeshUGUI>("MonsterRoot/Descriptoin");


            _txtNormalTip = transform.FindComponentAtPath<XTextMeshUGUI>("Normal/Tip");
            _txtMonsterTip = transform.FindComponentAtPath<XTextMeshUGUI>("MonsterRoot/Tip");
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        InitView();

        _overTimestamp = Time.realtimeSinceStartup;
        _fadeCoro = StartCoroutine(StartFadeIn());
        ShowMonsterDest();
        // The increment is applied before XMath.RepeatInteger gets the value, with 0 to Count-1 as
        // its range.
        _gameoverTipIndex = XMath.RepeatInteger(_gameoverTipIndex+=1, 0, XUtil.GetRealseCfg().GameOverTips.Count - 1);
        if (XUtil.GetRealseCfg().GameOverTips.Count > 0) {
            _txtNormalTip.SetMultipleLText(XUtil.GetRealseCfg().GameOverTips[_gameoverTipIndex]);
            _txtMonsterTip.SetMultipleLText(XUtil.GetRealseCfg().GameOverTips[_gameoverTipIndex]);
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        if (_fadeCoro != null)
        {
            StopCoroutine(_fadeCoro);
            _fadeCoro = null;
        }
    }

    public void SetPunishedSoulCount(int count)
    {
        InitView();
        _txtNormalPunishment.SetMultipleLTextParams(MultipleLanguageParam.GetNumber(count));
        _txtMonsterPunishment.SetMultipleLTextParams(MultipleLanguageParam.GetNumber(count));
    }

    private IEnumerator StartFadeIn()
    {
        CurrAlpha = 0;
        _fadeTimer = 0;
        // Runs on unscaled time so the fade plays even if the game is paused.
        while (_fadeTimer < _timeOfLastFadeKey)
        {
            _fadeTimer += Time.unscaledDeltaTime;
            CurrAlpha = FadeCurve.Evaluate(_fadeTimer);
            yield return null;
        }
    }

    // Show Monster
    private void ShowMonsterDest()
    {
        Dictionary<GameObject, AIController> allEnemyAIs = Singleton<BattleManager2D>.Instance.GetEnemyS();


        // 怪物擊殺
        AIController destAi = null;
        // A recorded killer takes priority but needs a config Name above 0. The id is reset to 0
        // so it does not carry into the next game over.
        if (Singleton<GameInfo>.Instance.KillPlayerEnemyId != 0) {
            foreach (var kv in allEnemyAIs) {
                if (kv.Value.ConfigData.Id == Singleton<GameInfo>.Instance.KillPlayerEnemyId && kv.Value.ConfigData.Name > 0) {
                    destAi = kv.Value;
                    break;
                }
            }
            Singleton<GameInfo>.Instance.KillPlayerEnemyId = 0;
        }

        // If there is no matching killer, the first boss found in the dictionary's enumeration
        // order is shown.
        if (destAi == null) {
            foreach (var kv in allEnemyAIs) {
                if (kv.Value != null && kv.Value.IsBoss) {
                    destAi = kv.Value;
                    break;
                }
            }
        }

        if (destAi == null) {
            ShowNormal();
        } else {
            ShowMonsterDesct(destAi);
        }
    }

    private void ShowNormal()
    {
        _transNormal.ScaleOne();
        _transMonster.ScaleZero();
    }

    private void ShowMonsterDesct(AIController showAi)
    {
        _transNormal.ScaleZero();
        _transMonster.ScaleOne();

        SetIcon(showAi);
        SetName(showAi);
        SetKillAndDeath(showAi);
        SetGuide(showAi);
    }

    private void SetIcon(AIController ai)
    {
        if (ai == null)
        {
            _imgMonIcon.enabled = false;
        }
        else
        {
            _imgMonIcon.OrderSetSprite(XUtil.GetMonsterIconName(ai.ConfigData.Name), false);
        }
    }

    private void SetName(AIController ai)
    {
        _txtMonName.EmptyLText();
        // ConfigData.Name is an int id used for the text, icon and guide lookups; -1 stands for no
        // monster.
        int destMonsterId = ai != null ? ai.ConfigData.Name: -1;
        _txtMonName.SetMultipleLText(destMonsterId);
    }

    private void SetKillAndDeath(AIController ai)
    {
        int destMonsterId = ai != null ? ai.ConfigData.Name : -1;
        var currProtagData = Singleton<SaveDataManager>.Instance.CurrProtagData;
        // If there is no current protagonist data, the death count text is left unchanged.
        if (currProtagData != null) {
            _txtMonDeath.SetNumber(GetNumber(currProtagData.DeathRecords, destMonsterId));
        }
    }

    private void SetGuide(AIController ai)
    {
        _txtMonName.EmptyLText();
        _txtMonDesc.EmptyLText();
        int destMonsterId = ai != null ? ai.ConfigData.Name : -1;
        _txtMonName.SetMultipleLText(destMonsterId);
        _txtMonDesc.SetMultipleLText(XUtil.GetMonsterGuide(destMonsterId));
    }
    // 取得Monster資料
    private int GetNumber(Dictionary<int,int> monsters, int destMonsterId) {
        int result = 0;
        foreach (var data in monsters) {
            if(ConfigManager.MonsterConfigs.ConfigDict.ContainsKey(data.Key)) {
                var cfg = ConfigManager.MonsterConfigs.ConfigDict[data.Key];
                if ( cfg && cfg.Name == destMonsterId) {
                    result += data.Value;
                }
            }           
        }
        return result;
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        // Uses real time since OnShow, so confirm presses in the first second after the window
        // appears do nothing.
        if (Time.realtimeSinceStartup - _overTimestamp < 1.0f)
        {
            return;
        }

        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Confirm:
                if (inCmdState.InputState == EInputState.Press) {

                    if(Singleton<GameInfo>.Instance.IsTAMode) {
                        Singleton<BattleManager2D>.Instance.RefreshBeforeTransfer();
                        Singleton<ManagerRoot>.Instance.GM.GamePhase = EGamePhase.TitleScreen;
                    } else if (Singleton<GameInfo>.Instance.IsInstanceMode) {
                        // Instance mode asks the player with a hold prompt, passing RestartBattle
                        // and TransferToRevive as the two outcomes.
                        Singleton<UIManager>.Instance.ShowInteractionHoldTip(1101, null, RestartBattle, TransferToRevive);
                    } else {
                        TransferToRevive();
                    }
                    inCmdState.Do();
                }
                break;
        }
    }

    private void RestartBattle()
    {
        Singleton<BattleManager2D>.Instance.RefreshBeforeTransfer();
        // Clears the instance state, restarts the timer HUD and refills potions to the global
        // supply count, then reloads the current page.
        Singleton<GameInfo>.Instance.ClearInstace();
        var timerHud = Singleton<UIManager>.Instance.GetUI<TimerHUD>(EMenuType.TimerHUD);
        if (timerHud) {
            timerHud.Play();
        }
        Singleton<SaveDataManager>.Instance.CurrProtagData.SetPotionCount(Singleton<ManagerRoot>.Instance.GlobalCfg.PotionSupplyCount);
        Singleton<StageManager>.Instance.TransferToPage(Singleton<StageManager>.Instance.CurrPageId, 0);
    }

    private void TransferToRevive()
    {
        Singleton<BattleManager2D>.Instance.RefreshBeforeTransfer();
        // 從模組關卡回來
        if (Singleton<GameInfo>.Instance.IsInstanceMode || Singleton<GameInfo>.Instance.IsExerciseMode) {
            Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
        }

        Singleton<StageManager>.Instance.TransferToRevivePage();
    }
}
