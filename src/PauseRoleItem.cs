/*
 * A UI slot that shows one Artifact.Artifact as an icon, a selection highlight and a worn marker,
 * and passes select and click events from its XButton to callbacks registered by an owner. Setup
 * is lazy: InitView runs once, from Awake or from whichever public member first needs the cached
 * parts, and looks up child components by fixed paths. The _refreshFx flag ties clicks and canvas
 * raising to the highlight: after a click or UpperCanvas, selection changes no longer toggle
 * SelectFx until Select or LowerCanvas turns the flag back on. Refresh fills the slot and Clear
 * empties it.
 */
using Artifact;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 神器单元
/// </summary>
public class PauseRoleItem : MonoBehaviour
{
    private Image _imgBtnSelf;
    private Image _imgSelectFx;
    private Image _imgArtifactIcon;
    private Image _imgWearFx;
    private CheckNewModule _checkModule;
    private Canvas _canvas;
    private XButton _btnSelf;

    private Action<PauseRoleItem> _actSelect;
    private Action<PauseRoleItem> _actClick;
    /// <summary>
    /// When false, select and deselect leave the SelectFx image as it is; it starts true.
    /// </summary>
    private bool _refreshFx = true;
    /// <summary>
    /// Guards InitView so lookups and listener registration happen only once.
    /// </summary>
    private bool _bInit;
    private CheckNewModule_Scale _moduleScale;

    public Artifact.Artifact ArtifactVo { get; private set; }
    public RectTransform RTransform { get; private set; }
    /// <summary>
    /// Calls InitView so the button is available even before Awake has run.
    /// </summary>
    public XButton ItemButton {
        get {
            InitView();
            return _btnSelf;
        }
    }

    private void Awake()
    {
        InitView();
    }

    private void InitView()
    {
        if (!_bInit)
        {
            _bInit = true;
            _moduleScale = gameObject.GetComponent<CheckNewModule_Scale>();
            RTransform = GetComponent<RectTransform>();
            _imgBtnSelf = GetComponent<Image>();
            _imgSelectFx = transform.FindComponentAtPath<Image>("SelectFx");
            _imgArtifactIcon = transform.FindComponentAtPath<Image>("UppRoot/Skill");
            _imgWearFx = transform.FindComponentAtPath<Image>("UppRoot/WearFx");

            _canvas = transform.FindComponentAtPath<Canvas>("UppRoot");
            _checkModule = transform.FindComponentAtPath<CheckNewModule>("UppRoot/New");
            _btnSelf = transform.GetComponent<XButton>();
            // Registered inside the one-time guard; running this block twice would fire each
            // handler twice per event.
            _btnSelf.onClick.AddListener(OnClickItem);
            _btnSelf.AddOnSelectAct(OnSelectItem);
            _btnSelf.AddOnDeselectAct(OnDeSelectItem);
        }
    }

    public void SetNavigation(XButton top, XButton bottom, XButton left, XButton right)
    {
        // No InitView call here, so before initialisation this does nothing.
        if (_btnSelf != null)
        {
            _btnSelf.navigation = new UnityEngine.UI.Navigation
            {
                mode = UnityEngine.UI.Navigation.Mode.Explicit,
                selectOnUp = top,
                selectOnDown = bottom,
                selectOnLeft = left,
                selectOnRight = right
            };
        }
    }

    /// <summary>
    /// 取消选择处理
    /// </summary>
    private void OnDeSelectItem()
    {
        if (_refreshFx)
        {
            _imgSelectFx.enabled = false;
        }
    }

    /// <summary>
    ///  选中处理
    /// </summary>
    private void OnSelectItem()
    {
        if (_refreshFx)
        {
            _imgSelectFx.enabled = true;
        }
        
        if (_actSelect != null)
        {
            _actSelect(this);
        }
    }

