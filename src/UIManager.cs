/*
 * Owns the game's UI canvas and routes every screen through three channels (menus, windows and
 * HUDs), chosen by where an EMenuType falls between marker values. ShowUI and HideUI only queue a
 * visibility change in the right channel. DoUpdate drains the queues into each channel's state
 * table, and DoLateUpdate then calls Show or Hide on every loaded instance to match it, so a
 * change queued during LateUpdate reaches the screen one frame later. Menus and windows keep a
 * current screen and a back stack, while HUDs are independent; instances arrive through UIPool
 * orders. Each LateUpdate also recomputes HUD hiding, the map, the boss HUD and the closest
 * interaction hint, and input passes from video to windows, menus, the active interaction and
 * HUDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

public class UIManager : ManagerSingleton<UIManager>
{
 /// <summary>
 /// Menus built by ClaimMenu, keyed by the int value of their type; this table is separate from the
 /// channel tables and is not consulted by ShowUI or HideUI.
 /// </summary>
 private Dictionary<int, MenuBase> _menuDict = new Dictionary<int, MenuBase>();
 /// <summary>
 /// Shared by all instances and filled lazily by the two material properties below.
 /// </summary>
 private static Material _uiDefaultMat;
 private static Material _uiGrayScaleMat;
 /// <summary>
 /// Interactables registered for the hint; every LateUpdate scans them for the closest one that can
 /// activate.
 /// </summary>
 private HashSet<IInteractive> _validInteractives = new HashSet<IInteractive>();
 /// <summary>
 /// Small-talk HUDs handed out by UIPool, kept so they can all be recycled together on a
 /// battle-state change.
 /// </summary>
 private HashSet<SmallTalkHUDCtrl> _smallTalkHUDs = new HashSet<SmallTalkHUDCtrl>();
 /// <summary>
 /// Three independent channels; IsMenu, IsWindow and IsHUD decide which one a given EMenuType goes
 /// to.
 /// </summary>
 private UIManager.UIChannel _menuChannel = new UIManager.UIChannel(EUIType.Menu);
 private UIManager.UIChannel _windowChannel = new UIManager.UIChannel(EUIType.Window);
 private UIManager.HUDChannel _hudChannel = new UIManager.HUDChannel(EUIType.HUD);
 private GameObject _bgRoot;
 private GameObject _hudRoot;
 private GameObject _floatTextRoot;
 private GameObject _menuRoot;
 private GameObject _windowRoot;
 private GameObject _loadingRoot;
 private GameObject _unhideHUD;
 private bool _showBossHUD;
 /// <summary>
 /// Recomputed from scratch every LateUpdate; null when no registered interactable can activate.
 /// </summary>
 private IInteractive _closestInteration;
 /// <summary>
 /// Backing field only; write through _currIntercation so that state-change listeners are notified.
 /// </summary>
 private IInteractive m_currIntercation;
 /// <summary>
 /// The resource is cloned with Instantiate, so changes made to the returned material do not touch
 /// the loaded asset; the Unity null test also rebuilds the copy if it has been destroyed.
 /// </summary>
 public static Material UIDefaultMaterial
 {
  get
  {
   if (!_uiDefaultMat)
   {
    UIManager._uiDefaultMat = (Material)UnityEngine.Object.Instantiate(Resources.Load<Material>("Materials/UIDefault"));
   }
   return UIManager._uiDefaultMat;
  }
 }
 public static Material UIGrayScaleMaterial
 {
  get
  {
   if (!_uiGrayScaleMat)
   {
    UIManager._uiGrayScaleMat = (Material)UnityEngine.Object.Instantiate(Resources.Load<Material>("Materials/UIGrayScale"));
   }
   return UIManager._uiGrayScaleMat;
  }
 }
 public int CurrentShopId = -1;
 public Camera UICamera
 {
  get;
  private set;
 }
 public PostProcessingBehaviour PostProcessing
 {
  get;
  private set;
 }
 /// <summary>
 /// Reads as false, and ignores writes, when the UI camera has no PostProcessingBehaviour or that
 /// behaviour has no profile.
 /// </summary>
 public bool EnableUIBloom
 {
  get
  {
   return this.PostProcessing && this.PostProcessing.profile && this.PostProcessing.profile.bloom.enabled;
  }
  set
  {
   if (this.PostProcessing && this.PostProcessing.profile)
   {
    this.PostProcessing.profile.bloom.enabled = value;
   }
  }
 }
 public InputSystem UIInputSystem
 {
  get;
  private set;
 }
 public AudioSystem UIAudioSystem
 {
  get;
  private set;
 }
 public InputCommandSystem UIInputCommand
 {
  get;
  private set;
 }
 public MultipleLanguageSystem UIMultipleLanguage
 {
  get;
  private set;
 }
 public StandaloneInputProxy UIStandaloneInputProxy
 {
  get;
  private set;
 }
 public UnityEngine.EventSystems.EventSystem UIEventSystem
 {
  get;
  private set;
 }
 /// <summary>
 /// Depends on UIEventSystem, which is found in InitExecute; reading or writing before then throws.
 /// Writes happen only when the value actually changes.
 /// </summary>
 public bool CanNavigateMenu
 {
  get
  {
   return this.UIEventSystem.sendNavigationEvents;
  }
  set
  {
   if (this.UIEventSystem.sendNavigationEvents != value)
   {
    this.UIEventSystem.sendNavigationEvents = value;
   }
  }
 }
 public Canvas UICanvas
 {
  get;
  private set;
 }
 public UnityEngine.UI.CanvasScaler UICanvasScaler
 {
  get;
  private set;
 }
 /// <summary>
 /// Each layer root is built on first read as an empty object with a full-stretch RectTransform,
 /// and InitExecute parents all of them under the canvas. If a root is destroyed, the Unity null
 /// test makes the next read build a fresh one, which is not parented here.
 /// </summary>
 public GameObject BGRoot
 {
  get
  {
   if (!this._bgRoot)
   {
    this._bgRoot = new GameObject("BGRoot");
    UIManager.AddFullRectTransform(this._bgRoot);
   }
   return this._bgRoot;
  }
 }
 public GameObject HUDRoot
 {
  get
  {
   if (!this._hudRoot)
   {
    this._hudRoot = new GameObject("HUDRoot");
    UIManager.AddFullRectTransform(this._hudRoot);
   }
   return this._hudRoot;
  }
 }
 public GameObject FloatingTextRoot
 {
  get
  {
   if (!this._floatTextRoot)
   {
    this._floatTextRoot = new GameObject("FloatingTextRoot");
    UIManager.AddFullRectTransform(this._floatTextRoot);
   }
   return this._floatTextRoot;
  }
 }
 public GameObject MenuRoot
 {
  get
  {
   if (!this._menuRoot)
   {
    this._menuRoot = new GameObject("MenuRoot");
    UIManager.AddFullRectTransform(this._menuRoot);
   }
   return this._menuRoot;
  }
 }
 public GameObject WindowRoot
 {
  get
  {
   if (!this._windowRoot)
   {
    this._windowRoot = new GameObject("WindowRoot");
    UIManager.AddFullRectTransform(this._windowRoot);
   }
   return this._windowRoot;
  }
 }
 public GameObject LoadingRoot
 {
  get
  {
   if (!this._loadingRoot)
   {
    this._loadingRoot = new GameObject("LoadingRoot");
    UIManager.AddFullRectTransform(this._loadingRoot);
   }
   return this._loadingRoot;
  }
 }
 public GameObject UnhideHUD
 {
  get
  {
   if (!this._unhideHUD)
   {
    this._unhideHUD = new GameObject("UnhideHUDRoot");
    UIManager.AddFullRectTransform(this._unhideHUD);
   }
   return this._unhideHUD;
  }
 }
 /// <summary>
 /// Anchors at (0,0) and (1,1) with zero offsets make the rect fill its parent exactly, with the
 /// pivot at the centre. A null or destroyed object is ignored.
 /// </summary>
 private static void AddFullRectTransform(GameObject obj)
 {
  if (obj)
  {
   RectTransform rectTransform = obj.AddComponent<RectTransform>();
   rectTransform.offsetMin = Vector2.zero;
   rectTransform.offsetMax = Vector2.zero;
   rectTransform.anchorMin = Vector2.zero;
   rectTransform.anchorMax = Vector2.one;
   rectTransform.pivot = Vector2.one * 0.5f;
  }
 }
 /// <summary>
 /// True while any menu or window is current or applied visible, or while the map HUD instance
 /// reports itself showing.
 /// </summary>
 public bool IsInteractingWithAnyUI
 {
  get
  {
   return this.IsAnyShowinngMenuOrWindow() || this.IsShowingMap;
  }
 }
 /// <summary>
 /// True from the moment an interaction is activated until OnInteractionFinished or
 /// ClearAllRegistedInteration resets it.
 /// </summary>
 public bool IsInGameEvent
 {
  get
  {
   return this._currIntercation != null;
  }
 }
 /// <summary>
 /// Only interactions that set HidingHUD count here; this feeds the HideHUD condition in
 /// UpdateHUDShowingState.
 /// </summary>
 public bool IsHidingHUDByGameEvent
 {
  get
  {
   return this._currIntercation != null && this._currIntercation.HidingHUD;
  }
 }
 /// <summary>
 /// These checks ask the instance through IsShowingUI, so they read false until the screen has been
 /// loaded and can trail a queued change by a frame.
 /// </summary>
 public bool IsShowingConsoleCommand
 {
  get
  {
   return this.IsShowingUI(EMenuType.ConsoleCommand);
  }
 }
 public bool IsShowingDialog
 {
  get
  {
   return this.IsShowingUI(EMenuType.DialogWindow);
  }
 }
 public bool IsShowingInteractiveHint
 {
  get
  {
   return this.IsShowingUI(EMenuType.InteractionHUD);
  }
 }
 public bool IsShowingMap
 {
  get
  {
   return this.IsShowingUI(EMenuType.MapHUD);
  }
 }
 public bool IsShowingVideo
 {
  get
  {
   return this.IsShowingUI(EMenuType.VideoPlayWindow);
  }
 }
 public bool IsShowingGameOver
 {
  get
  {
   return this.IsShowingUI(EMenuType.GameOverWindow);
  }
 }
 /// <summary>
 /// Only an actual change calls ShowUI or HideUI. UpdateHUDShowingState writes this every
 /// LateUpdate from settings, control state and HasBossAgent.
 /// </summary>
 public bool ShowingBossHUD
 {
  get
  {
   return this._showBossHUD;
  }
  set
  {
   if (this._showBossHUD != value)
   {
    this._showBossHUD = value;
    if (this._showBossHUD)
    {
     this.ShowUI(EMenuType.BossHUD);
    }
    else
    {
     this.HideUI(EMenuType.BossHUD);
    }
   }
  }
 }
 /// <summary>
 /// Listeners receive true when an interaction starts and false when it is cleared. Writing the
 /// same value is silent, but replacing one interaction with another reports true again.
 /// </summary>
 private IInteractive _currIntercation
 {
  get
  {
   return this.m_currIntercation;
  }
  set
  {
   if (this.m_currIntercation != value)
   {
    this.m_currIntercation = value;
    if (this._onChangeGameEventState != null)
    {
     this._onChangeGameEventState(this.m_currIntercation != null);
    }
   }
  }
 }
 /// <summary>
 /// Toggles the whole HUD and floating-text roots instead of each HUD, so the channel state
 /// survives and HUDs come back as they were. UpdateHUDShowingState recomputes this every
 /// LateUpdate, so a write from elsewhere lasts only until then.
 /// </summary>
 public bool HideHUD
 {
  get
  {
   return this._hideHUD;
  }
  set
  {
   if (this._hideHUD != value)
   {
    this._hideHUD = value;
    if (this._hideHUD)
    {
     this.HideAllHUD();
    }
    else
    {
     this.ShowAllHUD();
    }
   }
  }
 }
 /// <summary>
 /// Controls the separate UnhideHUD root, whose hiding conditions are set in
 /// UpdateUnhideHUDShowingState and form a shorter list than those for HideHUD.
 /// </summary>
 public bool HideUnhideHUD
 {
  get
  {
   return this._hideUnhideHUD;
  }
  set
  {
   if (this._hideUnhideHUD != value)
   {
    this._hideUnhideHUD = value;
    this.UnhideHUD.SetActive(!this._hideUnhideHUD);
   }
  }
 }
 /// <summary>
 /// Removing before adding means a delegate is never subscribed twice, so calling this repeatedly
 /// still gives one callback per change.
 /// </summary>
 public void AddGameEventStateChangeListoner(Action<bool> act)
 {
  this._onChangeGameEventState -= act;
  this._onChangeGameEventState += act;
 }
 public void RemoveGameEventStateChangeListoner(Action<bool> act)
 {
  this._onChangeGameEventState -= act;
 }
 private Action<bool> _onChangeGameEventState;
 /// <summary>
 /// Set from outside; it is ORed into both the HideHUD and the HideUnhideHUD checks on every
 /// LateUpdate.
 /// </summary>
 public bool ConsoleHidingHUD;
 private bool _hideHUD;
 private bool _hideUnhideHUD;
 private bool m_IsLoadingScene;
 private bool m_MapShowingFlag;
 /// <summary>
 /// Returns 0 while the demo timer HUD has not been loaded.
 /// </summary>
 public float GetDemoTime()
 {
  float result = 0f;
  DemoTimerCtrl ui = Singleton<UIManager>.Instance.GetUI<DemoTimerCtrl>(EMenuType.DemoTimerHUD);
  if (ui)
  {
   result = ui.RunTime;
  }
  return result;
 }
 public void ShowTimer()
 {
  Singleton<UIManager>.Instance.ShowUI(EMenuType.DemoTimerHUD);
 }
 public void HideTimer()
 {
  Singleton<UIManager>.Instance.HideUI(EMenuType.DemoTimerHUD);
 }
 /// <summary>
 /// Start, Stop and Clear do nothing until the timer HUD instance exists, and ShowTimer alone does
 /// not create it synchronously.
 /// </summary>
 public void StartTimer()
 {
  DemoTimerCtrl ui = Singleton<UIManager>.Instance.GetUI<DemoTimerCtrl>(EMenuType.DemoTimerHUD);
  if (ui)
  {
   ui.Play();
  }
 }
 public void StopTimer()
 {
  DemoTimerCtrl ui = Singleton<UIManager>.Instance.GetUI<DemoTimerCtrl>(EMenuType.DemoTimerHUD);
  if (ui)
  {
   ui.Stop();
  }
 }
 public void ClearTimer()
 {
  DemoTimerCtrl ui = Singleton<UIManager>.Instance.GetUI<DemoTimerCtrl>(EMenuType.DemoTimerHUD);
  if (ui)
  {
   ui.Clear();
  }
 }
 /// <summary>
 /// Skipped in a multi-world save outside instance mode and whenever IsTAMode is set. The arguments
 /// are captured by the callback, so they apply whenever the pooled HUD arrives.
 /// </summary>
 public void PresentTeaching(int titleId, int conentId, float duration, int type)
 {
  if ((!Singleton<GameInfo>.Instance.IsInstanceMode && XUtil.IsSaveMultiWorld()) || Singleton<GameInfo>.Instance.IsTAMode)
  {
   return;
  }
  this.ShowUI<TeachingHUDCtrl>(EMenuType.TeachingHUD, delegate(TeachingHUDCtrl teaching, OrderInfo info)
  {
   if (teaching)
   {
    teaching.Refresh(titleId, conentId, duration, type);
   }
  });
 }
 /// <summary>
 /// Going through ShowUI also makes the dialog the current screen of its channel, pushing any
 /// earlier current screen onto the back stack.
 /// </summary>
 public void PresentDialog(int name, int content, bool canSkip)
 {
  this.ShowUI<DialogWindowCtrl>(EMenuType.DialogWindow, delegate(DialogWindowCtrl dialog, OrderInfo info)
  {
   if (dialog)
   {
    dialog.PresentDialog(name, content, canSkip);
   }
  });
 }
 /// <summary>
 /// Because this also calls ShowUI, it queues the dialog as shown even if it was hidden.
 /// </summary>
 public void CompleteDialogInmediatly()
 {
  this.ShowUI<DialogWindowCtrl>(EMenuType.DialogWindow, delegate(DialogWindowCtrl dialog, OrderInfo info)
  {
   if (dialog)
   {
    dialog.CompleteInmediatly();
   }
  });
 }
 public void HideDialogWindow()
 {
  this.HideUI(EMenuType.DialogWindow);
 }
 /// <summary>
 /// False when the dialog window has not been loaded.
 /// </summary>
 public bool IsCurrentDialogCompleted()
 {
  DialogWindowCtrl ui = this.GetUI<DialogWindowCtrl>(EMenuType.DialogWindow);
  return ui && ui.IsCompleted;
 }
 /// <summary>
 /// Under the same skip conditions as PresentTeaching, hideAct runs at once, so a caller that waits
 /// for the tutorial to close still continues.
 /// </summary>
 public void ShowTutorial(int titleMLId, string VideoName, string imageName, int descriptionMLId, Action hideAct = null)
 {
  if ((!Singleton<GameInfo>.Instance.IsInstanceMode && XUtil.IsSaveMultiWorld()) || Singleton<GameInfo>.Instance.IsTAMode)
  {
   if (hideAct != null)
   {
    hideAct();
   }
   return;
  }
  this.ShowUI<TutorialWindowCtrl>(EMenuType.TutorialWindowCtrl, delegate(TutorialWindowCtrl TutorialWindow, OrderInfo info)
  {
   if (TutorialWindow)
   {
    TutorialWindow.SetupContent(titleMLId, VideoName, imageName, descriptionMLId);
    TutorialWindow.AddHideAct(hideAct);
   }
  });
 }
 /// <summary>
 /// ClearMenuAndWindow also clears the current mission in GameInfo. The MapShowingFlag reset is
 /// ignored during battle because of that property's guard.
 /// </summary>
 public void WhenLoadPage()
 {
  this.ClearMenuAndWindow();
  this.HideUI(EMenuType.InstanceHUD);
  this.HideUI(EMenuType.TeachingHUD);
  this.HideUI(EMenuType.FinishMissionHUD);
  this.MapShowingFlag = false;
  BlackCoverCtrl blackCoverCtrl = this.GetUI<BlackCoverCtrl>(EMenuType.BlackCoverCtrl);
  if (blackCoverCtrl)
  {
   blackCoverCtrl.ForceFadeIn();
  }
 }
 /// <summary>
 /// Written every LateUpdate from GM.IsLoading. Only the edges run WhenLoading or WhenNotLoading,
 /// so the scene HUD is hidden once when a load starts and shown once when it ends.
 /// </summary>
 private bool IsLoadingScene
 {
  get
  {
   return this.m_IsLoadingScene;
  }
  set
  {
   if (this.m_IsLoadingScene != value)
   {
    this.m_IsLoadingScene = value;
    if (this.m_IsLoadingScene)
    {
     this.WhenLoading();
    }
    else
    {
     this.WhenNotLoading();
    }
   }
  }
 }
 private void WhenNotLoading()
 {
  this.ShowUI(EMenuType.SceneHUD);
 }
 /// <summary>
 /// Windows are cleared on a load but menus are kept.
 /// </summary>
 private void WhenLoading()
 {
  this.ClearWindows();
  this.HideUI(EMenuType.SceneHUD);
  this.HideUI(EMenuType.InstanceExerciseHUD);
  this.HideUI(EMenuType.TeachingComboHUD);
  this.HideUI(EMenuType.TeachingComboHUD_XHX);
 }
 public bool IsHUD(EMenuType uiType)
 {
  // Type ranges are set by marker values: HUDs lie between FlagHUD and FlagMenu, menus between
  // FlagMenu and FlagWindow, and windows above FlagWindow. The markers themselves belong to no channel.
  return uiType > EMenuType.FlagHUD && uiType < EMenuType.FlagMenu;
 }
 public bool IsMenu(EMenuType uiType)
 {
  return uiType > EMenuType.FlagMenu && uiType < EMenuType.FlagWindow;
 }
 private bool IsWindow(EMenuType uiType)
 {
  return uiType > EMenuType.FlagWindow;
 }
 /// <summary>
 /// Called from DoUpdate; drains each channel's queued changes into its state table.
 /// </summary>
 private void UpdateChannels()
 {
  this._menuChannel.Update();
  this._windowChannel.Update();
  this._hudChannel.Update();
 }
 /// <summary>
 /// Pushes the state drained in DoUpdate onto the instances. Changes queued earlier in the same
 /// DoLateUpdate have not been drained yet and appear next frame.
 /// </summary>
 private void LateUpdateChannels()
 {
  this._menuChannel.LateUpdate();
  this._windowChannel.LateUpdate();
  this._hudChannel.LateUpdate();
 }
 public void SendCommandToUI(InputCommandState inCmdState)
 {
  this._windowChannel.SendCommand(inCmdState);
  // A window is modal: while one shows (until its hide is applied), the menu under it takes no
  // commands, so the second command of a key (Cancel and Escape) cannot close the menu too.
  if (!this._windowChannel.IsAnyShowing)
  {
   this._menuChannel.SendCommand(inCmdState);
  }
 }
 /// <summary>
 /// True as soon as a menu becomes current, which can be before the menu is actually drawn.
 /// </summary>
 public bool IsAnyShowingMenu()
 {
  return this._menuChannel.IsAnyShowing;
 }
 /// <summary>
 /// The window half follows applied state, while the menu half follows the current screen; see
 /// UIChannel.IsAnyShowing.
 /// </summary>
 public bool IsAnyShowinngMenuOrWindow()
 {
  return this._windowChannel.IsAnyShowing || this._menuChannel.IsAnyShowing;
 }
 /// <summary>
 /// Types outside all three ranges, including the marker values, do nothing and never run the
 /// callback. The callback receives null when the instance is not a T.
 /// </summary>
 public void ShowUI<T>(EMenuType uiType, Action<T, OrderInfo> order = null) where T : UIBase
 {
  if (this.IsMenu(uiType))
  {
   this._menuChannel.ShowUI<T>(uiType, order);
   return;
  }
  if (this.IsWindow(uiType))
  {
   this._windowChannel.ShowUI<T>(uiType, order);
   return;
  }
  if (this.IsHUD(uiType))
  {
   this._hudChannel.ShowUI<T>(uiType, order);
  }
 }
 public void ShowUI(EMenuType uiType)
 {
  this.ShowUI<UIBase>(uiType, null);
 }
 /// <summary>
 /// For a menu or window this is a back step: hiding the current screen brings back the one shown
 /// before it in the same channel.
 /// </summary>
 public void HideUI(EMenuType uiType)
 {
  if (this.IsHUD(uiType))
  {
   this._hudChannel.Hide(uiType);
   return;
  }
  this.BackToPrevUI(uiType);
 }
 /// <summary>
 /// HUD types fall through and are ignored here; HideUI handles them.
 /// </summary>
 public void BackToPrevUI(EMenuType uiType)
 {
  if (this.IsMenu(uiType))
  {
   this._menuChannel.BackToPrevUI(uiType);
   return;
  }
  if (this.IsWindow(uiType))
  {
   this._windowChannel.BackToPrevUI(uiType);
  }
 }
 /// <summary>
 /// Asks the instance itself rather than channel state, so this is false until the screen has been
 /// loaded.
 /// </summary>
 public bool IsShowingUI(EMenuType uiType)
 {
  UIBase uI = this.GetUI<UIBase>(uiType);
  return uI != null && uI.IsShowing;
 }
 /// <summary>
 /// Unlike IsShowingUI, this also considers changes that are queued but not yet applied.
 /// </summary>
 public bool GetUIVisibleMark(EMenuType uiType)
 {
  bool result = false;
  if (this.IsMenu(uiType))
  {
   result = this._menuChannel.GetUIVisibleMark(uiType);
  }
  else if (this.IsWindow(uiType))
  {
   result = this._windowChannel.GetUIVisibleMark(uiType);
  }
  else if (this.IsHUD(uiType))
  {
   result = this._hudChannel.GetUIVisibleMark(uiType);
  }
  return result;
 }
 /// <summary>
 /// Returns null when the type is outside every range, has not been loaded yet, or is not a T.
 /// </summary>
 public T GetUI<T>(EMenuType uiType) where T : UIBase
 {
  UIBase uIBase = null;
  if (this.IsMenu(uiType))
  {
   uIBase = this._menuChannel.GetUI(uiType);
  }
  else if (this.IsWindow(uiType))
  {
   uIBase = this._windowChannel.GetUI(uiType);
  }
  else if (this.IsHUD(uiType))
  {
   uIBase = this._hudChannel.GetUI(uiType);
  }
  T result = uIBase as T;
  return result;
 }
 public void ClearMenuAndWindow()
 {
  Singleton<GameInfo>.Instance.ClearMission();
  this.ClearMenus();
  this.ClearWindows();
 }
 private void ClearWindows()
 {
  this._windowChannel.Clear();
 }
 private void ClearMenus()
 {
  this._menuChannel.Clear();
 }
 /// <summary>
 /// Types outside the three ranges are ignored.
 /// </summary>
 private void PreloadUI(EMenuType uiType)
 {
  if (this.IsMenu(uiType))
  {
   this._menuChannel.PreloadUI(uiType);
  }
  else if (this.IsWindow(uiType))
  {
   this._windowChannel.PreloadUI(uiType);
  }
  else if (this.IsHUD(uiType))
  {
   this._hudChannel.PreloadUI(uiType);
  }
 }
 /// <summary>
 /// The GM is told at once, possibly before the pooled window arrives and starts playing.
 /// </summary>
 public void PlayVideo(int subtitleId)
 {
  this.ShowUI<VideoPlayWindow>(EMenuType.VideoPlayWindow, delegate(VideoPlayWindow video, OrderInfo info)
  {
   if (video)
   {
    video.Play(subtitleId);
   }
  });
  Singleton<ManagerRoot>.Instance.GM.OnFullScreenVideoPlaying(true);
 }
 /// <summary>
 /// The queued hide would take effect only in a later LateUpdate; calling Hide directly closes the
 /// video now.
 /// </summary>
 public void StopVideo()
 {
  this.HideUI(EMenuType.VideoPlayWindow);
  VideoPlayWindow ui = this.GetUI<VideoPlayWindow>(EMenuType.VideoPlayWindow);
  if (ui)
  {
   ui.Hide();
  }
 }
 /// <summary>
 /// Writes made during battle are dropped, not deferred, so a change requested in battle has to be
 /// made again afterwards.
 /// </summary>
 public bool MapShowingFlag
 {
  get
  {
   return this.m_MapShowingFlag;
  }
  set
  {
   if (this.m_MapShowingFlag != value && !Singleton<BattleManager2D>.Instance.IsInBattle)
   {
    this.m_MapShowingFlag = value;
   }
  }
 }
 /// <summary>
 /// Example: flag on, not in battle, HUD visible, normal mode and map not showing leads to ShowUI.
 /// Outside normal mode a map that is already showing is left alone, while battle, hidden HUD or a
 /// cleared flag hide it in any mode.
 /// </summary>
 private void UpdateMapState()
 {
  bool flag = Singleton<BattleManager2D>.Instance.IsInBattle || this.HideHUD || !this.MapShowingFlag;
  bool flag2 = this.IsShowingUI(EMenuType.MapHUD);
  if (flag)
  {
   if (flag2)
   {
    this.HideUI(EMenuType.MapHUD);
   }
  }
  else if (!flag2 && Singleton<GameInfo>.Instance.IsNormalMode)
  {
   this.ShowUI(EMenuType.MapHUD);
  }
 }
 /// <summary>
 /// The argument is not read; every battle-state change, in either direction, recycles all
 /// small-talk HUDs.
 /// </summary>
 public void ChangedBattleState(bool inBattle)
 {
  this.ClearAllSmallTalkHUDs();
 }
 /// <summary>
 /// Activating the roots does not change channel state; HUDs under them show again exactly as their
 /// channels left them.
 /// </summary>
 private void ShowAllHUD()
 {
  this.HUDRoot.SetActive(true);
  this.FloatingTextRoot.SetActive(true);
 }
 private void HideAllHUD()
 {
  this.HUDRoot.SetActive(false);
  this.FloatingTextRoot.SetActive(false);
 }
 /// <summary>
 /// Values sent before the protagonist HUD has loaded are dropped.
 /// </summary>
 public void SetPlayerHUDValue(ECharPropType propType, ECharPropPart propPart, float value)
 {
  ProtagnistHUDCtrl protagnistHUDCtrl = this.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
  if (protagnistHUDCtrl)
  {
   protagnistHUDCtrl.HUDHandler(propType, propPart, value);
  }
 }
 /// <summary>
 /// Giving the boss HUD an agent makes HasBossAgent true, so the next UpdateHUDShowingState can
 /// show it if settings allow.
 /// </summary>
 public void SetAgentForBossHUD(BaseAgent bossAgent, int bossName = 0)
 {
  BossHUDCtrl bossHUDCtrl = this.GetUI<BossHUDCtrl>(EMenuType.BossHUD);
  if (bossHUDCtrl)
  {
   bossHUDCtrl.SetupAgent(bossAgent, bossName);
  }
 }
 /// <summary>
 /// Instantiates the canvas prefab, picks its systems out by child path, and keeps it across scene
 /// loads. A missing child throws here rather than failing later.
 /// </summary>
 protected override bool InitExecute()
 {
  base.IsUpdating = true;
  GameObject gameObject = ResourceUtil.InstantiateUIObj("Prefabs/UI/CanvasObjs");
  this.UIInputSystem = gameObject.transform.FindComponentAtPath<InputSystem>("InputSystem");
  this.UIEventSystem = gameObject.transform.Find("EventSystem").GetComponent<UnityEngine.EventSystems.EventSystem>();
  this.UIStandaloneInputProxy = gameObject.transform.FindComponentAtPath<StandaloneInputProxy>("EventSystem");
  this.UIMultipleLanguage = gameObject.transform.FindComponentAtPath<MultipleLanguageSystem>("EventSystem");
  this.UIInputCommand = gameObject.transform.FindComponentAtPath<InputCommandSystem>("InputSystem");
  this.UIAudioSystem = gameObject.transform.FindComponentAtPath<AudioSystem>("OtherSystem");
  this.UICamera = gameObject.transform.Find("UICamera").GetComponent<Camera>();
  this.PostProcessing = this.UICamera.GetComponent<PostProcessingBehaviour>();
  this.UICanvas = gameObject.transform.Find("Canvas").GetComponent<Canvas>();
  this.UICanvasScaler = gameObject.transform.Find("Canvas").GetComponent<UnityEngine.UI.CanvasScaler>();
  UnityEngine.Object.DontDestroyOnLoad(gameObject);
  // Siblings under a canvas draw in order, so this sequence puts backgrounds at the bottom and the
  // loading layer over everything. Passing false keeps each root's full-stretch local layout.
  this.BGRoot.transform.SetParent(this.UICanvas.transform, false);
  this.HUDRoot.transform.SetParent(this.UICanvas.transform, false);
  this.UnhideHUD.transform.SetParent(this.UICanvas.transform, false);
  this.FloatingTextRoot.transform.SetParent(this.UICanvas.transform, false);
  this.MenuRoot.transform.SetParent(this.UICanvas.transform, false);
  this.WindowRoot.transform.SetParent(this.UICanvas.transform, false);
  this.LoadingRoot.transform.SetParent(this.UICanvas.transform, false);
  // The CameraRenderTexture child, if present, is switched off when the release config's
  // Optimization flag is off.
  if (!XUtil.GetRealseCfg().Optimization)
  {
   Transform transform = gameObject.transform.Find("Canvas/CameraRenderTexture");
   if (transform)
   {
    transform.gameObject.SetActive(false);
   }
  }
  return true;
 }
 /// <summary>
 /// Needs InitExecute to have run first, since showing and preloading parent instances under the
 /// layer roots.
 /// </summary>
 public void AfterInitExecute()
 {
  // Showing the boss HUD here gets its instance ordered; HasBossAgent needs that instance, so
  // without this step ShowingBossHUD could never become true.
  this.ShowingBossHUD = true;
  this.ShowUI(EMenuType.ProtagnistHUD);
  this.ShowUI(EMenuType.SoulPointHUD);
  this.ShowUI(EMenuType.BlackCoverCtrl);
  this.ShowUI(EMenuType.StoryScrollHUD);
  this.ShowUI(EMenuType.PlayFxHUD);
  // The hint is shown and at once queued hidden, which loads it without ever drawing it. If the
  // instance already exists, both changes are queued in order and the last one, hidden, wins.
  this.ShowUI<BossComeOutHint>(EMenuType.BossComeOutHint, delegate(BossComeOutHint boss, OrderInfo info)
  {
   this.HideUI(EMenuType.BossComeOutHint);
  });
  this.ShowUI(EMenuType.BloodLossHint);
  Singleton<UIBattle>.Instance.Init();
  // The two interaction tip windows are always preloaded; the full list is skipped in simulation
  // mode.
  this.PreloadUIs_Before();
  if (!SimpleABManager.Instance.SimulationMode)
  {
   this.PreloadUIs();
  }
  BlackCoverCtrl blackCoverCtrl = this.GetUI<BlackCoverCtrl>(EMenuType.BlackCoverCtrl);
  if (blackCoverCtrl)
  {
   blackCoverCtrl.ForceFadeOut();
  }
 }
 private void PreloadUIs_Before()
 {
  this.PreloadUI(EMenuType.IntercationUseTipWindow);
  this.PreloadUI(EMenuType.IntercationSynthesisTipWindow);
 }
 private void PreloadUIs()
 {
  this.PreloadUI(EMenuType.LoadingScreen);
  this.PreloadUI(EMenuType.SelectCharacterMenu);
  this.PreloadUI(EMenuType.DialogWindow);
  this.PreloadUI(EMenuType.FaneMenu);
  this.PreloadUI(EMenuType.FaneBrokenMenu);
  this.PreloadUI(EMenuType.RoleLevelUpMenu);
  this.PreloadUI(EMenuType.MapHUD);
  this.PreloadUI(EMenuType.PausePreMenu_New);
  this.PreloadUI(EMenuType.RoleMapMenu);
  this.PreloadUI(EMenuType.RoleInstanceMenu);
  this.PreloadUI(EMenuType.InstanceRewardMenu);
  this.PreloadUI(EMenuType.TutorialsMenu);
  this.PreloadUI(EMenuType.PauseRoleMenu);
  this.PreloadUI(EMenuType.PauseMissionMenu);
  this.PreloadUI(EMenuType.PauseInventoryMenu_new);
  this.PreloadUI(EMenuType.PauseOptionMenu);
  this.PreloadUI(EMenuType.PauseAchievementMenu);
  this.PreloadUI(EMenuType.ShowMessageWindow);
  this.PreloadUI(EMenuType.TutorialWindowCtrl);
  this.PreloadUI(EMenuType.ChangeMissionWindow);
  this.PreloadUI(EMenuType.OptionGameMenu);
  this.PreloadUI(EMenuType.OptionControlMenu);
  this.PreloadUI(EMenuType.OptionVideoMenu);
  this.PreloadUI(EMenuType.OptionAudioMenu);
  this.PreloadUI(EMenuType.OptionLanguageMenu);
  this.PreloadUI(EMenuType.IntercationTipWindow);
  this.PreloadUI(EMenuType.IntercationBookWindow);
  this.PreloadUI(EMenuType.UnlockLevelWindow);
  this.PreloadUI(EMenuType.ArtifactSkillWindow);
  this.PreloadUI(EMenuType.InteractionHUD);
  this.PreloadUI(EMenuType.KillBossHint);
  this.PreloadUI(EMenuType.ModalWindow);
  this.PreloadUI(EMenuType.GameOverWindow);
  this.PreloadUI(EMenuType.FilmCoverWindow);
  this.PreloadUI(EMenuType.BloodLossHint);
  this.PreloadUI(EMenuType.StoryListHUD);
  this.PreloadUI(EMenuType.TeachingHUD);
  this.PreloadUI(EMenuType.SceneHUD);
  this.PreloadUI(EMenuType.BattleStyleRewardHUD);
  this.PreloadUI(EMenuType.FinWindowCtrl);
 }
 /// <summary>
 /// Queued changes are drained here, before DoLateUpdate applies them to instances.
 /// </summary>
 public override void DoUpdate()
 {
  this.UpdateChannels();
  Singleton<UIPool>.Instance.Update();
 }
 /// <summary>
 /// HUD hiding is computed first so the map and the interaction hint use this frame's HideHUD; the
 /// channels apply state after all of these checks.
 /// </summary>
 public override void DoLateUpdate()
 {
  this.UpdateHUDShowingState();
  this.UpdateUnhideHUDShowingState();
  this.UpdateMouseState();
  this.UpdateClosestInteractionHUD();
  this.UpdateMapState();
  this.LateUpdateChannels();
  Singleton<UIBattle>.Instance.LateUpdate();
 }
 /// <summary>
 /// Only fades the black cover out; other UI state is left as it is.
 /// </summary>
 public void ResetWhenGameEnterTitleScreen()
 {
  BlackCoverCtrl blackCoverCtrl = this.GetUI<BlackCoverCtrl>(EMenuType.BlackCoverCtrl);
  if (blackCoverCtrl)
  {
   blackCoverCtrl.ForceFadeOut();
  }
 }
 /// <summary>
 /// Input goes to the video first, then to windows and menus, then to the active interaction, then
 /// to HUDs.
 /// </summary>
 public void HandleInputCommand(InputCommandState inCmdState)
 {
  this.SendInputCommandToLoading(inCmdState);
  this.SendCommandToUI(inCmdState);
  if (this._currIntercation != null)
  {
   this._currIntercation.HandleInputCommand(inCmdState);
  }
  this.SendInputCommandToHUD(inCmdState);
 }
 /// <summary>
 /// The map and game-over screens receive commands here only while their instances report showing.
 /// </summary>
 private void SendInputCommandToHUD(InputCommandState inCmdState)
 {
  MapHUDCtrl mapHUDCtrl = this.GetUI<MapHUDCtrl>(EMenuType.MapHUD);
  if (mapHUDCtrl && mapHUDCtrl.IsShowing)
  {
   mapHUDCtrl.HandleInputCommand(inCmdState);
  }
  GameOverWindowCtrl gameOverWindowCtrl = this.GetUI<GameOverWindowCtrl>(EMenuType.GameOverWindow);
  if (gameOverWindowCtrl && gameOverWindowCtrl.IsShowing)
  {
   gameOverWindowCtrl.HandleInputCommand(inCmdState);
  }
 }
 /// <summary>
 /// Feeds the video window only, and runs before any other receiver in HandleInputCommand.
 /// </summary>
 private void SendInputCommandToLoading(InputCommandState inCmdState)
 {
  VideoPlayWindow ui = this.GetUI<VideoPlayWindow>(EMenuType.VideoPlayWindow);
  if (ui && ui.IsShowing)
  {
   ui.HandleInputCommand(inCmdState);
  }
 }
 /// <summary>
 /// Sends the command to windows and menus only, skipping the video, the active interaction and the
 /// HUDs, and only while one of them is up.
 /// </summary>
 public void SendInputCommandToMenu_ByPassInteractive(InputCommandState inCmdState)
 {
  if (this.IsAnyShowinngMenuOrWindow())
  {
   this.SendCommandToUI(inCmdState);
  }
 }
 /// <summary>
 /// The name must not be null, because Length is read. An empty name loads the default icon. In the
 /// pool branch the callback runs synchronously and receives the original name, which may be empty.
 /// </summary>
 public void OrderLoadIcon(string name, Action<string, Sprite> completeCall)
 {
  string text = (name.Length > 0) ? name : "DefaultSkillIcon";
  if (SimpleABManager.Instance.SimulationMode)
  {
   SimpleABManager.Instance.OrderAsset<Sprite>("atlas_icons", text, completeCall);
  }
  else
  {
   Sprite icon = Singleton<UIPool>.Instance.GetIcon(text);
   if (completeCall != null)
   {
    completeCall(name, icon);
   }
  }
 }
 /// <summary>
 /// Same as OrderLoadIcon, but it reads from the image atlas and UIPool.GetImg.
 /// </summary>
 public void OrderLoadImage(string name, Action<string, Sprite> completeCall)
 {
  string text = (name.Length > 0) ? name : "DefaultSkillIcon";
  if (SimpleABManager.Instance.SimulationMode)
  {
   SimpleABManager.Instance.OrderAsset<Sprite>("atlas_images", text, completeCall);
  }
  else
  {
   Sprite img = Singleton<UIPool>.Instance.GetImg(text);
   if (completeCall != null)
   {
    completeCall(name, img);
   }
  }
 }
 /// <summary>
 /// A HashSet, so registering the same interactable twice has no extra effect.
 /// </summary>
 public void RegistInteractionHUD(IInteractive interactive)
 {
  this._validInteractives.Add(interactive);
 }
 public void UnRegistInteractionHUD(IInteractive interactive)
 {
  this._validInteractives.Remove(interactive);
 }
 /// <summary>
 /// Clears the current interaction without calling anything on it; listeners hear false if one was
 /// active.
 /// </summary>
 public void ClearAllRegistedInteration()
 {
  this._currIntercation = null;
  this._validInteractives.Clear();
 }
 /// <summary>
 /// The request data travels through the pool inside the order info and comes back to
 /// OnSmallTalkHUDOrderReturn.
 /// </summary>
 public void CreateSmallTalk(string content, float duration, Vector3 worldPos)
 {
  UIManager.OrderInfo_SmallTalk reqInfo = new UIManager.OrderInfo_SmallTalk(content, duration, worldPos);
  Singleton<UIPool>.Instance.OrderUI(EMenuType.SmallTalkHUD, new Action<UIBase, OrderInfo>(this.OnSmallTalkHUDOrderReturn), reqInfo, 1u);
 }
 /// <summary>
 /// When the order info does not come back as a small-talk request, the pooled HUD is returned to
 /// the pool unused. Visibility follows HideHUD as it is at arrival time.
 /// </summary>
 private void OnSmallTalkHUDOrderReturn(UIBase baseUI, OrderInfo info)
 {
  UIManager.OrderInfo_SmallTalk orderInfo_SmallTalk = (UIManager.OrderInfo_SmallTalk)info;
  if (!orderInfo_SmallTalk)
  {
   Singleton<UIPool>.Instance.RecycleUI(baseUI);
   return;
  }
  SmallTalkHUDCtrl smallTalkHUDCtrl = baseUI as SmallTalkHUDCtrl;
  if (smallTalkHUDCtrl)
  {
   smallTalkHUDCtrl.Setup(orderInfo_SmallTalk.TalkContent, orderInfo_SmallTalk.Duration, orderInfo_SmallTalk.WorldPosition);
   if (this.HideHUD)
   {
    smallTalkHUDCtrl.Hide();
   }
   else
   {
    smallTalkHUDCtrl.Show();
   }
  }
  this._smallTalkHUDs.Add(smallTalkHUDCtrl);
 }
 /// <summary>
 /// Recycles every tracked HUD, then empties the set once the loop is done, so the set is not
 /// changed while it is being enumerated.
 /// </summary>
 public void ClearAllSmallTalkHUDs()
 {
  foreach (SmallTalkHUDCtrl current in this._smallTalkHUDs)
  {
   Singleton<UIPool>.Instance.RecycleUI(current);
  }
  this._smallTalkHUDs.Clear();
 }
 /// <summary>
 /// Drops one HUD from tracking before recycling it, so a later ClearAllSmallTalkHUDs will not
 /// recycle it again.
 /// </summary>
 public void RemoveSmallTalkHUD(SmallTalkHUDCtrl smallTalk)
 {
  this._smallTalkHUDs.Remove(smallTalk);
  Singleton<UIPool>.Instance.RecycleUI(smallTalk);
 }
 /// <summary>
 /// Order data for a pooled floating text: its string, colour and 2D origin.
 /// </summary>
 public class OrderInfo_FloatText : OrderInfo
 {
  public string TextContent;
  public Color TextColor;
  public Vector2 OriginPosition;
  public OrderInfo_FloatText(string text, Color color, Vector2 pos)
  {
   this.TextContent = text;
   this.TextColor = color;
   this.OriginPosition = pos;
  }
 }
 /// <summary>
 /// Order data for a small-talk bubble: text, display duration and world position, read back in
 /// OnSmallTalkHUDOrderReturn.
 /// </summary>
 public class OrderInfo_SmallTalk : OrderInfo
 {
  public string TalkContent;
  public float Duration;
  public Vector3 WorldPosition;
  public OrderInfo_SmallTalk(string talkContent, float duration, Vector3 worldPos)
  {
   this.TalkContent = talkContent;
   this.Duration = duration;
   this.WorldPosition = worldPos;
  }
 }
 /// <summary>
 /// Every call instantiates a new copy, shown at once, which is neither cached nor tracked by any
 /// channel. The path comes from the enum name, such as Prefabs/UI/PauseOptionMenu.
 /// </summary>
 public void CreateMenu(EMenuType uiTitle)
 {
  MenuBase menuBase = null;
  GameObject prefab = Resources.Load("Prefabs/UI/" + uiTitle) as GameObject;
  GameObject gameObject = prefab ? UnityEngine.Object.Instantiate<GameObject>(prefab) : null;
  if (gameObject)
  {
   menuBase = gameObject.GetComponent<MenuBase>();
   this.SetUILayer(menuBase);
   menuBase.Show();
  }
  else
  {
   Debug.LogError(uiTitle + " dose not exist");
  }
 }
 /// <summary>
 /// Cached per type and hidden on creation. None returns null. Types below None load from the
 /// Platform subfolder. A failed load is not cached, so the next call tries again.
 /// </summary>
 public MenuBase ClaimMenu(EMenuType uiTitle)
 {
  MenuBase menuBase = null;
  if (uiTitle != EMenuType.None && !this._menuDict.TryGetValue((int)uiTitle, out menuBase))
  {
   string text = (uiTitle <= EMenuType.None) ? ("Prefabs/UI/Platform/" + uiTitle) : ("Prefabs/UI/" + uiTitle);
   GameObject gameObject = ResourceUtil.InstantiateUIObj(text);
   if (gameObject != null)
   {
    menuBase = gameObject.GetComponent<MenuBase>();
    this.SetUILayer(menuBase);
    menuBase.Hide();
    this._menuDict.Add((int)uiTitle, menuBase);
   }
   else
   {
    Debug.LogError(uiTitle + " dose not exist");
   }
  }
  return menuBase;
 }
 /// <summary>
 /// A layer with no case leaves the object unparented.
 /// </summary>
 public void SetUILayer(UIBase menu)
 {
  switch (menu.UILayer)
  {
  case EUILayer.BackGround:
   menu.transform.SetParent(this.BGRoot.transform, false);
   break;
  case EUILayer.HUD:
   menu.transform.SetParent(this.HUDRoot.transform, false);
   break;
  case EUILayer.UnhideHUD:
   menu.transform.SetParent(this.UnhideHUD.transform, false);
   break;
  case EUILayer.FloatingText:
   menu.transform.SetParent(this.FloatingTextRoot.transform, false);
   break;
  case EUILayer.Menu:
   menu.transform.SetParent(this.MenuRoot.transform, false);
   break;
  case EUILayer.Window:
   menu.transform.SetParent(this.WindowRoot.transform, false);
   break;
  case EUILayer.Loading:
   menu.transform.SetParent(this.LoadingRoot.transform, false);
   break;
  }
 }
 private bool HasBossAgent()
 {
  BossHUDCtrl ui = this.GetUI<BossHUDCtrl>(EMenuType.BossHUD);
  return ui && ui.HasAgent;
 }
 /// <summary>
 /// HideHUD is the OR of every reason to hide: menu or window up, dialog, loading, a HUD-hiding
 /// interaction, the console, video or game over.
 /// </summary>
 private void UpdateHUDShowingState()
 {
  this.IsLoadingScene = Singleton<ManagerRoot>.Instance.GM.IsLoading;
  this.HideHUD = (this.IsAnyShowinngMenuOrWindow() || this.IsShowingDialog || this.IsLoadingScene || this.IsHidingHUDByGameEvent || this.ConsoleHidingHUD || this.IsShowingVideo || this.IsShowingGameOver);
  // Mob and boss HUDs follow the player settings and are suppressed while the GM forbids control;
  // the boss HUD also needs an agent.
  Singleton<UIBattle>.Instance.ShowingMobHUD = (Singleton<SaveDataManager>.Instance.GameSettings.ShowMobHUD && !Singleton<ManagerRoot>.Instance.GM.ForbidControl);
  this.ShowingBossHUD = (Singleton<SaveDataManager>.Instance.GameSettings.ShowBossHUD && !Singleton<ManagerRoot>.Instance.GM.ForbidControl && this.HasBossAgent());
  this.UpdateProtagVisible();
  this.UpdateHUDVisible();
  this.UpdateGameOverHUD();
 }
 private void UpdateGameOverHUD()
 {
  if (this.IsShowingGameOver && this.IsShowingUI(EMenuType.TeachingHUD))
  {
   this.HideUI(EMenuType.TeachingHUD);
  }
 }
 /// <summary>
 /// The timer HUD is shown in TA mode or in a timed instance; the instance HUD is shown in instance
 /// mode. Each is only switched when its current state differs.
 /// </summary>
 private void UpdateHUDVisible()
 {
  bool flag = Singleton<GameInfo>.Instance.IsTAMode || (Singleton<GameInfo>.Instance.IsInstanceMode && Singleton<GameInfo>.Instance.IsTimeInstance);
  bool flag2 = this.IsShowingUI(EMenuType.TimerHUD);
  if (flag)
  {
   if (!flag2)
   {
    this.ShowUI(EMenuType.TimerHUD);
   }
  }
  else if (flag2)
  {
   this.HideUI(EMenuType.TimerHUD);
  }
  bool flag3 = this.IsShowingUI(EMenuType.InstanceHUD);
  if (Singleton<GameInfo>.Instance.IsInstanceMode)
  {
   if (!flag3)
   {
    this.ShowUI(EMenuType.InstanceHUD);
   }
  }
  else if (flag3)
  {
   this.HideUI(EMenuType.InstanceHUD);
  }
 }
 /// <summary>
 /// Acts only when the setting and the actual state differ. Example: the setting is on, the HUD is
 /// not showing and HideHUD is false, so both HUDs are shown. With HideHUD true the hide branch
 /// runs instead.
 /// </summary>
 private void UpdateProtagVisible()
 {
  bool showPlayer = Singleton<SaveDataManager>.Instance.GameSettings.ShowPlayer;
  bool flag = this.IsShowingUI(EMenuType.ProtagnistHUD);
  if (showPlayer != flag)
  {
   if (!this.HideHUD && showPlayer)
   {
    this.ShowUI(EMenuType.ProtagnistHUD);
    this.ShowUI(EMenuType.SoulPointHUD);
   }
   else
   {
    this.HideUI(EMenuType.ProtagnistHUD);
    this.HideUI(EMenuType.SoulPointHUD);
   }
  }
 }
 /// <summary>
 /// Unlike HideHUD, game events and game over do not hide this root.
 /// </summary>
 private void UpdateUnhideHUDShowingState()
 {
  this.HideUnhideHUD = (Singleton<ManagerRoot>.Instance.GM.IsLoading || this.IsAnyShowinngMenuOrWindow() || this.IsShowingDialog || this.ConsoleHidingHUD || this.IsShowingVideo);
 }
 private void UpdateMouseState()
 {
 }
 /// <summary>
 /// Picks the activatable interactable nearest the player, then shows or hides the hint to match.
 /// </summary>
 private void UpdateClosestInteractionHUD()
 {
  float? num = null;
  this._closestInteration = null;
  foreach (IInteractive current in this._validInteractives)
  {
   if (current.CouldActive())
   {
    // Squared distance keeps the same order as distance without a square root; an offset of (3,4)
    // gives 25.
    float num2 = Vector2.SqrMagnitude(Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.CenterPos - (Vector2)current.CenterPosition);
    if (num != null)
    {
     // The strict comparison keeps the first one found on a tie, and HashSet order is not defined.
     if (num2 < num)
     {
      num = new float?(num2);
      this._closestInteration = current;
     }
    }
    else
    {
     num = new float?(num2);
     this._closestInteration = current;
    }
   }
  }
  // The hint is queued shown every frame while these hold, which also refreshes its position and
  // text.
  if (!this.HideHUD && this._closestInteration != null && this._currIntercation == null && !Singleton<BattleManager2D>.Instance.IsInBattle)
  {
   this.ShowUI<InteractionHUDCtrl>(EMenuType.InteractionHUD, delegate(InteractionHUDCtrl Interaction, OrderInfo info)
   {
    // The callback reads the field when it runs, so a pooled hint that arrives late uses whatever
    // target is closest at that time.
    if (Interaction && this._closestInteration != null)
    {
     Interaction.SetShowPoSition(this._closestInteration.InteractHintPosition);
     Interaction.SetDescrition(this._closestInteration.GetHintDescriptionLId());
    }
   });
  }
  else if (this.IsShowingUI(EMenuType.InteractionHUD))
  {
   this.HideUI(EMenuType.InteractionHUD);
  }
 }
 /// <summary>
 /// Activates a given interaction without any hint or distance check. It requires that none is
 /// active, the player is not in battle and the player is alive.
 /// </summary>
 public void StreightActiveInteraction(IInteractive interactive)
 {
  if (this._currIntercation == null && !Singleton<BattleManager2D>.Instance.IsInBattle && !Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.IsDead)
  {
   this._currIntercation = interactive;
   this._currIntercation.InitInteraction(new Action(this.OnInteractionFinished));
   this._currIntercation.Active();
  }
 }
 public void InteracteWithClosestInteraction()
 {
  // The hint's hide is queued, so it may still show for a frame after the closest target is gone.
  if (this.IsShowingUI(EMenuType.InteractionHUD) && this._closestInteration != null && !Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.IsDead)
  {
   // The player turns toward the target's x position before the interaction starts.
   Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.FaceToPosition(this._closestInteration.CenterPosition.x);
   this._currIntercation = this._closestInteration;
   // Passing OnInteractionFinished lets the interaction clear the current one when it ends, which
   // notifies listeners and ends IsInGameEvent.
   this._currIntercation.InitInteraction(new Action(this.OnInteractionFinished));
   this._currIntercation.Active();
  }
 }
 public void OnInteractionFinished()
 {
  this._currIntercation = null;
 }
 /// <summary>
 /// Loads a prefab from Resources, instantiates it, hands its T component back through destCtrl,
 /// parents it by layer and hides it. Errors are logged, not thrown.
 /// </summary>
 private void LoadCtrlPrefab<T>(string prefabPath, ref T destCtrl) where T : UIBase
 {
  GameObject gameObject = Resources.Load(prefabPath) as GameObject;
  if (gameObject)
  {
   GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject);
   if (gameObject2)
   {
    destCtrl = gameObject2.GetComponent<T>();
    this.SetUILayer(destCtrl);
    destCtrl.Hide();
   }
   else
   {
    Debug.LogErrorFormat("{0} dose NOT have componet: {1}", new object[]
    {
     prefabPath,
     typeof(T)
    });
   }
  }
  else
  {
   Debug.LogErrorFormat("Prefab can't be found : {0}", new object[]
   {
    prefabPath
   });
  }
 }
 /// <summary>
 /// This variant attaches a hide callback; the overload below attaches submit and cancel callbacks
 /// plus format arguments.
 /// </summary>
 public void ShowInteractionTip(int overrideMLId, XButton cursorBtn, Action hideCall = null)
 {
  this.ShowUI<IntercationTipWindow>(EMenuType.IntercationTipWindow, delegate(IntercationTipWindow tipWindow, OrderInfo Info)
  {
   if (tipWindow)
   {
    tipWindow.CursorBtn = cursorBtn;
    tipWindow.ShowConent(overrideMLId, null);
    tipWindow.AddHideAct(hideCall);
   }
  });
 }
 public void ShowInteractionTip(int overrideMLId, XButton cursorBtn, Action submitCall, Action cancelCall, string[] args = null)
 {
  this.ShowUI<IntercationTipWindow>(EMenuType.IntercationTipWindow, delegate(IntercationTipWindow tipWindow, OrderInfo Info)
  {
   if (tipWindow)
   {
    tipWindow.CursorBtn = cursorBtn;
    tipWindow.ShowConent(overrideMLId, args);
    tipWindow.AddSubmitAct(submitCall);
    tipWindow.AddCancelAct(cancelCall);
   }
  });
 }
 /// <summary>
 /// Same pattern as ShowInteractionTip, but it targets the artifact tip window.
 /// </summary>
 public void ShowInteractionArtifactTip(int overrideMLId, XButton cursorBtn, Action submitCall, Action cancelCall, string[] args = null)
 {
  this.ShowUI<IntercationArtifactTipWindow>(EMenuType.IntercationArtifactTipWindow, delegate(IntercationArtifactTipWindow tipWindow, OrderInfo Info)
  {
   if (tipWindow)
   {
    tipWindow.CursorBtn = cursorBtn;
    tipWindow.ShowConent(overrideMLId, args);
    tipWindow.AddSubmitAct(submitCall);
    tipWindow.AddCancelAct(cancelCall);
   }
  });
 }
 /// <summary>
 /// Same pattern as ShowInteractionTip, but it targets the hold tip window.
 /// </summary>
 public void ShowInteractionHoldTip(int overrideMLId, XButton cursorBtn, Action submitCall, Action cancelCall, string[] args = null)
 {
  this.ShowUI<IntercationHoldTipWindow>(EMenuType.IntercationHoldTipWindow, delegate(IntercationHoldTipWindow tipWindow, OrderInfo Info)
  {
   if (tipWindow)
   {
    tipWindow.CursorBtn = cursorBtn;
    tipWindow.ShowConent(overrideMLId, args);
    tipWindow.AddSubmitAct(submitCall);
    tipWindow.AddCancelAct(cancelCall);
   }
  });
 }
 /// <summary>
 /// The custom tip window takes the same two callback styles as the interaction tip.
 /// </summary>
 public void ShowTip(int overrideMLId, XButton cursorBtn, Action hideCall = null)
 {
  this.ShowUI<CustomTipWindow>(EMenuType.CustomTipWindow, delegate(CustomTipWindow customWindow, OrderInfo Info)
  {
   if (customWindow)
   {
    customWindow.CursorBtn = cursorBtn;
    customWindow.ShowConent(overrideMLId, null);
    customWindow.AddHideAct(hideCall);
   }
  });
 }
 public void ShowTip(int overrideMLId, XButton cursorBtn, Action submitCall, Action cancelCall, string[] args = null)
 {
  this.ShowUI<CustomTipWindow>(EMenuType.CustomTipWindow, delegate(CustomTipWindow customWindow, OrderInfo Info)
  {
   if (customWindow)
   {
    customWindow.CursorBtn = cursorBtn;
    customWindow.ShowConent(overrideMLId, args);
    customWindow.AddSubmitAct(submitCall);
    customWindow.AddCancelAct(cancelCall);
   }
  });
 }
 /// <summary>
 /// All three callbacks are attached to the mission window every time this is shown.
 /// </summary>
 public void ShowMissionTip(int missionId, Action submitCall, Action cancelCall, Action hideCall = null)
 {
  this.ShowUI<ChangeMissionWindow>(EMenuType.ChangeMissionWindow, delegate(ChangeMissionWindow missionWindow, OrderInfo Info)
  {
   if (missionWindow)
   {
    missionWindow.ShowConent(missionId);
    missionWindow.AddSubmitAct(submitCall);
    missionWindow.AddCancelAct(cancelCall);
    missionWindow.AddHideAct(hideCall);
   }
  });
 }
 /// <summary>
 /// This variant attaches a hide callback; the overload below attaches submit and cancel callbacks
 /// instead.
 /// </summary>
 public void ShowUnlockWindow(int newPageId, Action hideCall)
 {
  this.ShowUI<UnlockLevelWindow>(EMenuType.UnlockLevelWindow, delegate(UnlockLevelWindow unlockWindow, OrderInfo Info)
  {
   if (unlockWindow)
   {
    unlockWindow.ShowConent(newPageId);
    unlockWindow.AddHideAct(hideCall);
   }
  });
 }
 public void ShowUnlockWindow(int newPageId, Action submitCall, Action cancelCall)
 {
  this.ShowUI<UnlockLevelWindow>(EMenuType.UnlockLevelWindow, delegate(UnlockLevelWindow unlockWindow, OrderInfo Info)
  {
   if (unlockWindow)
   {
    unlockWindow.ShowConent(newPageId);
    unlockWindow.AddSubmitAct(submitCall);
    unlockWindow.AddCancelAct(cancelCall);
   }
  });
 }
 /// <summary>
 /// Interactions are dropped before audio and UI, so no interaction is left active under the
 /// cleared screens. Windows are cleared, but menus and their back stack are kept.
 /// </summary>
 public void ClearWhenGameOver()
 {
  Singleton<BattleManager2D>.Instance.ClearForDemoEnd();
  this.OnInteractionFinished();
  this.ClearAllRegistedInteration();
  Singleton<AudioManager>.Instance.FadeOutBGM(1f);
  Singleton<AudioManager>.Instance.FadeOutDialogAudio(0.0625f);
  Singleton<AudioManager>.Instance.StopAllAudioClip();
  this.ResetWhenGameEnterTitleScreen();
  this.ClearWindows();
  this.HideUI(EMenuType.MapHUD);
  this.HideUI(EMenuType.InteractionHUD);
  this.HideUI(EMenuType.BossComeOutHint);
  this.HideUI(EMenuType.KillBossHint);
  this.HideUI(EMenuType.DialogWindow);
  this.HideUI(EMenuType.LoadingScreen);
  this.HideUI(EMenuType.ModalWindow);
  this.HideUI(EMenuType.ConsoleCommand);
  this.HideUI(EMenuType.GameOverWindow);
  this.HideUI(EMenuType.FilmCoverWindow);
  this.HideUI(EMenuType.BloodLossHint);
  this.HideUI(EMenuType.StoryListHUD);
  this.HideUI(EMenuType.TeachingHUD);
  this.HideUI(EMenuType.SceneHUD);
 }
 /// <summary>
 /// Each item name id is shown only once; it is recorded in GameSettings before the window loads.
 /// For an item already seen, hideAct runs at once.
 /// </summary>
 public void ShowMessageOfItem(ShowMessageWindow.ItemMessage newMessage, Action hideAct = null)
 {
  int itemNameId = newMessage.ItemNameId;
  if (Singleton<SaveDataManager>.Instance.GameSettings.ShowedItems.Contains(itemNameId))
  {
   if (hideAct != null)
   {
    hideAct();
   }
   return;
  }
  Singleton<SaveDataManager>.Instance.GameSettings.ShowedItems.Add(itemNameId);
  this.ShowUI<ShowMessageWindow>(EMenuType.ShowMessageWindow, delegate(ShowMessageWindow msgWindow, OrderInfo Info)
  {
   if (msgWindow)
   {
    msgWindow.AddNewItem(newMessage);
    msgWindow.AddHideAct(hideAct);
   }
  });
 }
 /// <summary>
 /// Shared machinery for a channel. It holds queued visibility changes, the applied visibility per
 /// type and the loaded instance per type.
 /// </summary>
 public class BaseUIChannel
 {
  protected EUIType _uiType;
  /// <summary>
  /// _baseUIDict holds loaded instances; _uiStateDict holds the applied visibility that LateUpdate
  /// enforces.
  /// </summary>
  protected Dictionary<EMenuType, UIBase> _baseUIDict = new Dictionary<EMenuType, UIBase>(EMenuTypeComparer.Instance);
  protected Dictionary<EMenuType, bool> _uiStateDict = new Dictionary<EMenuType, bool>(EMenuTypeComparer.Instance);
  /// <summary>
  /// Changes waiting for Update, in FIFO order, so the last one queued for a type wins.
  /// </summary>
  protected LinkedList<UIManager.BaseUIChannel.ChangInfoPool.ChangeUIInfo> _changeLink = new LinkedList<UIManager.BaseUIChannel.ChangInfoPool.ChangeUIInfo>();
  private UIManager.BaseUIChannel.ChangInfoPool _changPool = new UIManager.BaseUIChannel.ChangInfoPool();
  /// <summary>
  /// Applied state only; false for a type that has never been changed.
  /// </summary>
  public bool IsUIShowing(EMenuType uiType)
  {
   bool result = false;
   this._uiStateDict.TryGetValue(uiType, out result);
   return result;
  }
  /// <summary>
  /// The latest queued change for the type counts first; if it does not show the UI, or there is
  /// none, the applied state answers.
  /// </summary>
  public bool GetUIVisibleMark(EMenuType uiType)
  {
   bool flag = false;
   LinkedList<UIManager.BaseUIChannel.ChangInfoPool.ChangeUIInfo>.Enumerator enumerator = this._changeLink.GetEnumerator();
   while (enumerator.MoveNext())
   {
    UIManager.BaseUIChannel.ChangInfoPool.ChangeUIInfo current = enumerator.Current;
    if (current.UIType == uiType)
    {
     flag = current.Visible;
    }
   }
   if (!flag)
   {
    this._uiStateDict.TryGetValue(uiType, out flag);
   }
   return flag;
  }
  /// <summary>
  /// Queuing a hidden state first means LateUpdate keeps the instance hidden once it arrives.
  /// </summary>
  public void PreloadUI(EMenuType uiType)
  {
   this.AddChangeUI(uiType, false);
   Singleton<UIPool>.Instance.OrderUI(uiType, delegate(UIBase orderUI, OrderInfo info)
   {
    // Guards against a second arrival for the same type, for example from both a preload and a
    // show, which would make Add throw.
    if (this.GetUI(uiType) == null)
    {
     this._baseUIDict.Add(uiType, orderUI);
    }
   }, null, 1u);
  }
  public UIBase GetUI(EMenuType uiType)
  {
   UIBase result = null;
   this._baseUIDict.TryGetValue(uiType, out result);
   return result;
  }
  protected void AddChangeUI(EMenuType uiType, bool visible)
  {
   this._changeLink.AddLast(this._changPool.GetInfo(uiType, visible));
  }
  /// <summary>
  /// Adds the type on first use, else overwrites its value.
  /// </summary>
  private void ChangeUIState(EMenuType uiType, bool visible)
  {
   bool flag = false;
   if (!this._uiStateDict.TryGetValue(uiType, out flag))
   {
    this._uiStateDict.Add(uiType, visible);
   }
   else
   {
    this._uiStateDict[uiType] = visible;
   }
  }
  /// <summary>
  /// Keys are copied first so the dictionary is not written to while it is being enumerated. Types
  /// keep their entries but all read as hidden.
  /// </summary>
  protected void ResetUIState()
  {
   List<EMenuType> list = new List<EMenuType>();
   foreach (KeyValuePair<EMenuType, bool> current in this._uiStateDict)
   {
    list.Add(current.Key);
   }
   list.ForEach(delegate(EMenuType key)
   {
    this._uiStateDict[key] = false;
   });
  }
  /// <summary>
  /// Example: show and then hide queued in one frame leaves the state hidden. Each entry goes back
  /// to the pool after it is applied.
  /// </summary>
  public void Update()
  {
   while (this._changeLink.Count > 0)
   {
    UIManager.BaseUIChannel.ChangInfoPool.ChangeUIInfo value = this._changeLink.First.Value;
    this._changeLink.RemoveFirst();
    this.ChangeUIState(value.UIType, value.Visible);
    this._changPool.Recycle(value);
   }
  }
  /// <summary>
  /// Runs every frame for every known type. Types whose instance has not arrived are skipped until
  /// it does.
  /// </summary>
  public void LateUpdate()
  {
   UIBase uIBase = null;
   foreach (KeyValuePair<EMenuType, bool> current in this._uiStateDict)
   {
    this._baseUIDict.TryGetValue(current.Key, out uIBase);
    if (uIBase)
    {
     if (current.Value)
     {
      uIBase.Show();
     }
     else
     {
      uIBase.Hide();
     }
    }
   }
  }
  /// <summary>
  /// Reuses change entries so that queuing a change does not allocate once the pool has warmed up.
  /// </summary>
  public class ChangInfoPool
  {
   public class ChangeUIInfo
   {
    public EMenuType UIType;
    public bool Visible;
   }
   public LinkedList<UIManager.BaseUIChannel.ChangInfoPool.ChangeUIInfo> _infoLink = new LinkedList<UIManager.BaseUIChannel.ChangInfoPool.ChangeUIInfo>();
   public UIManager.BaseUIChannel.ChangInfoPool.ChangeUIInfo GetInfo(EMenuType uiType, bool visible)
   {
    UIManager.BaseUIChannel.ChangInfoPool.ChangeUIInfo changeUIInfo = null;
    if (this._infoLink.Count > 0)
    {
     changeUIInfo = this._infoLink.First.Value;
     this._infoLink.RemoveFirst();
    }
    else
    {
     changeUIInfo = new UIManager.BaseUIChannel.ChangInfoPool.ChangeUIInfo();
    }
    changeUIInfo.UIType = uiType;
    changeUIInfo.Visible = visible;
    return changeUIInfo;
   }
   /// <summary>
   /// Resets the fields so no stale type stays on a pooled entry.
   /// </summary>
   public void Recycle(UIManager.BaseUIChannel.ChangInfoPool.ChangeUIInfo info)
   {
    info.UIType = EMenuType.None;
    info.Visible = false;
    this._infoLink.AddLast(info);
   }
  }
 }
 /// <summary>
 /// A channel with one current screen and a back stack of earlier ones, used for both menus and
 /// windows.
 /// </summary>
 public class UIChannel : UIManager.BaseUIChannel
 {
  private EMenuType _currShowUI;
  /// <summary>
  /// The back stack; the most recent screen is at the end.
  /// </summary>
  private LinkedList<EMenuType> _PrevUILink = new LinkedList<EMenuType>();
  public UIChannel(EUIType uiType)
  {
   this._uiType = uiType;
  }
  public EMenuType CurrShowUI
  {
   get
   {
    return this._currShowUI;
   }
   // Switching away from a non-None screen pushes it onto the back stack; menus also queue it
   // hidden, while windows stay visible underneath. Setting the same screen again only queues
   // another show.
   set
   {
    if (this._currShowUI != value && this._currShowUI != EMenuType.None)
    {
     if (this.IsMenu)
     {
      this.AddChangeUI(this._currShowUI, false);
     }
     this._PrevUILink.AddLast(this._currShowUI);
     this._currShowUI = EMenuType.None;
    }
    // A window brought back to the front is removed from the back stack, so the stack holds it
    // only once.
    if (this.IsWindow && this._PrevUILink.Contains(value))
    {
     this._PrevUILink.Remove(value);
    }
    this._currShowUI = value;
    if (this._currShowUI != EMenuType.None)
    {
     this.AddChangeUI(this._currShowUI, true);
    }
   }
  }
  private bool IsMenu
  {
   get
   {
    return this._uiType == EUIType.Menu;
   }
  }
  private bool IsWindow
  {
   get
   {
    return this._uiType == EUIType.Window;
   }
  }
  /// <summary>
  /// Menus count only the current screen. Windows start from the current screen, but the loop
  /// replaces that with whether any applied state is true, so a window stays counted until its hide
  /// has been applied.
  /// </summary>
  public bool IsAnyShowing
  {
   get
   {
    bool flag;
    if (this.IsMenu)
    {
     flag = (this.CurrShowUI != EMenuType.None);
    }
    else
    {
     flag = (this.CurrShowUI != EMenuType.None);
     foreach (KeyValuePair<EMenuType, bool> current in this._uiStateDict)
     {
      flag = current.Value;
      if (flag)
      {
       break;
      }
     }
    }
    return flag;
   }
  }
  public void SendCommand(InputCommandState inCmdState)
  {
   if (this.CurrShowUI != EMenuType.None)
   {
    UIBase uI = this.GetUI(this.CurrShowUI);
    // A screen made current this frame is not shown before LateUpdate; it takes commands from then
    // on, so a second command of the same key (Cancel and Escape) cannot close it too.
    if (uI == null || !uI.IsShowing)
    {
     return;
    }
    UIIntercation uIIntercation = uI as UIIntercation;
    if (uIIntercation)
    {
     uIIntercation.HandleInputCommand(inCmdState);
    }
   }
  }
  /// <summary>
  /// Cached instances run the callback at once; otherwise it runs when UIPool delivers the
  /// instance. Either way the callback gets a null OrderInfo.
  /// </summary>
  public void ShowUI<T>(EMenuType uiType, Action<T, OrderInfo> order = null) where T : UIBase
  {
   this.CurrShowUI = uiType;
   UIBase uI = this.GetUI(uiType);
   if (uI)
   {
    T obj = uI as T;
    if (order != null)
    {
     order(obj, null);
    }
   }
   else
   {
    Singleton<UIPool>.Instance.OrderUI(uiType, delegate(UIBase orderUI, OrderInfo info)
    {
     if (this.GetUI(uiType) == null)
     {
      this._baseUIDict.Add(uiType, orderUI);
     }
     T obj2 = orderUI as T;
     if (order != null)
     {
      order(obj2, null);
     }
    }, null, 1u);
   }
  }
  /// <summary>
  /// Example: menu A, then B shown, pushes A. BackToPrevUI(B) hides B, pops A and queues it shown.
  /// A type that is not current is only hidden and stays in the back stack if it is there.
  /// </summary>
  public void BackToPrevUI(EMenuType uiType)
  {
   this.AddChangeUI(uiType, false);
   if (this._currShowUI == uiType)
   {
    this._currShowUI = EMenuType.None;
   }
   if (this._currShowUI == EMenuType.None && this._PrevUILink.Count > 0)
   {
    EMenuType value = this._PrevUILink.Last.Value;
    this._PrevUILink.RemoveLast();
    this._currShowUI = value;
    if (this._currShowUI != EMenuType.None)
    {
     this.AddChangeUI(this._currShowUI, true);
    }
   }
  }
  /// <summary>
  /// Setting CurrShowUI to None pushes the old screen onto the back stack, so the stack is emptied
  /// after that, and applied state is then reset to hidden.
  /// </summary>
  public void Clear()
  {
   if (this.CurrShowUI != EMenuType.None)
   {
    this.AddChangeUI(this.CurrShowUI, false);
    this.CurrShowUI = EMenuType.None;
   }
   this._PrevUILink.Clear();
   this.ResetUIState();
  }
 }
 /// <summary>
 /// HUDs have no current screen or back stack; any number can be visible at once.
 /// </summary>
 public class HUDChannel : UIManager.BaseUIChannel
 {
  public HUDChannel(EUIType uiType)
  {
   this._uiType = uiType;
  }
  public void ShowUI<T>(EMenuType uiType, Action<T, OrderInfo> order = null) where T : UIBase
  {
   this.AddChangeUI(uiType, true);
   UIBase uI = this.GetUI(uiType);
   if (uI)
   {
    T obj = uI as T;
    if (order != null)
    {
     order(obj, null);
    }
   }
   else
   {
    Singleton<UIPool>.Instance.OrderUI(uiType, delegate(UIBase orderUI, OrderInfo info)
    {
     if (this.GetUI(uiType) == null)
     {
      this._baseUIDict.Add(uiType, orderUI);
     }
     T obj2 = orderUI as T;
     if (order != null)
     {
      order(obj2, null);
     }
    }, null, 1u);
   }
  }
  /// <summary>
  /// Only queues the hide; the HUD disappears after the next Update and LateUpdate.
  /// </summary>
  public void Hide(EMenuType uiType)
  {
   this.AddChangeUI(uiType, false);
  }
 }
}
