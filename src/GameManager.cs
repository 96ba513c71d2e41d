/*
 * Central controller on the persistent root object. It runs the switch between title screen and
 * game scene. Each frame it recomputes three flags from the stage, battle and UI singletons
 * (loading, paused, control forbidden) and raises callbacks only when a flag actually changes.
 * Update refreshes the forbid-control flag and counts played time. LateUpdate refreshes pause,
 * runs late listeners, then refreshes loading, so pause uses the loading value from the previous
 * recompute. It also routes player input commands, loads Resources assets through coroutines, and
 * reacts to scene, stage, battle and video events registered in Awake.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class GameManager : MonoBehaviour
{
    private float _commandCtrlTimer = 0;

    #region Game Phase
    /// <summary>
    /// Current phase. Change it only through the GamePhase setter, which runs that phase's side
    /// effects.
    /// </summary>
    private EGamePhase _gamePhase;
    private Action<EGamePhase> _onGamePhaseChanged;

    public EGamePhase GamePhase
    {
        get
        {
            return _gamePhase;
        }

        set
        {
            // Assigning the same phase again does nothing, so the per-phase work below runs once
            // per real change. The battle manager and the FX manager hear about every new phase
            // before the phase-specific work.
            if (_gamePhase != value)
            {
                _gamePhase = value;
                Singleton<BattleManager2D>.Instance.OnGamePhaseChange(_gamePhase);
                Singleton<FXManager>.Instance.StopAllFx();

                switch (_gamePhase)
                {
                    case EGamePhase.Launching:
                        break;
                    case EGamePhase.TitleScreen:
                        // Title audio reset: current music and dialog fade out, all clips stop,
                        // the configured title BGM starts, and audio is then recovered.
                        Singleton<AudioManager>.Instance.FadeOutBGM();
                        Singleton<AudioManager>.Instance.FadeOutDialogAudio(0.0625f);
                        Singleton<AudioManager>.Instance.StopAllAudioClip();
                        Singleton<AudioManager>.Instance.PlayBGM(ManagerRoot.Instance.GlobalCfg.TitleBGMName);
                        Singleton<AudioManager>.Instance.RecoverAudio();

                        Singleton<UIManager>.Instance.ClearMenuAndWindow();
                        Singleton<GameInfo>.Instance.Clear();

                        // The end window is shown only so it can preload. The callback hides it
                        // again once it exists, so nothing stays on screen.
                        Singleton<UIManager>.Instance.ShowUI<FinWindow>(EMenuType.FinWindowCtrl, (window, info) =>
                            {
                                if (window)
                                {
                                    window.Preload();
                                    Singleton<UIManager>.Instance.HideUI(EMenuType.FinWindowCtrl);
                                }
                            });

                        Singleton<UIManager>.Instance.ShowUI(EMenuType.TitleMenu);

                        // First play opens the language menu before anything else. Otherwise time
                        // attack mode reopens its menu, and any other case resets the level mode.
                        // IsTAMode is read after the GameInfo.Clear call above, so it sees
                        // whatever that call leaves.
                        var isFirstPlay = Singleton<SaveDataManager>.Instance.GameSettings.IsFirstPlay;
                        if (isFirstPlay)
                        {
                            Singleton<UIManager>.Instance.ShowUI(EMenuType.OptionLanguageMenu);
                        }
                        else if (Singleton<GameInfo>.Instance.IsTAMode)
                        {
                            Singleton<UIManager>.Instance.ShowUI(EMenuType.TimeAttackMenu);
                        }
                        else
                        {
                            Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.None);
                        }

                        // Runs once, guarded by the saved flag: the flag is set and save slots 6
                        // to 9, beyond the six live ones, are removed.
                        var isClearExtendSave = Singleton<SaveDataManager>.Instance.GameSettings.IsClearExtendSave;
                        if (!isClearExtendSave)
                        {
                            Singleton<SaveDataManager>.Instance.GameSettings.IsClearExtendSave = true;

                            // 清除扩展存档 
                            for (int slotId = 6; slotId < 10; slotId++)
                            {
                                Singleton<SaveDataManager>.Instance.RemoveSavedData(slotId);
                            }
                        }

                        Singleton<StageManager>.Instance.ClearPage();
                        Singleton<UIManager>.Instance.ResetWhenGameEnterTitleScreen();

                        // Game-scene phase listeners hear false here and true on entering
                        // GameScene.
                        if (_onGameScenePhase != null)
                        {
                            _onGameScenePhase(false);
                        }

                        // The challenge, time attack and practice stage bundles are unloaded
                        // first. ClearUnsuedAssets then clears the pool and asks Resources to drop
                        // unused assets.
                        SimpleABManager.Instance.UnloadAssetBundle(ManagerRoot.Instance.ReleaseCfg.LYC_ChallengeStageBundle);
                        SimpleABManager.Instance.UnloadAssetBundle(ManagerRoot.Instance.ReleaseCfg.XHX_ChallengeStageBundle);
                        SimpleABManager.Instance.UnloadAssetBundle(ManagerRoot.Instance.ReleaseCfg.TA_StageBundle);
                        SimpleABManager.Instance.UnloadAssetBundle(ManagerRoot.Instance.ReleaseCfg.Practice_StageBundle);

                        ClearUnsuedAssets();

                        break;
                    case EGamePhase.GameScene:

                        // 清空上次载入动态池中的资源
                        ManagerRoot.Instance.ObjPool.DestroyUnkeepZeroSpawnedChannels();

                        // 会播放的特效需要在进入游戏后预先加载
                        MonoBehaviourSingleton<PreloadAssetMono>.Instance.PreloadAndDontDestroyFx();

                        Singleton<AudioManager>.Instance.FadeOutBGM();

                        // Time attack starts at its mode's start page. Any other play resumes at
                        // the page and port saved for the current protagonist.
                        if (Singleton<GameInfo>.Instance.IsTAMode)
                        {
                            TransferToPage_TA();
                        }
                        else
                        {
                            Singleton<StageManager>.Instance.TransferToPage(Singleton<SaveDataManager>.Instance.CurrProtagData.PageId,
                                Singleton<SaveDataManager>.Instance.CurrProtagData.PortId);
                        }

                        Singleton<UIManager>.Instance.ClearMenuAndWindow();
                        // Recomputed at once instead of waiting for LateUpdate. If the stage is
                        // not ready yet, IsLoading turns true and the loading screen is requested
                        // after the menus were cleared.
                        UpdateLoadingState();
                        Singleton<UIManager>.Instance.HideHUD = false;

                        if (_onGameScenePhase != null)
                        {
                            _onGameScenePhase(true);
                        }

                        break;
                }

                // Phase listeners run last, so they see the new phase with its side effects
                // already done.
                if (_onGamePhaseChanged != null)
                {
                    _onGamePhaseChanged(_gamePhase);
                }
            }
        }
    }

    /// <summary>
    /// Removing before adding keeps a delegate subscribed at most once. Adding the same method
    /// twice still calls it once per change, and every Add method below uses the same pattern.
    /// </summary>
    public void AddGamePhaseChanged(Action<EGamePhase> act)
    {
        _onGamePhaseChanged -= act;
        _onGamePhaseChanged += act;
    }

    public void RemoveGamePhaseChanged(Action<EGamePhase> act)
    {
        _onGamePhaseChanged -= act;
    }

    /// <summary>
    /// Transfers to port 1 of the start page configured for the current mode. A mode outside these
    /// three cases transfers nowhere.
    /// </summary>
    public void TransferToPage_TA()
    {
        switch (Singleton<TAInfo>.Instance.TAMode)
        {
            case ETimeAttackMode.LYCBoss:
                Singleton<StageManager>.Instance.TransferToPage(XUtil.GetGGC().TA_LYCBoss_StartPage, 1);
                break;
            case ETimeAttackMode.XHXBoss:
                Singleton<StageManager>.Instance.TransferToPage(XUtil.GetGGC().TA_XHXBoss_StartPage, 1);
                break;
            case ETimeAttackMode.AllBoss:
                Singleton<StageManager>.Instance.TransferToPage(XUtil.GetGGC().TA_AllBoss_StartPage, 1);
                break;
        }
    }

    /// <summary>
    /// Runs the pool's DestroyUnkeepZeroSpawnedChannels, then starts Resources.UnloadUnusedAssets
    /// without waiting for the operation it returns.
    /// </summary>
    public void ClearUnsuedAssets()
    {
        // 清空纯粹记录技能次数的动态池
        ManagerRoot.Instance.ObjPool.DestroyUnkeepZeroSpawnedChannels();
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region Loading State
    /// <summary>
    /// True from LoadGameScene until the sceneLoaded callback; it feeds the loading flag.
    /// </summary>
    private bool _isLoadingScene;
    private bool _isLoading;

    public bool IsLoadingScene
    {
        get
        {
            return _isLoadingScene;
        }
        private set
        {
            // A change recomputes IsLoading right away, so the loading screen reacts without
            // waiting for LateUpdate.
            if (_isLoadingScene != value)
            {
                _isLoadingScene = value;
                UpdateLoadingState();
            }
        }
    }

    public bool IsLoading
    {
        get
        {
            return _isLoading;
        }
        private set
        {
            // Only a real change reaches OnLoadingStateChanged. The loading screen is therefore
            // shown or hidden once per transition, even though this is recomputed every
            // LateUpdate.
            if (_isLoading != value)
            {
                _isLoading = value;
                OnLoadingStateChanged(_isLoading);
            }
        }
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||. Loading means a scene load is in flight, or, only in
    /// GameScene, the stage is not ready or the player agent is invalid. Example: on the title
    /// screen with no scene loading, an unready stage still gives false.
    /// </summary>
    private void UpdateLoadingState()
    {
        IsLoading = _isLoadingScene
            || GamePhase == EGamePhase.GameScene && (!Singleton<StageManager>.Instance.IsReady || !Singleton<BattleManager2D>.Instance.IsPlayerAgentValid);
    }
    #endregion

    #region Pause State
    private bool _playerPause;


    /// <summary>
    /// 是否是玩家主动暂停游戏
    /// </summary>
    public bool PlayerPause
    {
        get { return _playerPause; }
        set
        {
            if (_playerPause != value)
            {
                _playerPause = value;
            }
        }
    }

    private bool _isGamePaused;
    /// <summary>
    /// 是否暂停游戏
    /// </summary>
    public bool IsGamePaused
    {
        get { return _isGamePaused; }
        private set
        {
            if (_isGamePaused != value)
            {
                // Only a change calls OnGamePaused, so time scale and audio are switched once per
                // transition.
                _isGamePaused = value;
                OnGamePaused(_isGamePaused);
            }
        }
    }

    /// <summary>
    /// Recomputed each LateUpdate outside Launching. UI interaction pauses only in GameScene, while
    /// the video window, console and tutorial window pause in any phase. IsLoading here is the
    /// value from the previous recompute, because UpdateLoadingState runs later in LateUpdate.
    /// </summary>
    private void UpdatePauseState()
    {
        IsGamePaused = IsLoading
            || Singleton<UIManager>.Instance.IsInteractingWithAnyUI && GamePhase == EGamePhase.GameScene
            || Singleton<UIManager>.Instance.IsShowingUI(EMenuType.VideoPlayWindow)
            || Singleton<UIManager>.Instance.IsShowingConsoleCommand
            || Singleton<UIManager>.Instance.IsShowingUI(EMenuType.TutorialWindowCtrl);
    }
    #endregion

    #region Forbid Control State
    private bool _forbidControl;
    /// <summary>
    /// 是否禁止玩家控制角色
    /// </summary>
    public bool ForbidControl
    {
        get { return _forbidControl; }
        set
        {
            if (_forbidControl != value)
            {
                // Listeners hear only real changes of the flag.
                _forbidControl = value;
                if (_onForbidControl != null)
                {
                    _onForbidControl(_forbidControl);
                }
            }
        }
    }

    /// <summary>
    /// Recomputed each Update, and any one condition forbids control. Battle forbids it only while
    /// the player agent is not in battle stance. Unlike pause, UI interaction and an unready stage
    /// count in every phase.
    /// </summary>
    private void UpdateForbidControlState()
    {
        ForbidControl = IsLoading
            || Singleton<BattleManager2D>.Instance.IsInBattle && !Singleton<BattleManager2D>.Instance.IsPlayerAgentInBattleStance
            || !Singleton<StageManager>.Instance.IsReady
            || Singleton<UIManager>.Instance.IsInteractingWithAnyUI
            || Singleton<UIManager>.Instance.IsShowingUI(EMenuType.BossComeOutHint)
            || Singleton<UIManager>.Instance.IsShowingUI(EMenuType.KillBossHint)
            || Singleton<UIManager>.Instance.IsInGameEvent
            || Singleton<UIManager>.Instance.IsShowingUI(EMenuType.TutorialWindowCtrl)
            || Singleton<UIManager>.Instance.IsShowingConsoleCommand
            ;
    }
    #endregion

    #region Event For Callback
    /// <summary>
    /// Hook lists filled by the Add methods below. Each is invoked only when it is non-null.
    /// </summary>
    private Action _onGameUpdate;
    private Action _onGameLateUpdate;
    private Action<bool> _onGamePause;
    private Action<bool> _onForbidControl;
    private Action<bool> _onGameScenePhase;
    #endregion

    #region Unity Function
    /// <summary>
    /// Registers scene, stage, battle and video callbacks before setting the first phase. OnDestroy
    /// removes the sceneLoaded handler.
    /// </summary>
    private void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        Singleton<StageManager>.Instance.AddStageReadyListoner(OnStageReady);
        Singleton<BattleManager2D>.Instance.AddBattleStateListoner(OnBattleStateChanged);

        // The video window's prepared event recomputes loading. If that window does not exist yet,
        // no listener is added.
        var window = Singleton<UIManager>.Instance.GetUI<VideoPlayWindow>(EMenuType.VideoPlayWindow);
        if (window)
        {
            window.AddPreparedListoner(OnPreparedVideo);
        }

        // Goes through the setter, so the phase work runs only if the current value differs.
        GamePhase = EGamePhase.Launching;
    }

    private void Update()
    {
        // Nothing is recomputed or dispatched while Launching.
        if (GamePhase == EGamePhase.Launching)
        {
            return;
        }

        UpdateForbidControlState();
        if(GamePhase == EGamePhase.GameScene)
        {
            // Time.deltaTime is scaled, so no played time accrues while pause holds timeScale at
            // 0.
            Singleton<SaveDataManager>.Instance.CurrProtagData.PlayedTime += Time.deltaTime;
            // The back-quote key opens the console only in the game scene.
            if (Input.GetKeyDown(KeyCode.BackQuote))
            {
                Singleton<UIManager>.Instance.ShowUI(EMenuType.ConsoleCommand);
            }
        }
        if (_onGameUpdate != null)
        {
            _onGameUpdate();
        }
    }

    private void LateUpdate()
    {
        if (GamePhase == EGamePhase.Launching)
        {
            return;
        }

        // Pause is computed before the late listeners run, so they see this frame's pause state.
        UpdatePauseState();
        if (_onGameLateUpdate != null)
        {
            _onGameLateUpdate();
        }

        // Loading is recomputed after the late listeners, so stage or agent changes they make
        // count this frame. Pause picks them up next frame.
        UpdateLoadingState();
        Singleton<GameInfo>.Instance.LateUpdate();
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    #endregion

    #region Methods
    public void StartGame()
    {
        // Has no effect while already in GameScene. Otherwise it reads every save file before
        // showing character selection.
        if (GamePhase != EGamePhase.GameScene)
        {
            // 读取存档
            Singleton<SaveDataManager>.Instance.ReadAllSaveFiles();

            // 进入角色选择界面
            Singleton<UIManager>.Instance.ShowUI(EMenuType.SelectCharacterMenu);
        }
    }

    public void StartWithSelectedCharacter()
    {
        // If the HUD exists, the current protagonist's potion and mana changes are wired to it
        // before the switch to GameScene.
        var ui = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
        if (ui)
        {
            Singleton<SaveDataManager>.Instance.CurrProtagData.SetPotionChangeListoner(ui.SetPotionCount);
            Singleton<SaveDataManager>.Instance.CurrProtagData.SetArtifactManaChangeListoner(ui.SetManaAmount);
        }
        // Leaves played time above zero even before Update adds any.
        Singleton<SaveDataManager>.Instance.CurrProtagData.PlayedTime += 0.001f;

        GamePhase = EGamePhase.GameScene;
    }

    public void ContinueGame()
    {
    }

    public void ClearGameForCurrentProtagnist()
    {
        // Logs the protagonist, lets the save manager handle the clear, then shows the end window.
        UnityEngine.Debug.LogFormat("通关主角: {0}", Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum.ToString());
        Singleton<SaveDataManager>.Instance.OnGameClear();

        Singleton<UIManager>.Instance.ShowUI<FinWindow>(EMenuType.FinWindowCtrl);
    }

    public void EnterTimeAttackMode()
    {
    }

    private void OnApplicationQuit()
    {
        QuitGame();
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public void QuitGame()
    {
        if (!Application.isEditor)
        {
            // Outside the editor the player's loop is asked to end after this frame.
            Application.Quit();
        }
    }
    #endregion

    #region Scene Manage
    public void LoadGameScene(string sceneName)
    {
        // Setting IsLoadingScene first recomputes loading and shows the loading screen;
        // OnSceneLoaded clears it. Single mode replaces every loaded scene.
        IsLoadingScene = true;
        SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
    }
    #endregion

    #region Handle Input Commands
    /// <summary>
    /// The UI branch and the game branch are not exclusive. UI commands are forwarded first, then
    /// game commands run only in GameScene while control is not forbidden. ForbidControl is set
    /// whenever UI is being interacted with, so such input normally reaches only the UI. Handled
    /// game commands are marked with Do().
    /// </summary>
    public void HandleInputCommands(InputCommandState inCmdState)
    {
        if (Singleton<UIManager>.Instance.IsInteractingWithAnyUI
            || Singleton<UIManager>.Instance.IsInGameEvent
            || Singleton<UIManager>.Instance.IsShowingVideo
            || Singleton<UIManager>.Instance.IsShowingGameOver)
        {
            Singleton<UIManager>.Instance.HandleInputCommand(inCmdState);
        }

        // 玩主动输入的游戏指令优先级是高于 AI 和 RandomProtagnist 的
        if (GamePhase == EGamePhase.GameScene
            && !ForbidControl)
        {
            switch (inCmdState.InputCommand)
            {
                // Potion, map, pause and interact react only to Press. Interact also needs an
                // interactive hint on screen.
                case EInGameCommand.Agent_UsePotion:
                    if (inCmdState.InputState == EInputState.Press)
                    {
                        Singleton<SaveDataManager>.Instance.CurrProtagData.UsePotion();
                        inCmdState.Do();
                    }
                    break;
                case EInGameCommand.Game_Map:
                    if (inCmdState.InputState == EInputState.Press)
                    {
                        Singleton<UIManager>.Instance.MapShowingFlag = !Singleton<UIManager>.Instance.MapShowingFlag;
                        inCmdState.Do();
                    }
                    break;
                case EInGameCommand.Game_Pause:
                    if (inCmdState.InputState == EInputState.Press)
                    {
                        Singleton<UIManager>.Instance.ShowUI(EMenuType.PausePreMenu_New);
                        inCmdState.Do();
                    }
                    break;
                case EInGameCommand.Agent_Attack_Interact:
                    if (inCmdState.InputState == EInputState.Press &&
                        Singleton<UIManager>.Instance.IsShowingInteractiveHint)
                    {
                        Singleton<UIManager>.Instance.InteracteWithClosestInteraction();
                        inCmdState.Do();
                    }
                    break;
                // The four skill commands go to GameInfo in every input state, and GameInfo
                // decides what to do.
                case EInGameCommand.Game_UseSkill1:
                case EInGameCommand.Game_UseSkill2:
                case EInGameCommand.Game_UseSkill3:
                case EInGameCommand.Game_UseSkill4:
                    Singleton<GameInfo>.Instance.HandleInputCommands(inCmdState);
                    break;
                default:
                    break;

            }
        }
    }
    #endregion

    #region Assets Loading
    /// <summary>
    /// Loads asynchronously from Resources on a coroutine of this component and passes the result
    /// to order. Unity stops the coroutine if this object is destroyed or deactivated first.
    /// </summary>
    public void OrderAsset<T>(string path, Action<T> order) where T : UnityEngine.Object
    {
        StartCoroutine(ProcessAssetOrder<T>(path, order));
    }

    private IEnumerator ProcessAssetOrder<T>(string path, Action<T> order) where T: UnityEngine.Object
    {
        var req = Resources.LoadAsync<T>(path);
        yield return req;
        if (req == null)
        {
            UnityEngine.Debug.LogError(@"Resource can't be found: " + path);
            yield break;
        }

        // The callback gets null when nothing matches the path or the loaded asset is not a T.
        T asset = req.asset as T;
        order(asset);
    }
    #endregion

    #region Settings
    public void OnPlayerAgentValid(bool valid)
    {
        if (valid && ManagerRoot.Instance.CameraCtrl)
        {
            ManagerRoot.Instance.CameraCtrl.Target.MoveFocusOnStageChange();
        }
    }

    public void OnFullScreenVideoPlaying(bool play)
    {
        // BGM pause follows the flag, while sound clips are stopped only when playback starts.
        Singleton<AudioManager>.Instance.PauseBGM(play);

        if(play)
        {
            Singleton<AudioManager>.Instance.StopAllAudioClip();
        }
    }

    public void OnFullScreenModeChanged(bool isFullScreen)
    {
        StartCoroutine(TryChangeCameraViewRange(isFullScreen));
    }

    /// <summary>
    /// Waits one frame at a time until a camera controller exists, then applies the same rect to
    /// the game camera and the UI camera. Full screen computes its rect from the current screen
    /// size before waiting. Windowed uses (0, 0, 1, 1), the whole viewport in normalized units.
    /// </summary>
    private IEnumerator TryChangeCameraViewRange(bool isFullScreen)
    {
        if (isFullScreen)
        {
            var destRect = XUtil.GetCameraValidRectByFullSrceenResolution(Screen.width, Screen.height);

            while (!ManagerRoot.Instance.CameraCtrl)
            {
                yield return null;
            }

            ManagerRoot.Instance.CameraCtrl.Target.SetCameraRect(destRect);
            Singleton<UIManager>.Instance.UICamera.rect = destRect;
        }
        else
        {
            var destRect = new Rect(0, 0, 1, 1);

            while (!ManagerRoot.Instance.CameraCtrl)
            {
                yield return null;
            }

            ManagerRoot.Instance.CameraCtrl.Target.SetCameraRect(destRect);
            Singleton<UIManager>.Instance.UICamera.rect = destRect;
        }
    }
    #endregion

    #region Stage
    public void OnBossSpawn(AIController bossCtrl)
    {
        // In the show callback the camera focuses and zooms on the boss for the hint's duration.
        // Input release and the player's command reset happen at once, without waiting for the
        // callback.
        Singleton<UIManager>.Instance.ShowUI<BossComeOutHint>(EMenuType.BossComeOutHint, (boss, info) =>
            {
                boss.Show();
                Singleton<ManagerRoot>.Instance.CameraCtrl.Target.ForceFocusAt(bossCtrl.CurrentAgent.FocusPos, null, boss.Duration, 4.0f);
                Singleton<ManagerRoot>.Instance.CameraCtrl.Target.ZoomFov(bossCtrl.CurrentAgent.FocusFov, boss.Duration, false);
            });
        Singleton<UserInputManager>.Instance.ForceReleaseAllInputCommand();
        Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.ResetAllCommands();
    }
    #endregion

    #region Scene Loaded Callback
    /// <summary>
    /// Extra sceneLoaded listeners, called before IsLoadingScene is cleared.
    /// </summary>
    private Action<Scene> m_OnLoadedCall;

    public void AddOnSceneLoaded(Action<Scene> loadedCall)
    {
        m_OnLoadedCall -= loadedCall;
        m_OnLoadedCall += loadedCall;
    }
    #endregion

    #region Event Listener Register & Remover

    public void AddUpdateListoner(Action listoner)
    {
        _onGameUpdate -= listoner;
        _onGameUpdate += listoner;
    }

    public void RemoveUpdateListoner(Action listoner)
    {
        _onGameUpdate -= listoner;
    }

    public void AddLateUpdateListoner(Action listoner)
    {
        _onGameLateUpdate -= listoner;
        _onGameLateUpdate += listoner;
    }

    public void RemoveLateUpdateListoner(Action listoner)
    {
        _onGameLateUpdate -= listoner;
    }

    public void AddPauseListoner(Action<bool> listoner)
    {
        _onGamePause -= listoner;
        _onGamePause += listoner;
    }

    public void RemovePauseListoner(Action<bool> listoner)
    {
        _onGamePause -= listoner;
    }

    public void AddForbidControlListoner(Action<bool> listoner)
    {
        _onForbidControl -= listoner;
        _onForbidControl += listoner;
    }

    public void RemoveForbidControlListoner(Action<bool> listoner)
    {
        _onForbidControl -= listoner;
    }

    public void AddEnterGameScenePhaseListoner(Action<bool> listoner)
    {
        _onGameScenePhase -= listoner;
        _onGameScenePhase += listoner;
    }

    public void RemoveEnterGameScenePahseListoner(Action<bool> listoner)
    {
        _onGameScenePhase -= listoner;
    }
    #endregion

    #region CallBacks
    /// <summary>
    /// 磁盘上读加载状态的改变
    /// </summary>
    /// <param name="isLoading"></param>
    private void OnLoadingStateChanged(bool isLoading)
    {
        // Shows or hides the loading screen to match the flag.
        if (isLoading)
        {
            Singleton<UIManager>.Instance.ShowUI(EMenuType.LoadingScreen);
        }
        else
        {
            Singleton<UIManager>.Instance.HideUI(EMenuType.LoadingScreen);
        }
    }
    private void OnGamePaused(bool pause)
    {
        // Held inputs are released before time stops. Then timeScale goes to 0, or back to exactly
        // 1, and clips are paused or resumed before listeners are notified.
        Singleton<UserInputManager>.Instance.ForceReleaseAllInputCommand();
        Time.timeScale = pause ? 0 : 1;

        Singleton<AudioManager>.Instance.PauseAllAudioClip(pause);

        if (_onGamePause != null)
        {
            _onGamePause(pause);
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Runs the registered scene callbacks and then clears IsLoadingScene so loading can end.
        // It reapplies the camera rect for the current full-screen state.
        if (m_OnLoadedCall != null)
        {
            m_OnLoadedCall(scene);
        }

        UnityEngine.Debug.Log(@"OnSceneLoaded: " + scene.name);

        IsLoadingScene = false;

        UnityEngine.Debug.Log(string.Format(@"FullScreen:{0}, Resolution: {1}/{2}({3})", Screen.fullScreen, Screen.width, Screen.height, Screen.currentResolution));
        OnFullScreenModeChanged(Screen.fullScreen);

        var ui = Singleton<UIManager>.Instance.GetUI<ConsoleCtrlInGame>(EMenuType.ConsoleCommand);
        if (ui)
        {
            ui.Log(@"Scene loaded at: " + Time.unscaledTime);
        }
    }

    private void OnPreparedVideo()
    {
        // A prepared video may change the loading condition, so loading is recomputed at once.
        UpdateLoadingState();
    }
    
    private void OnStageReady(bool ready)
    {
        // A ready stage is finished one frame later. An unready one has battle state, FX, audio,
        // the kill hint, interactions, small talk HUDs, floating texts and rewards cleared at
        // once, and a garbage collection one frame later.
        if (ready)
        {
            StartCoroutine(AfterStageReady());
        }
        else
        {
            Singleton<BattleManager2D>.Instance.OnStageReady(false);
            Singleton<FXManager>.Instance.StopAllFx();
            Singleton<AudioManager>.Instance.StopAllAudioClip();

            Singleton<UIManager>.Instance.HideUI(EMenuType.KillBossHint);
            Singleton<UIManager>.Instance.ClearAllRegistedInteration();
            Singleton<UIManager>.Instance.ClearAllSmallTalkHUDs();
            Singleton<UIBattle>.Instance.ClearAllFloatingNumbersAndTexts();

            Singleton<RewardManager>.Instance.ClearAll();

            StartCoroutine(AfterStageNotReady());
        }
    }

    private IEnumerator AfterStageReady()
    {
        // Floating texts are cleared at once, while the battle manager and the camera focus and
        // FOV are updated after a one-frame wait.
        Singleton<UIBattle>.Instance.ClearAllFloatingNumbersAndTexts();
        // 等下一帧load完所有物品后再更新玩家角色
        yield return null;

        Singleton<BattleManager2D>.Instance.OnStageReady(true);
        if (ManagerRoot.Instance.CameraCtrl)
        {
            ManagerRoot.Instance.CameraCtrl.Target.MoveFocusOnStageChange();
            ManagerRoot.Instance.CameraCtrl.Target.ResetFov();
        }
    }

    private IEnumerator AfterStageNotReady()
    {
        yield return null;

        GC.Collect();
    }

    /// <summary>
    /// Passes the battle state on to the stage manager and the UI manager.
    /// </summary>
    private void OnBattleStateChanged(bool inBattle)
    {
        Singleton<StageManager>.Instance.OnBattleStateChanged(inBattle);
        Singleton<UIManager>.Instance.ChangedBattleState(inBattle);
    }
    #endregion

    #region Helper
    /// <summary>
    /// Launching and any phase not listed map to an empty name.
    /// </summary>
    private string GetSceneNameByPhase(EGamePhase phase)
    {
        var sceneName = string.Empty;
        switch (phase)
        {
            case EGamePhase.Launching:
                break;
            case EGamePhase.TitleScreen:
                sceneName = @"TitleScreen";
                break;
            case EGamePhase.GameScene:
                sceneName = @"GameScene";
                break;
        }

        return sceneName;
    }
    #endregion
}