    /// <summary>
    /// 点击处理
    /// </summary>
    private void OnClickItem()
    {
        // Freezes the highlight, so deselect events that follow a click keep SelectFx shown until
        // Select or LowerCanvas resets the flag.
        _refreshFx = false;
        if (_actClick != null)
        {
            _actClick(this);
        }
    }

    /// <summary>
    /// 更改按钮可交互性
    /// </summary>
    public void EnableButton(bool active)
    {
        InitView();
        _imgBtnSelf.raycastTarget = active;
        _btnSelf.interactable = active;
    }

    /// <summary>
    /// 层级提升
    /// </summary>
    public void UpperCanvas()
    {
        _refreshFx = false;
        // With overrideSorting on, UppRoot draws at sortingOrder 20000, above canvases with a
        // lower order; LowerCanvas only turns the override off and leaves the order value.
        _canvas.overrideSorting = true;
        _canvas.sortingOrder = 20000;
    }

    /// <summary>
    /// 层级下降
    /// </summary>
    public void LowerCanvas()
    {
        _refreshFx = true;
        _canvas.overrideSorting = false;
    }

    public void AddClickAct(Action<PauseRoleItem> action)
    {
        // Removing before adding keeps each delegate registered at most once, so adding the same
        // action twice still gives one call.
        _actClick -= action;
        _actClick += action;
    }

    public void AddSelectAct(Action<PauseRoleItem> action)
    {
        _actSelect -= action;
        _actSelect += action;
    }

    /// <summary>
    /// 选择
    /// </summary>
    public void Select()
    {
        InitView();
        // Set before selecting so the resulting OnSelectItem shows the highlight.
        _refreshFx = true;
        _btnSelf.Select();
        _btnSelf.ForceHighlight();
    }

    /// <summary>
    /// 设置被选中时是否播放按钮音效
    /// </summary>
    /// <param name="valid"></param>
    public void SetPlaySoundOnSelect(bool valid)
    {
        InitView();
        _btnSelf.PlaySoundOnSelect = valid;
    }

    public void Clear()
    {
        InitView();
        _imgSelectFx.enabled = false;
        _imgArtifactIcon.enabled = false;
        _imgWearFx.enabled = false;
        ArtifactVo = null;
        // Both checkers go back to None and 0 so neither still refers to the removed artifact.
        _moduleScale.CheckModule = ENewModule.None;
        _moduleScale.CheckId = 0;
        _checkModule.CheckModule = ENewModule.None;
        _checkModule.CheckId = 0;
    }

    /// <summary>
    /// 刷新显示
    /// </summary>
    /// <param name="artifact"></param>
    public void Refresh(Artifact.Artifact artifact)
    {
        InitView();
        ArtifactVo = artifact;
        // ArtifactVo is assigned first because UpdateView and UpdateWearState both read it.
        UpdateView();
        UpdateWearState();
        if(ArtifactVo != null)
        {
            _checkModule.CheckModule = ENewModule.Artifact;
            _checkModule.CheckId = artifact.BaseSkillId;
            _moduleScale.CheckModule = ENewModule.Artifact;
            _moduleScale.CheckId = artifact.BaseSkillId;
        }
    }

    public void UpdateWearState()
    {
        // Unity's object test is false when the image is missing or destroyed.
        if (_imgWearFx)
        {
            bool isInUse = false;
            var arr = Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactSlots;
            string one = string.Empty;
            for (int i = 0; i < arr.Length; i++)
            {
                one = arr[i];
                // Worn means some non-empty slot equals UniqueName; with slots {"", "A"} and
                // UniqueName "A" the loop stops at index 1 with true, and with no artifact it
                // stays false.
                if (!string.IsNullOrEmpty(one) && ArtifactVo != null && string.Equals(one, ArtifactVo.UniqueName))
                {
                    isInUse = true;
                    break;
                }
            }
            _imgWearFx.enabled = isInUse;
        }
    }

    private void UpdateView()
    {
        if (_imgArtifactIcon != null)
            _imgArtifactIcon.OrderSetSprite(ArtifactVo.IconNameWindow, false);
    }
}
