/*
 * Shows a grid of save slots and lets the player start a new game in a slot or continue one,
 * depending on GameInfo.CurrentGameStart. Clicking a slot in New mode opens the difficulty
 * overlay, after a hold confirmation if the slot is occupied. In Continue mode it loads the slot
 * and plays at once unless that save is cleared, in which case the overlay opens first. A click in
 * the SelectDifficulty overlay calls back into OnClickDifficulty, which either opens character
 * selection with the slot and difficulty or restarts the cleared save. _currentSelect tells cancel
 * input whether to close the overlay or leave the menu. Each OnShow rereads all save files,
 * refreshes every slot item and reselects either the slot just deleted or the most recently saved
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择存档
/// </summary>
public class SelectSaveFileMenu : MenuBase
{
    [Header("Property")]
    // 网格容器
    public GameObject GridContainer;
    public GameObject SaveFileItemObj;
    public Transform SaveFileRoot;
    public GameObject ResetObj;

    [Header("Grid")]
    public UIContainerInitializeVo.HorizontalContainerVo SaveFileVo;
    public ScrollRect StoryScrollRect;

    /// <summary>
    /// Objects shown only in New mode; RefreshVisible toggles them and ContinueShowObjs against
    /// each other.
    /// </summary>
    public List<GameObject> NewShowObjs;
    public List<GameObject> ContinueShowObjs;

    public Image ImgArrowL;
    public Image ImgArrowR;
    /// <summary>
    /// Thresholds compared with the horizontal scroll value in OnScrollValueChang: the left arrow
    /// shows above ShowArrowL and the right arrow below ShowArrowR.
    /// </summary>
    public float ShowArrowL;
    public float ShowArrowR;

    private UIHorizontalContainer<SaveFileItem> _saveFileGrid;
    private SelectDifficulty _clzSelectDifficulty;


    /// <summary>
    /// Record means a slot has focus and Difficult means the difficulty overlay is open; the cancel
    /// branch of HandleInputCommand depends on it.
    /// </summary>
    public enum ESelectState
    {
        None,
        Record,
        Difficult,
    }

    private ESelectState _currentSelect;
    /// <summary>
    /// Grid index of the slot last deleted, or -1 when none; RebuildSaveFileItemS uses it to keep
    /// focus on the same position, and ResetData clears it on every show.
    /// </summary>
    private int _removeIndex = -1;
    /// <summary>
    /// Makes InitView run its setup once, even if it is called again after Awake.
    /// </summary>
    private bool _bInitView = false;

    // Use this for initialization
    private void Awake()
    {
        InitView();
    }
   
    private void InitView()
    {
        if (!_bInitView)
        {
            _bInitView = true;

            DisenableBackAudio = true;
            // The overlay is found under the child named "DifficultySelect", and its constructor
            // hides it straight away.
            _clzSelectDifficulty = new SelectDifficulty(transform.Find("DifficultySelect"));
            _clzSelectDifficulty.AddClickAct(OnClickDifficulty);

            _saveFileGrid = UIHorizontalContainer<SaveFileItem>.CreateGridContainer(GridContainer, SaveFileRoot, SaveFileVo);
            _saveFileGrid.SetScrollRect(StoryScrollRect.GetComponent<RectTransform>());
            _saveFileGrid.SetActiveMask(false);
            _saveFileGrid.AddClickItemAct(OnClickItem);
            _saveFileGrid.AddSelectItemAct(OnSelectItem);
            // The scroll rect's content is the grid's own content transform, so scrolling moves
            // the created items.
            StoryScrollRect.content = _saveFileGrid.TransformContent;
            StoryScrollRect.onValueChanged.AddListener(OnScrollValueChang);

            // Creates six slot items from the template; RebuildSaveFileItemS later treats each
            // item's list position as its save slot index.
            List<SaveFileItem> itemList = _saveFileGrid.RecycleAndCreateItemS(SaveFileItemObj, 6, false);
        }
    }

    private void OnScrollValueChang(Vector2 value)
    {
        // With, for example, ShowArrowL 0.1 and ShowArrowR 0.9, a value of 0.5 shows both arrows,
        // while 0 shows only the right one.
        ImgArrowL.enabled = value.x > ShowArrowL;
        ImgArrowR.enabled = value.x < ShowArrowR;
    }

    private void OnClickDifficulty()
    {
        // Runs when any difficulty button is clicked. In Continue mode it acts only for a cleared
        // save, because only then does OnStartGameContinue open the overlay.
        switch (Singleton<GameInfo>.Instance.CurrentGameStart)
        {
            case EGameStartType.New:
                GoSelectCharacter();
                break;
            case EGameStartType.Continue:
                if (Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.Cleared)
                {
                    // The chosen difficulty is written into the loaded save before
                    // RestartNewWorld, so the new run uses it.
                    Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.SetDifficulty(_clzSelectDifficulty.CurrDifficulty);
                    Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.RestartNewWorld();
                    GoPlayGame();
                }
                break;
        }
    }

    private void GoSelectCharacter()
    {
        // The callback reads _saveFileGrid.SelectItem, so it relies on focus still being on the
        // slot the overlay was opened for.
        Singleton<UIManager>.Instance.ShowUI<SelectCharacterMenu>(EMenuType.SelectCharacterMenu, (menu, info) =>
        {
            if(menu)
            {
                menu.SetDifficulty(_saveFileGrid.SelectItem.SlotIndex,_clzSelectDifficulty.CurrDifficulty);
            }
        });
    }

    private void OnSelectItem(SaveFileItem item)
    {
        // Moving focus to any slot closes the overlay and restores every item's alpha and
        // highlight, so at most one item stays dimmed.
        _currentSelect = ESelectState.Record;
        _clzSelectDifficulty.Hide();
        _saveFileGrid.GridItemS.ForEach(gItem =>
        {
            gItem.ResetDifficultEffect();
        });
    }

    private void OnClickItem(SaveFileItem item)
    {
        switch (Singleton<GameInfo>.Instance.CurrentGameStart)
        {
            case EGameStartType.New:
                OnStartGameNew(item);
                break;
            case EGameStartType.Continue:
                OnStartGameContinue(item);
                break;
        }
    }

    private void OnStartGameNew(SaveFileItem item)
    {
        _currentSelect = ESelectState.Record;
        // An empty slot opens the overlay at once. For an occupied slot, the first callback of
        // hold tip 1407 opens the overlay and the second reselects the item.
        if (item.IsEmpty)
        {
            ShowSelectDifficulty(item);
        }
        else
        {
            Singleton<UIManager>.Instance.ShowInteractionHoldTip(1407, null, () =>
            {
                ShowSelectDifficulty(item);
            }, () =>
            {
                item.Select();
            });
        }
    }

    private void OnStartGameContinue(SaveFileItem item)
    {
        _currentSelect = ESelectState.Record;
        // Empty slots do nothing in Continue mode.
        if (item.IsEmpty)
        {
            return;
        }
        //选择了存档
        Singleton<SaveDataManager>.Instance.PlayWithSaveSlot(item.SlotIndex);
        //判断是否通关，通关了显示 选择难度
        if (Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.Cleared)
        {
            ShowSelectDifficulty(item);
        }
        else
        {
            // An uncleared save skips the difficulty choice and starts play in Normal level mode.
            Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
            GoPlayGame();
        }
    }

    private void ShowSelectDifficulty(SaveFileItem item)
    {
        // Difficult makes the next cancel close the overlay instead of leaving the menu.
        _currentSelect = ESelectState.Difficult;
        item.ShowDifficultEffect();
        _clzSelectDifficulty.ShowPosition(item);
    }

    private void GoPlayGame()
    {
        StartCoroutine(ClickCharactor());
    }

    private IEnumerator ClickCharactor()
    {
        // Menu navigation is off while the loading screen is up. The one-frame yield lets the
        // loading screen show before StartWithSelectedCharacter runs, and navigation is turned
        // back on afterwards.
        Singleton<UIManager>.Instance.CanNavigateMenu = false;
        Singleton<UIManager>.Instance.ShowUI(EMenuType.LoadingScreen);
        yield return null;

        Singleton<ManagerRoot>.Instance.GM.StartWithSelectedCharacter();

        Singleton<UIManager>.Instance.CanNavigateMenu = true;
    }

    protected override void OnShow()
    {
        base.OnShow();

        // Order matters here: ResetData rereads all save files before RebuildSaveFileItemS asks
        // GetGameData for each slot, so the items show current data.
        Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
        RefreshVisible();
        ResetData();
        RebuildSaveFileItemS();

        // onValueChanged only fires on movement, so the arrows are synced once with the current
        // scrollbar value, passed as (value, 0).
        OnScrollValueChang(Vector2.right * StoryScrollRect.horizontalScrollbar.value);
    }

    private void RefreshVisible()
    {
        switch (Singleton<GameInfo>.Instance.CurrentGameStart)
        {
            case EGameStartType.New:
                ActiveNewObjs(true);
                ActiveContinueObjs(false);
                break;
            case EGameStartType.Continue:
                ActiveNewObjs(false);
                ActiveContinueObjs(true);
                break;
        }
    }

    public void ActiveNewObjs(bool active)
    {
        NewShowObjs.ForEach(obj =>
        {
            obj.SetActive(active);
        });
    }

    public void ActiveContinueObjs(bool active)
    {
        ContinueShowObjs.ForEach(obj =>
        {
            obj.SetActive(active);
        });
    }

    private void ResetData()
    {
        _removeIndex = -1;
        _currentSelect = ESelectState.Record;
        // Hiding the overlay here also resets CurrDifficulty to Easy.
        Singleton<SaveDataManager>.Instance.ReadAllSaveFiles();
        _clzSelectDifficulty.Hide();
    }

    private void RebuildSaveFileItemS()
    {
        // Each item's position in the list becomes its slot index, so item 0 shows slot 0, and so
        // on.
        for (int i = 0; i < _saveFileGrid.GridItemS.Count; i++)
        {
            SaveFileItem gridItem = _saveFileGrid.GridItemS[i];
            gridItem.Refresh(i);
        }
        SaveFileItemObj.SetActive(false);

        // After a delete, the same position is reselected; for example, deleting the item at index
        // 2 sets _removeIndex to 2 and item 2, now empty, gets focus. Otherwise the most recent
        // save is selected one frame later.
        if (_removeIndex > -1 && _saveFileGrid.GridItemS.Count > _removeIndex)
        {
            _saveFileGrid.GridItemS[_removeIndex].Select();
        }
        else
        {
            StartCoroutine(SelectLastSaveFile());
        }

        // The reset object is shown only in New mode, matching where Operator1 can delete saves.
        ResetObj.SetActive(Singleton<GameInfo>.Instance.CurrentGameStart == EGameStartType.New);
    }

    private IEnumerator SelectLastSaveFile()
    {
        yield return null;
        // Starting at -1 lets an empty slot, whose SaveDataTime has 0 ticks, still win when every
        // slot is empty. The strict greater-than keeps the first of equal times: ticks 0, 500 and
        // 300 pick item 1, and all-zero ticks pick item 0.
        long nearTick = -1;
        SaveFileItem lastItem = null;
        _saveFileGrid.GridItemS.ForEach(item =>
        {
            if (item.SaveDataTime.Ticks > nearTick)
            {
                nearTick = item.SaveDataTime.Ticks;
                lastItem = item;
            }
        });
        if (lastItem != null)
        {
            lastItem.Select();
        }
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        if (inCmdState.InputState == EInputState.Press)
        {
            switch (inCmdState.InputCommand)
            {
                case EInGameCommand.UI_Escape:
                case EInGameCommand.UI_Cancel:
                    // Cancel with the overlay open restores the slot and reselects it;
                    // OnSelectItem then hides the overlay and sets Record. Otherwise the level
                    // mode is cleared and the menu goes back to the previous UI.
                    if (_currentSelect == ESelectState.Difficult)
                    {
                        _saveFileGrid.SelectItem.ResetDifficultEffect();
                        _saveFileGrid.SelectItem.Select();
                    }
                    else
                    {
                        Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.None);
                        Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                        PlayBackAudio();
                    }
                    inCmdState.Do();
                    break;
                case EInGameCommand.UI_Operator1:
                    // Operator1 asks to delete the focused save, and only in New mode with a
                    // non-empty slot. While the hold tip window is showing, the early return also
                    // skips base.HandleInputCommand.
                    IntercationHoldTipWindow tipWindow = Singleton<UIManager>.Instance.GetUI<IntercationHoldTipWindow>(EMenuType.IntercationHoldTipWindow);
                    if (tipWindow && tipWindow.IsShowing)
                    {
                        return;
                    }
                    EGameStartType gameStartType = Singleton<GameInfo>.Instance.CurrentGameStart;
                    if (gameStartType == EGameStartType.New)
                    {
                        SaveFileItem item = _saveFileGrid.SelectItem;
                        if (item != null && !item.IsEmpty)
                        {
                            Singleton<UIManager>.Instance.ShowInteractionTip(1234,item.ItemButton,RemoveSaveFile,CancelInteractionTip);
                        }
                    }
                    inCmdState.Do();
                    break;
            }
        }
        // The base handler sees every command, including ones handled above.
        base.HandleInputCommand(inCmdState);
    }

    private void CancelInteractionTip()
    {
        ResetCursor();
    }

    private void RemoveSaveFile()
    {
        // The index is stored before removal so the rebuild puts focus back on the same grid
        // position.
        _removeIndex = _saveFileGrid.SelectItem.itemIndex;
        Singleton<SaveDataManager>.Instance.RemoveSavedData(_saveFileGrid.SelectItem.SlotIndex);
        // The rebuild calls GetGameData per slot without rereading every file, so the removed slot
        // should show as empty.
        RebuildSaveFileItemS();
        ResetCursor();
    }

    /// <summary>
    /// A single save slot card. Refresh fills it from SaveDataManager for its slot index, or clears
    /// it through Empty, and SaveDataTime is what SelectLastSaveFile compares.
    /// </summary>
    public class SaveFileItem : UIContainer<SaveFileItem>.UIGridItem
    {
        private UIAutoAlpha _imgAutoAlpha;
        private CanvasGroup _itemCanvasG;
        private Image _imgDifficulty;
        private Image _chapterIcon;
        private Image _titleIcon_lyc;
        private Image _titleIcon_xhx;
        private Image _chapterClear;
        private Image _nameIcon;
        private XTextMeshUGUI _textMeshNewWorld;
        private XTextMeshUGUI _difficultyLv;
        private XTextMeshUGUI _chapterName;
        private XTextMeshUGUI _playTime;
        private XTextMeshUGUI _saveTime;
        private XTextMeshUGUI _worlds;

        private RectTransform _rtransDifficulty;
        private RectTransform _rtransDifficultyTxt;

        public Transform Transform
        {
            get;
            private set;
        }

        public GameRuntimeData gameData
        {
            get;
            private set;
        }

        public bool IsEmpty
        {
            get
            {
                return gameData == null;
            }
        }

        public int SlotIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// Parsed from the save's time string, or 0 ticks for an empty slot.
        /// </summary>
        public DateTime SaveDataTime
        {
            get;
            private set;
        }

        protected override void OnInitialize(Transform itemTrans)
        {
            // With a null transform, every cached component stays null.
            if (itemTrans == null)
            {
                return;
            }
            Transform = itemTrans;

            _itemCanvasG = Transform.GetComponent<CanvasGroup>();
            _imgAutoAlpha = Transform.FindComponentAtPath<UIAutoAlpha>("ItemEffect");
            _titleIcon_lyc = Transform.FindComponentAtPath<Image>("TitleIcon_lyc");
            _titleIcon_xhx = Transform.FindComponentAtPath<Image>("TitleIcon_xhx");
            _imgDifficulty = Transform.FindComponentAtPath<Image>("DifficultyBg");
            _chapterIcon = Transform.FindComponentAtPath<Image>("ChapterIcon");
            _chapterClear = Transform.FindComponentAtPath<Image>("ChapterClear");
            _nameIcon = Transform.FindComponentAtPath<Image>("NameIcon");
            _textMeshNewWorld = Transform.FindComponentAtPath<XTextMeshUGUI>("ChapterClearTxt");
            _difficultyLv = Transform.FindComponentAtPath<XTextMeshUGUI>("DifficultyLv");
            _chapterName = Transform.FindComponentAtPath<XTextMeshUGUI>("ChapterName");

            // These rect transforms are rotated and resized per platform in RefreshData.
            _rtransDifficulty = _imgDifficulty.GetComponent<RectTransform>();
            _rtransDifficultyTxt = _difficultyLv.GetComponent<RectTransform>();

            _playTime = Transform.FindComponentAtPath<XTextMeshUGUI>("PlayTime");
            _saveTime = Transform.FindComponentAtPath<XTextMeshUGUI>("SaveTime");
            _worlds = Transform.FindComponentAtPath<XTextMeshUGUI>("Worlds");
            // Items start without the selection highlight; OnSelecteButton turns it on.
            EnableEffect(false);
        }

        protected override void OnSelecteButton()
        {
            base.OnSelecteButton();
            EnableEffect(true);
        }

        protected override void OnDeseletectButton()
        {
            base.OnDeseletectButton();
            EnableEffect(false);
        }

        public void ShowDifficultEffect()
        {
            // Dims the card while the overlay is open. ResetDifficultEffect undoes this, and
            // Refresh also puts alpha back to 1.
            _itemCanvasG.alpha = 0.5f;
            _imgAutoAlpha.enabled = false;
        }

        public void ResetDifficultEffect()
        {
            _itemCanvasG.alpha = 1f;
            _imgAutoAlpha.enabled = true;
        }

        private void EnableEffect(bool enable)
        {
            if (_imgAutoAlpha)
            {
                _imgAutoAlpha.enabled = enable;
                _imgAutoAlpha.ImgSelft.enabled = enable;
            }
        }
        
        public void Refresh(int soltIndex)
        {
            // The slot index is the item's list position, supplied by RebuildSaveFileItemS.
            SlotIndex = soltIndex;
            _itemCanvasG.alpha = 1f;

            gameData = Singleton<SaveDataManager>.Instance.GetGameData(SlotIndex);
            if (gameData == null)
            {
                Empty();
            }
            else
            {
                RefreshData(gameData);
            }
        }

        private void RefreshData(GameRuntimeData data)
        {
            // The save time string is parsed with invariant culture; a string that does not parse
            // makes DateTime.Parse throw a FormatException.
            SaveDataTime = DateTime.Parse(data.SaveTime, System.Globalization.CultureInfo.InvariantCulture);
            // Filled slots always get the red difficulty background; Empty uses the none sprite.
            ImageExtend.OrderSetSprite(_imgDifficulty, "SaveFileDifficultyRed");

            // On the CN platform the difficulty badge stays upright with a 40x50 text box.
            // Elsewhere it is rotated 90 degrees with a 200x50 text box.
            if (StaticPlatform.IsCN)
            {
                _rtransDifficulty.localEulerAngles = Vector3.zero;
                _rtransDifficultyTxt.sizeDelta = new Vector2(40, 50);
            }
            else
            {
                _rtransDifficulty.localEulerAngles = new Vector3(0, 0, 90);
                _rtransDifficultyTxt.sizeDelta = new Vector2(200, 50);
            }
            _difficultyLv.SetMultipleLText(XUtil.GetDifficultyMLId((EDifficultyType)data.CharaData.Difficulty));
            // The protagonist picks the name sprite and which of the two title icons is enabled;
            // None hides all three.
            EProtagnist character = data.CharaData.CharacterEnum;
            switch (character)
            {
                case EProtagnist.None:
                    _nameIcon.enabled = false;
                    _titleIcon_lyc.enabled = false;
                    _titleIcon_xhx.enabled = false;
                    break;
                case EProtagnist.LuYunChuan:
                    ImageExtend.OrderSetSprite(_nameIcon, "LYCNameIcon");
                    _titleIcon_lyc.enabled = true;
                    _titleIcon_xhx.enabled = false;
                    break;
                case EProtagnist.XiaHouXue:
                    ImageExtend.OrderSetSprite(_nameIcon, "XHXNameIcon");
                    _titleIcon_lyc.enabled = false;
                    _titleIcon_xhx.enabled = true;
                    break;
            }

            //chapterId == -1 means that the character have never played that level before.
            int chapterId = -1;
            string tutorial = string.Empty;
            string cpt = string.Empty;
            string chapterName = string.Empty;

            // Chapter details are filled only when the character's PlayedTime is above zero.
            if (data.CharaData.PlayedTime > 0)
            {
                chapterId = data.CharaData.ChapterIndex;
                tutorial = Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(1205f);
                cpt = string.Format(Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(1043f), chapterId);
                chapterName = Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(XUtil.GetPageNameLanguageId(data.CharaData.PageId));
                // Chapter 0 shows the tutorial label. Other chapters format text 1043 with the
                // chapter number; for example, ChapterIndex 3 gives that formatted text, a space,
                // then the page name.
                _chapterName.text = (data.CharaData.ChapterIndex == 0 ? tutorial : cpt) + " " + chapterName;
                // A cleared save shows the clear badge and text 1111; otherwise both are cleared.
                if (data.CharaData.Cleared)
                {
                    _chapterClear.enabled = true;
                    _textMeshNewWorld.SetMultipleLText(1111);
                }
                else
                {
                    _chapterClear.enabled = false;
                    _textMeshNewWorld.EmptyLText();
                }
                switch (character)
                {
                    case EProtagnist.None:
                        break;
                    case EProtagnist.LuYunChuan:
                        // The sprite name is built from the character prefix and chapter number,
                        // for example "SaveFileChapter_lyc3" for chapter 3.
                        ImageExtend.OrderSetImage(_chapterIcon,("SaveFileChapter_lyc"+chapterId));
                        break;
                    case EProtagnist.XiaHouXue:
                        ImageExtend.OrderSetImage(_chapterIcon,("SaveFileChapter_xhx"+chapterId));
                        break;
                }
            }

            // Play time is in seconds and cut to int; hours run past a day, e.g. 90061 s
            // shows 25:01:01.
            var ts = new TimeSpan(0, 0, (int)(data.PlayedTime));
            _playTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
            // The save time string is shown as stored, not reformatted from the parsed DateTime.
            _saveTime.text = data.SaveTime;
            _worlds.SetMultipleLText(1042, MultipleLanguageParam.GetParame(data.CharaData.Worlds, ELanguageParamType.Number));
        }

        public void Empty()
        {
            // Zero ticks is the smallest DateTime, so any real save outranks an empty slot in
            // SelectLastSaveFile.
            SaveDataTime = new DateTime(0);
            ImageExtend.OrderSetSprite(_imgDifficulty, "SaveFileDifficultyNone");
            _difficultyLv.EmptyLText();
            _playTime.EmptyLText();
            _saveTime.EmptyLText();
            _worlds.EmptyLText();

            _textMeshNewWorld.EmptyLText();
            _titleIcon_lyc.enabled = false;
            _titleIcon_xhx.enabled = false;
            _chapterIcon.enabled = false;
            _chapterClear.enabled = false;
            _nameIcon.enabled = false;

            _chapterName.EmptyLText();
        }
    }

    /// <summary>
    /// Wraps the difficulty overlay transform. Focusing a button sets CurrDifficulty, its highlight
    /// and its description, and clicking any button runs the action registered through AddClickAct.
    /// </summary>
    public class SelectDifficulty
    {
        private Transform _transform;
        private GameObject _selectDifficultyObj;
        private XTextMeshUGUI _txtSelectEasy;
        private XTextMeshUGUI _txtSelctNormal;
        private XTextMeshUGUI _txtSelctDifficulty;
        private XTextMeshUGUI _txtDescription;

        private XButton _btnEasy;
        private XButton _btnNormal;
        private XButton _btnDifficulty;
        private Image _imgEasy;
        private Image _imgNormal;
        private Image _imgDifficulty;
        /// <summary>
        /// Starts as Normal, but Hide resets it to Easy and ShowPosition focuses the Easy button.
        /// </summary>
        public int CurrDifficulty = (int)EDifficultyType.Normal;
        private Action _OnClickAct;

        public SelectDifficulty(Transform transform)
        {
            // All lookups and listener wiring happen only when the transform exists.
            if (transform)
            {
                _transform = transform;
                _selectDifficultyObj = _transform.gameObject;
                _btnEasy = _transform.FindComponentAtPath<XButton>("Easy");
                _btnNormal = _transform.FindComponentAtPath<XButton>("Normal");
                _btnDifficulty = _transform.FindComponentAtPath<XButton>("Difficulty");
                _txtSelectEasy = _transform.FindComponentAtPath<XTextMeshUGUI>("Easy/Name");
                _txtSelctNormal = _transform.FindComponentAtPath<XTextMeshUGUI>("Normal/Name");
                _txtSelctDifficulty = _transform.FindComponentAtPath<XTextMeshUGUI>("Difficulty/Name");
                _txtDescription = _transform.FindComponentAtPath<XTextMeshUGUI>("Description");
                _imgEasy = transform.FindComponentAtPath<Image>("Easy/Select");
                _imgNormal = transform.FindComponentAtPath<Image>("Normal/Select");
                _imgDifficulty = transform.FindComponentAtPath<Image>("Difficulty/Select");

                _btnEasy.AddOnSelectAct(OnSelectEasy);
                _btnNormal.AddOnSelectAct(OnSelectNormal);
                _btnDifficulty.AddOnSelectAct(OnSelectDifficulty);

                _btnEasy.onClick.AddListener(OnClickDifficulty);
                _btnNormal.onClick.AddListener(OnClickDifficulty);
                _btnDifficulty.onClick.AddListener(OnClickDifficulty);
                // Labels are set once, then the overlay starts hidden.
                Refresh();
                Hide();
            }
        }

        private void Refresh()
        {
            _txtSelectEasy.SetMultipleLText(XUtil.GetDifficultyMLId(EDifficultyType.Easy));
            _txtSelctNormal.SetMultipleLText(XUtil.GetDifficultyMLId(EDifficultyType.Normal));
            _txtSelctDifficulty.SetMultipleLText(XUtil.GetDifficultyMLId(EDifficultyType.Difficulty));
        }

        public void AddClickAct(Action act)
        {
            // Removing before adding keeps a single copy when the same action is registered twice.
            _OnClickAct -= act;
            _OnClickAct += act;
        }

        private void OnClickDifficulty()
        {
            if (_OnClickAct != null)
            {
                _OnClickAct();
            }
        }

        private void OnSelectDifficulty()
        {
            CurrDifficulty = (int)EDifficultyType.Difficulty;
            _imgEasy.enabled = false;
            _imgNormal.enabled = false;
            _imgDifficulty.enabled = true;
            _txtDescription.SetMultipleLText(GetDifficultyDescriptionMLId(EDifficultyType.Difficulty));
        }

        private void OnSelectNormal()
        {
            CurrDifficulty = (int)EDifficultyType.Normal;
            _imgEasy.enabled = false;
            _imgNormal.enabled = true;
            _imgDifficulty.enabled = false;
            _txtDescription.SetMultipleLText(GetDifficultyDescriptionMLId(EDifficultyType.Normal));
        }

        private void OnSelectEasy()
        {
            CurrDifficulty = (int)EDifficultyType.Easy;
            _imgEasy.enabled = true;
            _imgNormal.enabled = false;
            _imgDifficulty.enabled = false;
            _txtDescription.SetMultipleLText(GetDifficultyDescriptionMLId(EDifficultyType.Easy));
        }

        private int GetDifficultyDescriptionMLId(EDifficultyType difficulty)
        {
            // Easy maps to 1345, Normal to 1346 and any other value to 1347.
            return difficulty == EDifficultyType.Easy ? 1345 : (difficulty == EDifficultyType.Normal ? 1346 : 1347);
        }

        public void Hide()
        {
            CurrDifficulty = (int)EDifficultyType.Easy;
            _selectDifficultyObj.SetActive(false);
        }

        public void ShowPosition(SaveFileItem fileItem)
        {
            // Resets local properties, scales the overlay to 1.2, moves it onto the item's world
            // position, shows it and puts focus on Easy.
            _transform.ResetLocalPropertyS();
            _transform.localScale = Vector3.one * 1.2f;
            _transform.position = fileItem.Transform.position;
            _selectDifficultyObj.SetActive(true);
            _btnEasy.Select();
        }

        private void UpdateDifficutly(SaveFileItem fileItem)
        {

            bool isUnlockDifficult = false;
            //查看当前难度是否解锁
            if (isUnlockDifficult)
            {
                _btnDifficulty.enabled = true;
                _txtSelctDifficulty.color = Color.white;
            }
            else
            {
                _btnDifficulty.enabled = false;
                _txtSelctDifficulty.color = Color.gray;
            }
        }
    }
}
