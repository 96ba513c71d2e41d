/*
 * Drives the pause menu's artifact page: a ring of artifact items laid out on a circle, a slot bar
 * of equipped artifacts, and a pop-up panel with wear and skill buttons. Showing the menu rebuilds
 * the ring from the current protagonist's saved artifacts and enters artifact-selection mode.
 * Clicking an item opens the panel; wearing moves focus to the slot bar, where selecting a slot
 * previews the swap and clicking it writes the slots into save data, while cancel discards the
 * preview. _currProgress decides which of the ring and the slot bar have live buttons, and
 * joystick directions pick ring items by angle.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 暂停菜单之角色树
/// </summary>
public class PauseRoleMenu : MenuBase
{
    /// <summary>
    /// Distance in anchored units from the ring centre to each artifact item.
    /// </summary>
    public float CircleRadius;

    /// <summary>
    /// Which group accepts input: Artifact enables ring items only, Slot enables slot buttons only,
    /// and None disables both while the control panel is open.
    /// </summary>
    private ESelectProgress _currProgress;

    private XTextMeshUGUI _txtName;

    private XTextMeshUGUI _txtDescription;

    private Image _imgUArrow;

    private Image _imgRArrow;

    private Image _imgDArrow;

    private Image _imgLArrow;

    /// <summary>
    /// Joystick axis values stored by HandleJoyInputCommand during a frame, then read and zeroed in
    /// OnLateUpdate.
    /// </summary>
    private float _upValue;

    private float _downValue;

    private float _leftValue;

    private float _rightVlaue;

    /// <summary>
    /// 最少存在的神器位置数量
    /// </summary>
    public int MinArtifactItemCount = 7;
    /// <summary>
    /// 神器集合
    /// </summary>
    private List<PauseRoleItem> _validItmes = new List<PauseRoleItem>();

    /// <summary>
    /// The wear/skill pop-up panel; it shares _artifactSlotCtrl so the wear button can change the
    /// slot bar.
    /// </summary>
    private ControlList _ControlList;

    /// <summary>
    /// 最后选择的神器UI
    /// </summary>
    private PauseRoleItem _lastSelectItem;

    private ArtifactSlotCtrl _artifactSlotCtrl;

    /// <summary>
    /// 所有的神器位置[包含空]
    /// </summary>
    private PauseRoleItem[] _artifactItems;

    /// <summary>
    /// Guards InitView so the lookups and callback wiring run once, whichever of Awake or OnShow
    /// comes first.
    /// </summary>
    private bool m_bInitView;

    private void Awake()
    {
        InitView();
    }

    /// <summary>
    /// Save data is written on close only when no battle is running.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        if (!Singleton<BattleManager2D>.Instance.IsInBattle)
            Singleton<SaveDataManager>.Instance.SaveCurrentData();
    }

    protected override void OnShow()
    {
        // InitView must come before Clear, which reads the text, arrow and slot references it
        // looks up.
        InitView();
        base.OnShow();
        Clear();
        RebuildSkillItemS();
        SetSelectProgress(ESelectProgress.Artifact);
    }

    private void InitView()
    {
        if (!m_bInitView)
        {
            m_bInitView = true;
            // All PauseRoleItem children of ArtifactList in hierarchy order; this order sets each
            // item's ring position and its navigation neighbours.
            _artifactItems = transform.Find("ArtifactList").GetComponentsInChildren<PauseRoleItem>();
            _artifactSlotCtrl = new ArtifactSlotCtrl(transform.Find("ArtifactSlot"));
            _artifactSlotCtrl.AddSelectAct(OnSelectASlot);
            _artifactSlotCtrl.AddClickAct(OnClickASlot);
            _imgUArrow = transform.FindComponentAtPath<Image>("ArtifactSlot/UArrow");
            _imgRArrow = transform.FindComponentAtPath<Image>("ArtifactSlot/RArrow");
            _imgDArrow = transform.FindComponentAtPath<Image>("ArtifactSlot/DArrow");
            _imgLArrow = transform.FindComponentAtPath<Image>("ArtifactSlot/LArrow");
            _ControlList = new ControlList(transform.Find("ControlList"), _artifactSlotCtrl);
            _ControlList.AddSkillClickAct(OnControlOpenSkill);
            _ControlList.AddWearClickAct(OnControlWear);
            _ControlList.AddShowAct(OnControlShow);
            _ControlList.AddHideAct(OnControlHide);
            _txtName = transform.FindComponentAtPath<XTextMeshUGUI>("DescriptionBg/Name");
            _txtDescription = transform.FindComponentAtPath<XTextMeshUGUI>("DescriptionBg/Descrition");
        }
    }

    /// <summary>
    /// Blanks the page: empties the texts, closes the panel, hides all four slot arrows and reloads
    /// the slot bar.
    /// </summary>
    private void Clear()
    {
        _txtName.EmptyLText();
        _txtDescription.EmptyLText();
        if (_ControlList != null)
            _ControlList.Hide();
        _imgUArrow.enabled = _imgLArrow.enabled = _imgDArrow.enabled = _imgRArrow.enabled = false;
        _artifactSlotCtrl.Refresh();
    }

    private void SetSelectProgress(ESelectProgress progress)
    {
        _currProgress = progress;

        switch (_currProgress)
        {
            case ESelectProgress.Artifact:
                {
                    EnableArtifactItem(true);
                    _artifactSlotCtrl.EnableSlotItem(false);
                }
                break;
            case ESelectProgress.Slot:
                {
                    EnableArtifactItem(false);
                    _artifactSlotCtrl.EnableSlotItem(true);
                }
                break;
            case ESelectProgress.None:
                {
                    EnableArtifactItem(false);
                    _artifactSlotCtrl.EnableSlotItem(false);
                }
                break;
        }
    }

    private void EnableArtifactItem(bool active)
    {
        if (_artifactItems != null)
        {
            PauseRoleItem item = null;
            for (int i = 0; i < _artifactItems.Length; i++)
            {
                item = _artifactItems[i];
                if (item != null)
                    item.EnableButton(active);
            }
        }
    }

    private void HandleJoyInputCommand(InputCommandState inCmdState)
    {
        // Axis values are stored only in artifact mode and only for joystick input; other input
        // types are left alone here.
        if (_currProgress == ESelectProgress.Artifact)
        {
            if (inCmdState.joystick == EInputType.Joystick)
            {
                switch (inCmdState.InputCommand)
                {
                    case EInGameCommand.Game_RightArrow:
                    case EInGameCommand.UI_Right:
                        _rightVlaue = inCmdState.joyValue;
                        inCmdState.Do();
                        break;
                    case EInGameCommand.Game_LeftArrow:
                    case EInGameCommand.UI_Left:
                        _leftValue = inCmdState.joyValue;
                        inCmdState.Do();
                        break;
                    case EInGameCommand.Game_UpArrow:
                    case EInGameCommand.UI_Up:
                        _upValue = inCmdState.joyValue;
                        inCmdState.Do();
                        break;
                    case EInGameCommand.Game_DownArrow:
                    case EInGameCommand.UI_Down:
                        _downValue = inCmdState.joyValue;
                        inCmdState.Do();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Turns the frame's stored axis values into a direction and selects the ring item that points
    /// most nearly that way. The sign tests accept right and up as positive and left and down as
    /// negative, so opposite pushes partly cancel out in x and y.
    /// </summary>
    protected override void OnLateUpdate()
    {
        base.OnLateUpdate();
        if (_currProgress == ESelectProgress.Artifact)
        {
            if (_upValue > 0f || _downValue < 0f || _leftValue < 0f || _rightVlaue > 0f)
            {
                float x = _rightVlaue + _leftValue;
                float y = _upValue + _downValue;
                //注意按键和摇杆的值不同，这里必须单位化
                Vector2 dir = new Vector2(x, y).normalized;
                // Best dot product so far; starting at 0 means an item more than 90 degrees away
                // from the input is never chosen.
                float temp = 0f;
                //遍历神器位置，找出朝向最相近的位置
                PauseRoleItem itItem = null;

                Vector2 itDir = Vector2.zero;
                PauseRoleItem item = null;
                for (int i = 0; i < _validItmes.Count; i++)
                {
                    item = _artifactItems[i];
                    if (item != null)
                    {
                        itDir = item.RTransform.anchoredPosition.normalized;
                        // The dot product of two unit vectors is the cosine of the angle between
                        // them: input (1,0) against an item at (70,70) gives about 0.707, while an
                        // item straight up at (0,100) gives 0, which is not greater than 0.
                        float angle = Vector2.Dot(itDir, dir);
                        if (angle > temp)
                        {
                            temp = angle;
                            itItem = item;
                        }
                    }
                }
                if (itItem != null)
                    itItem.Select();
                //关闭三角指示
                _imgUArrow.enabled = _imgLArrow.enabled = _imgDArrow.enabled = _imgRArrow.enabled = false;
            }
        }
        // Zeroed every frame, so a direction counts only in the frame in which it was reported.
        _upValue = _downValue = _leftValue = _rightVlaue = 0f;
    }

    /// <summary>
    /// Joystick axes are captured first. A cancel or escape press then steps back one level: with
    /// the panel open it closes the panel and returns to the ring; in slot mode it discards the
    /// previewed slot change and returns to the ring. The base handler always runs afterwards.
    /// </summary>
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        HandleJoyInputCommand(inCmdState);
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Cancel:
            case EInGameCommand.UI_Escape:
                {
                    if (inCmdState.InputState == EInputState.Press)
                    {
                        if (_ControlList != null && _ControlList.IsActive)
                        {
                            SetSelectProgress(ESelectProgress.Artifact);
                            _ControlList.Hide();
                            ResetItemSorting();
                            SelectArtifactItem();
                            inCmdState.Do();
                        }
                        else if (_currProgress == ESelectProgress.Slot)
                        {
                            //取消一切更改
                            if (_artifactSlotCtrl != null)
                            {
                                _artifactSlotCtrl.CancelSlots();
                            }
                            SetSelectProgress(ESelectProgress.Artifact);
                            SelectArtifactItem();
                            inCmdState.Do();
                        }
                        else
                        {

                        }
                    }
                }
                break;
        }
        base.HandleInputCommand(inCmdState);
    }

    /// <summary>
    /// Runs after the slot click has already saved the slots, so the items refresh their worn state
    /// from the new save data.
    /// </summary>
    private void OnClickASlot(PauseRole_ArtifactSlotItem item)
    {
        SetSelectProgress(ESelectProgress.Artifact);
        UpdateItemWearState();
        SelectArtifactItem();
    }

    /// <summary>
    /// Shows only the arrow that matches the selected slot's index: 0 up, 1 right, 2 down, 3 left;
    /// any other index hides all four.
    /// </summary>
    private void OnSelectASlot(PauseRole_ArtifactSlotItem item)
    {
        _imgUArrow.enabled = (item.Index == 0);
        _imgRArrow.enabled = (item.Index == 1);
        _imgDArrow.enabled = (item.Index == 2);
        _imgLArrow.enabled = (item.Index == 3);
    }

    /// <summary>
    /// While the panel is open, ring items stop playing their select sound; closing the panel turns
    /// it back on.
    /// </summary>
    private void OnControlHide(Artifact.Artifact artifact)
    {
        SetSelectSoundItems(true);
    }

    private void SetSelectSoundItems(bool valid)
    {
        if (_artifactItems != null)
        {
            PauseRoleItem item = null;
            for (int i = 0; i < _artifactItems.Length; i++)
            {
                item = _artifactItems[i];
                if (item != null)
                    item.SetPlaySoundOnSelect(valid);
            }
        }
    }

    private void OnControlShow(Artifact.Artifact artifact)
    {
        SetSelectSoundItems(false);
    }

    /// <summary>
    /// Called by the panel's wear button. True means an artifact was put into a preview slot, so
    /// focus moves to the slot bar. False means one was taken off and saved at once, so the items
    /// refresh their worn state and focus returns to the last ring item.
    /// </summary>
    private void OnControlWear(bool isTakeOn)
    {
        if (_ControlList != null)
        {
            _ControlList.Hide();
        }
        ResetItemSorting();
        if (isTakeOn)
        {
            SetSelectProgress(ESelectProgress.Slot);
        }
        else
        {
            SetSelectProgress(ESelectProgress.Artifact);
            UpdateItemWearState();
            SelectArtifactItem();
        }
    }

    private void UpdateItemWearState()
    {
        if (_artifactItems != null)
        {
            PauseRoleItem item = null;
            for (int i = 0; i < _artifactItems.Length; i++)
            {
                item = _artifactItems[i];
                if (item != null)
                    item.UpdateWearState();
            }
        }
    }

    /// <summary>
    /// Removes the artifact's base skill from GameInfo's ArtifactTree module list, closes the panel
    /// and opens the skill window, which receives the artifact in its ready callback.
    /// </summary>
    private void OnControlOpenSkill(Artifact.Artifact artifact)
    {
        Singleton<GameInfo>.Instance.RemoveModule(ENewModule.ArtifactTree, artifact.BaseSkillId);
        if (_ControlList != null)
        {
            _ControlList.Hide();
        }
        if (artifact != null)
        {
            Singleton<UIManager>.Instance.ShowUI<ArtifactSkillWindow>(EMenuType.ArtifactSkillWindow, (w, info) =>
            {
                if (w)
                    w.RefreshArtifact(artifact);
            });
        }
    }

    /// <summary>
    /// Items without an artifact are ignored. Otherwise every canvas is lowered, the clicked item
    /// is raised above the others, and both the ring and the slot bar are disabled while the panel
    /// is open.
    /// </summary>
    private void OnClickItem(PauseRoleItem item)
    {
        ResetItemSorting();
        if (item != null && item.ArtifactVo != null)
        {
            item.UpperCanvas();
            if (_ControlList != null)
            {
                SetSelectProgress(ESelectProgress.None);
                _ControlList.Show(item);
            }
        }
    }

    public enum ESelectProgress
    {
        None,
        Artifact,
        Slot
    }

    /// <summary>
    /// The ring layout is rebuilt only when the number of ring items differs from the saved
    /// artifact count or the ring is empty; the artifact data is refreshed every time.
    /// </summary>
    private void RebuildSkillItemS()
    {
        if (Singleton<SaveDataManager>.Instance.CurrProtagData != null)
        {
            int currArtifactCount = _validItmes.Count;
            int dataArtifactCount = Singleton<SaveDataManager>.Instance.CurrProtagData.Artifacts.Count;
            if (currArtifactCount != dataArtifactCount || currArtifactCount == 0)
            {
                ClearArtifactItems();
                SetArtifactItemPoints();
                SetArtifactNavigation();
            }
        }
        SetArtifactData();
    }

    /// <summary>
    /// True when the artifact's UniqueName matches the configured main artifact of the current
    /// protagonist; any other protagonist gives false.
    /// </summary>
    private bool IsProtagMainArtifact(Artifact.Artifact art)
    {
        var protagEnum = Singleton<SaveDataManager>.Instance.CurrProtagData.CharacterEnum;
        if (protagEnum == EProtagnist.LuYunChuan)
        {
            return string.Equals(art.UniqueName, XUtil.GetRealseCfg().LYCArtifactMain);
        }
        else if (protagEnum == EProtagnist.XiaHouXue)
        {
            return string.Equals(art.UniqueName, XUtil.GetRealseCfg().XHXArtifactMain);
        }
        return false;
    }

    /// <summary>
    /// Fills the ring items in order. With an exercise artifact, only the first item shows it and
    /// the rest are cleared. Otherwise one enumerator over the saved artifacts is shared by all
    /// items, so each item takes the next artifact that is not the protagonist's main one, and
    /// every item left after the enumerator runs out is cleared.
    /// </summary>
    private void SetArtifactData()
    {
        if (Singleton<SaveDataManager>.Instance.CurrProtagData != null)
        {
            if (Singleton<GameInfo>.Instance.HasExerciseArtifact)
            {
                Artifact.Artifact artifact = Singleton<GameInfo>.Instance.ExerciseArtifact;
                if (artifact != null)
                {
                    PauseRoleItem item = null;
                    for (int i = 0; i < _validItmes.Count; i++)
                    {
                        item = _validItmes[i];
                        item.AddClickAct(OnClickItem);
                        item.AddSelectAct(OnSelectItem);
                        if (i == 0)
                            item.Refresh(artifact);
                        else
                            item.Clear();
                    }
                }
            }
            else
            {
                var dic = Singleton<SaveDataManager>.Instance.CurrProtagData.Artifacts;
                var e = dic.GetEnumerator();
                PauseRoleItem item = null;
                for (int i = 0; i < _validItmes.Count; i++)
                {
                    item = _validItmes[i];
                    item.AddClickAct(OnClickItem);
                    item.AddSelectAct(OnSelectItem);
                    Artifact.Artifact art = null;
                    // MoveNext continues from where the previous item stopped, so no artifact is
                    // shown twice.
                    while (e.MoveNext())
                    {
                        if (!IsProtagMainArtifact(e.Current.Value))
                        {
                            art = e.Current.Value;
                            break;
                        }
                    }
                    if (art != null)
                        item.Refresh(art);
                    else
                        item.Clear();
                }
            }

            // Focus goes back to the last selected item, or to the first ring item if none was
            // selected.
            if (_lastSelectItem != null)
                _lastSelectItem.Select();
            else if (_validItmes.Count > 0)
                _validItmes[0].Select();
        }
    }

    /// <summary>
    /// Links each ring item to its neighbours by index, with wrap-around: the up target is index
    /// i+1 and the down target is i-1. With 7 items, item 6 gets 0 and 5, and item 0 gets 1 and 6.
    /// </summary>
    private void SetArtifactNavigation()
    {
        int count = _validItmes.Count;
        int max = count - 1;
        PauseRoleItem item = null;
        XButton upNext = null;
        XButton downNext = null;
        for (int i = 0; i < count; i++)
        {
            item = _validItmes[i];
            if (item != null)
            {
                int upNextIndex = GetArtifactIndex(i, 1, max);
                int downNextIndex = GetArtifactIndex(i, -1, max);
                if (upNextIndex < count)
                    upNext = _validItmes[upNextIndex].ItemButton;
                if (downNextIndex < count)
                    downNext = _validItmes[downNextIndex].ItemButton;
                item.SetNavigation(null, null, upNext, downNext);
            }
        }
    }

    /// <summary>
    /// Steps the index by fact and jumps to the other end when it passes an end: with max 6, 6+1
    /// gives 0 and 0-1 gives 6.
    /// </summary>
    private int GetArtifactIndex(int index, int fact, int max)
    {
        int ret = index + fact;

        if (ret < 0)
            ret = max;

        if (ret > max)
            ret = 0;
        return ret;
    }

    /// <summary>
    /// 根据最大神器值去设置所有神器节点的位置
    /// </summary>
    private void SetArtifactItemPoints()
    {
        // The ring size is the larger of MinArtifactItemCount and one less than the saved artifact
        // count, and only the first that many item objects become valid. For example, 10 saved
        // artifacts give max(7, 9) = 9 positions, 360/9 = 40 degrees apart.
        if (Singleton<SaveDataManager>.Instance.CurrProtagData != null)
        {
            _validItmes.Clear();
            int count = Mathf.Max(MinArtifactItemCount, Singleton<SaveDataManager>.Instance.CurrProtagData.Artifacts.Count - 1);
            for (var i = 0; i < _artifactItems.Length; i++)
            {
                if (count > i)
                    _validItmes.Add(_artifactItems[i]);
            }
            ClearValidArtifactItems();
            float degree = 360f / count;

            Vector2 dir = Vector2.up;
            PauseRoleItem item = null;
            for (var i = 0; i < _artifactItems.Length; i++)
            {
                item = _artifactItems[i];
                // Rotating up by i*degree around the z axis puts item 0 at the top and each next
                // item further counterclockwise. Every item object is positioned, including those
                // outside the valid range.
                dir = Quaternion.Euler(Vector3.forward * i * degree) * Vector2.up;
                Vector2 pos = dir * CircleRadius;
                if (item != null)
                    item.RTransform.anchoredPosition = pos;
            }
        }
    }

    /// <summary>
    /// 隐藏不可用神器
    /// </summary>
    private void ClearValidArtifactItems()
    {
        // Activates each valid item and empties its content, undoing ClearArtifactItems for the
        // items the ring uses.
        PauseRoleItem item = null;
        for (int i = 0; i < _validItmes.Count; i++)
        {
            item = _validItmes[i];
            if (item != null)
            {
                if (!item.gameObject.activeSelf)
                    item.gameObject.SetActive(true);
                item.Clear();
            }
        }
    }

    /// <summary>
    /// Hides every ring item object; SetArtifactItemPoints then activates only the valid ones
    /// again.
    /// </summary>
    private void ClearArtifactItems()
    {
        PauseRoleItem item = null;
        for (int i = 0; i < _artifactItems.Length; i++)
        {
            item = _artifactItems[i];
            if (item != null)
            {
                if (item.gameObject.activeSelf)
                    item.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Lowers every item's canvas, undoing the UpperCanvas call made in OnClickItem.
    /// </summary>
    private void ResetItemSorting()
    {
        PauseRoleItem item = null;
        for (int i = 0; i < _artifactItems.Length; i++)
        {
            item = _artifactItems[i];
            if (item != null)
                item.LowerCanvas();
        }
    }

    /// <summary>
    /// Focuses the last ring item again and hides the slot arrows used in slot mode.
    /// </summary>
    private void SelectArtifactItem()
    {
        if (_lastSelectItem != null)
        {
            _lastSelectItem.Select();
        }
        _imgUArrow.enabled = _imgLArrow.enabled = _imgDArrow.enabled = _imgRArrow.enabled = false;
    }

    private void OnSelectItem(PauseRoleItem item)
    {
        // Name and description change only for items that hold an artifact. When the selection
        // moves to a different item, the panel closes and all canvases are lowered.
        if (item.ArtifactVo != null)
        {
            _txtName.SetMultipleLText(item.ArtifactVo.NameMLId);
            _txtDescription.SetMultipleLText(item.ArtifactVo.DescriptionMLId);
        }
        if (_lastSelectItem != item)
        {
            _lastSelectItem = item;
            if (_ControlList != null)
                _ControlList.Hide();
            ResetItemSorting();
        }
    }

    /// <summary>
    /// Pop-up panel for one artifact. A wear button either takes the artifact off or starts a slot
    /// edit, and a skill button hands the artifact to a listener; show, hide, wear and skill
    /// listeners are stored as delegates.
    /// </summary>
    public class ControlList
    {
        private Transform _transform;

        private XButton _btnWear;

        private XButton _btnSkill;

        private XTextMeshUGUI _txtWear;

        private XTextMeshUGUI _txtSkill;

        private CheckNewModule _checkModule;

        private Artifact.Artifact _artifact;

        private System.Action<Artifact.Artifact> _actSkill;

        private System.Action<bool> _actWear;

        private System.Action<Artifact.Artifact> _actShow;

        private System.Action<Artifact.Artifact> _actHide;

        private bool _isTakeOff;

        private ArtifactSlotCtrl _artifactSlotCtrl;

        public ControlList(Transform transform, ArtifactSlotCtrl slotCtrl)
        {
            _artifactSlotCtrl = slotCtrl;
            _transform = transform;
            _btnWear = transform.FindComponentAtPath<XButton>("content/Wear");
            _btnSkill = transform.FindComponentAtPath<XButton>("content/Skill");
            _txtWear = transform.FindComponentAtPath<XTextMeshUGUI>("content/Wear/Name");
            _txtSkill = transform.FindComponentAtPath<XTextMeshUGUI>("content/Skill/Name");
            _checkModule = transform.FindComponentAtPath<CheckNewModule>("content/Skill/New");
            // Both buttons' select and click sounds are turned off.
            _btnWear.PlaySoundOnSelect = _btnSkill.PlaySoundOnSelect = _btnWear.PlaySoundOnClick = _btnSkill.PlaySoundOnClick = false;
            _btnWear.AddOnSelectAct(OnSelectWear);
            _btnSkill.AddOnSelectAct(OnSelectSkill);

            _btnWear.AddOnDeselectAct(OnDeselectWear);
            _btnSkill.AddOnDeselectAct(OnDeselectSkill);
            _btnWear.onClick.AddListener(OnClickWear);
            _btnSkill.onClick.AddListener(OnClickSkill);
        }

        private void OnDeselectSkill()
        {
            _txtSkill.SetFontSize(17);
            _txtSkill.color = StaticColor.CustomGray;
        }

        private void OnDeselectWear()
        {
            _txtWear.SetFontSize(17);
            _txtWear.color = StaticColor.CustomGray;
        }

        private void OnSelectSkill()
        {
            _txtSkill.SetFontSize(25);
            _txtSkill.color = Color.white;
        }

        private void OnSelectWear()
        {
            _txtWear.SetFontSize(25);
            _txtWear.color = Color.white;
        }

        /// <summary>
        /// Counts as open when its own root object is active, whatever state its parents are in.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _transform != null && _transform.gameObject.activeSelf;
            }
        }

        private void OnClickSkill()
        {
            if (_actSkill != null)
            {
                _actSkill(_artifact);
            }
        }

        /// <summary>
        /// _isTakeOff was set by UpdateTxt when the panel was shown. A worn artifact is removed
        /// from save data at once; otherwise it goes into a preview slot.
        /// </summary>
        private void OnClickWear()
        {
            if (_isTakeOff)
            {
                _artifactSlotCtrl.RemoveSlot(_artifact);
                if (_actWear != null)
                {
                    _actWear(false);
                }
            }
            else if (_artifact != null)
            {
                _artifactSlotCtrl.AddSlotAndSelect(_artifact);
                if (_actWear != null)
                {
                    _actWear(true);
                }
            }
        }

        public void AddSkillClickAct(System.Action<Artifact.Artifact> act)
        {
            // Removing before adding keeps a handler from being subscribed twice when registration
            // is repeated.
            _actSkill -= act;
            _actSkill += act;
        }

        public void AddWearClickAct(System.Action<bool> act)
        {
            _actWear -= act;
            _actWear += act;
        }

        public void AddShowAct(System.Action<Artifact.Artifact> act)
        {
            _actShow -= act;
            _actShow += act;
        }

        public void AddHideAct(System.Action<Artifact.Artifact> act)
        {
            _actHide -= act;
            _actHide += act;
        }

        /// <summary>
        /// Moves the panel onto the clicked item and resets both labels to the unselected look,
        /// then selects one button so only it is highlighted. Simulated artifacts cannot be worn,
        /// so their wear button is hidden and the skill button gets focus.
        /// </summary>
        public void Show(PauseRoleItem artifactItem)
        {
            _artifact = artifactItem.ArtifactVo;
            _transform.position = artifactItem.RTransform.position;
            _transform.gameObject.SetActive(true);
            UpdateTxt();
            OnDeselectSkill();
            OnDeselectWear();
            if (_actShow != null)
            {
                _actShow(_artifact);
            }
            if (Singleton<GameInfo>.Instance.IsSimulateArtifact(_artifact.UniqueName))
            {
                _btnWear.gameObject.SetActive(false);
                _btnSkill.Select();
            }
            else
            {
                _btnWear.gameObject.SetActive(true);
                _btnWear.Select();
            }
            _checkModule.CheckModule = ENewModule.ArtifactTree;
            if (_artifact != null)
                _checkModule.CheckId = _artifact.BaseSkillId;
            Singleton<GameInfo>.Instance.RemoveModule(ENewModule.Artifact, _artifact.BaseSkillId);
        }

        public void Hide()
        {
            if (_actHide != null)
            {
                // The hide listener runs before the panel is deactivated and receives the artifact
                // shown last.
                _actHide(_artifact);
            }
            _transform.gameObject.SetActive(false);
            _checkModule.Clear();
        }

        /// <summary>
        /// Marks the artifact as worn when its UniqueName is found in any saved slot; the wear
        /// label then uses the take-off text id, and otherwise the wear text id.
        /// </summary>
        private void UpdateTxt()
        {
            _isTakeOff = false;
            var slots = Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactSlots;
            string slot = string.Empty;
            for (int i = 0; i < slots.Length; i++)
            {
                slot = slots[i];
                if (!string.IsNullOrEmpty(slot) && _artifact != null)
                {
                    if (string.Equals(slot, _artifact.UniqueName))
                    {
                        _isTakeOff = true;
                        break;
                    }
                }
            }
            _txtWear.SetMultipleLText(_isTakeOff ? 2004: 1342);
        }
    }

    /// <summary>
    /// Holds the slot bar and one pending edit: _currentSlots is a copy of the saved slots taken
    /// when wearing starts, and _replaceSlots is that copy with the new artifact in the focused
    /// slot. Both are null outside an edit.
    /// </summary>
    public class ArtifactSlotCtrl
    {
        private PauseRole_ArtifactSlotItem[] _slotItems;

        public bool IsSelect
        {
            get;
            private set;
        }

        /// <summary>
        /// 当前安装的神器
        /// </summary>
        private string[] _currentSlots;

        private string[] _replaceSlots;

        private System.Action<PauseRole_ArtifactSlotItem> _selectAct;

        private System.Action<PauseRole_ArtifactSlotItem> _clickAct;

        private Artifact.Artifact _currArtifact;

        public ArtifactSlotCtrl(Transform transform)
        {
            _slotItems = transform.GetComponentsInChildren<PauseRole_ArtifactSlotItem>();
            PauseRole_ArtifactSlotItem item = null;
            for (int i = 0; i < _slotItems.Length; i++)
            {
                item = _slotItems[i];
                if (item != null)
                {
                    // A slot's index comes from its child order, which OnSelectASlot maps to the
                    // four arrows.
                    item.Index = i;
                    item.AddSelectAct(OnSelectItem);
                    item.AddClickAct(OnClickItem);
                }
            }
        }

        public void EnableSlotItem(bool active)
        {
            if (_slotItems != null)
            {
                PauseRole_ArtifactSlotItem item = null;
                for (int i = 0; i < _slotItems.Length; i++)
                {
                    item = _slotItems[i];
                    if (item != null)
                        item.EnableButton(active);
                }
            }
        }

        public void AddClickAct(System.Action<PauseRole_ArtifactSlotItem> act)
        {
            _clickAct -= act;
            _clickAct += act;
        }

        public void AddSelectAct(System.Action<PauseRole_ArtifactSlotItem> act)
        {
            _selectAct -= act;
            _selectAct += act;
        }

        private void OnClickItem(PauseRole_ArtifactSlotItem item)
        {
            // The slots are saved before the listeners are told, so the listeners see the
            // committed slots.
            SaveSlots();
            if (_clickAct != null)
            {
                _clickAct(item);
            }
        }

        private void OnSelectItem(PauseRole_ArtifactSlotItem item)
        {
            IsSelect = true;
            if (_selectAct != null)
            {
                _selectAct(item);
            }
            // Moving focus across the slots previews the artifact again in the newly focused slot.
            ReplaceSlot(_currArtifact, item.Index);
        }

        public void Refresh()
        {
            Clear();
            // With an exercise artifact, four empty slots are shown instead of the saved ones.
            if (Singleton<GameInfo>.Instance.HasExerciseArtifact)
                UpdateSlotView(new string[4] { string.Empty, string.Empty, string.Empty, string.Empty });
            else
                UpdateSlotView(Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactSlots);
        }

        /// <summary>
        /// Writes the preview into save data slot by slot, ends the edit and redraws; does nothing
        /// when no edit is pending.
        /// </summary>
        private void SaveSlots()
        {
            if (_replaceSlots != null)
            {
                for (int i = 0; i < _replaceSlots.Length; i++)
                {
                    Singleton<SaveDataManager>.Instance.CurrProtagData.SetArtifactSlot(_replaceSlots[i], i);
                }
                Clear();
                UpdateSlotView(Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactSlots);
                Singleton<AudioManager>.Instance.PlayUISound(EUISound.WearEquip);
            }
        }

        public void CancelSlots()
        {
            Clear();
            UpdateSlotView(Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactSlots);
        }

        /// <summary>
        /// Starts an edit that targets the first empty saved slot, or slot 0 when all are filled.
        /// For example, saved [A, empty, B, empty] with artifact C gives index 1 and the preview
        /// [A, C, B, empty].
        /// </summary>
        public void AddSlotAndSelect(Artifact.Artifact artifact)
        {
            _currArtifact = artifact;
            _currentSlots = new string[Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactSlots.Length];
            _replaceSlots = new string[Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactSlots.Length];
            Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactSlots.CopyTo(_currentSlots, 0);
            int index = 0;
            for (int i = 0; i < _currentSlots.Length; i++)
            {
                if (string.IsNullOrEmpty(_currentSlots[i]))
                {
                    index = i;
                    break;
                }
            }
            ReplaceSlot(_currArtifact, index);
            if (index < _slotItems.Length)
            {
                _slotItems[index].Select();
            }
        }

        /// <summary>
        /// The preview is rebuilt from the saved copy each time, so only one slot differs: moving C
        /// to slot 2 of [A, empty, B, empty] gives [A, empty, C, empty], replacing B.
        /// </summary>
        private void ReplaceSlot(Artifact.Artifact artifact, int index)
        {
            if (_currentSlots == null)
                return;
            for (int i = 0; i < _currentSlots.Length; i++)
            {
                if (i == index)
                {
                    _replaceSlots[i] = artifact.UniqueName;
                }
                else
                {
                    _replaceSlots[i] = _currentSlots[i];
                }
            }
        }

        /// <summary>
        /// Taking off skips the preview: the slot that holds the artifact is emptied in save data
        /// and redrawn at once.
        /// </summary>
        public void RemoveSlot(Artifact.Artifact artifact)
        {
            int index = Singleton<SaveDataManager>.Instance.CurrProtagData.GetArtifactSlotIndex(artifact.UniqueName);
            Singleton<SaveDataManager>.Instance.CurrProtagData.SetArtifactSlot(string.Empty, index);
            UpdateSlotView(Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactSlots);
            Singleton<AudioManager>.Instance.PlayUISound(EUISound.TakeOffEquip);
        }

        private void Clear()
        {
            IsSelect = false;
            _currArtifact = null;
            _currentSlots = null;
            _replaceSlots = null;
        }

        private void UpdateSlotView(string[] slots)
        {
            if (_slotItems != null && slots != null)
            {
                // Only indexes present in both arrays are updated; any other slot items keep their
                // current name.
                for (int i = 0; i < _slotItems.Length; i++)
                {
                    if (i < slots.Length)
                        _slotItems[i].SetArtifactName(slots[i]);
                }
            }
        }
    }
}
