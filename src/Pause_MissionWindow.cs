/*
 * Mission tab of the pause menu, linked to a MapArea that slides and selects pages. The list's
 * first row is the player's current position, followed by one row per mission mark from the save
 * data. Selected rebuilds the list, and selecting a row moves the selection effect and asks the
 * map to select that row's page and mission. Arrow presses slide the map and clear its move
 * target, and releasing any command clears the slide direction. ContentTip is a detail panel under
 * MapRect/Content that holds a mission's name, description and page icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Pause_MissionWindow : UIMenuChild
{
    /// <summary>
    /// One list row, bound either to a mission or to the player's own position. MapArea selection
    /// uses its PageId and MissionId.
    /// </summary>
    public class MissionItem : UIContainer<MissionItem>.UIGridItem
    {
        public Image m_SelectedBg;

        private RectTransform m_SelecteArrow;
        private Transform     m_ItemTransform;
        private XTextMeshUGUI m_Name;

        public int MissionId
        {
            get;
            private set;
        }
        public int PageId
        {
            get;
            private set;
        }
        public Vector3 TopPosition
        {
            get
            {
                // World position of the row's root, where OnUpdateSelect places the selection
                // effect.
                return m_ItemTransform.position;
            }
        }

        protected override void OnInitialize(Transform itemTrans)
        {
            m_ItemTransform = itemTrans;
            m_Name = itemTrans.FindComponentAtPath<XTextMeshUGUI>("Title");
            m_SelecteArrow = itemTrans.FindComponentAtPath<RectTransform>("SelecteArrow");
            m_SelectedBg = itemTrans.FindComponentAtPath<Image>("Selecte");
        }

        protected override void OnDeseletectButton()
        {
            if (m_SelectedBg)
            {
                m_SelectedBg.enabled = false;
            }
        }

        protected override void OnSelecteButton()
        {
            if (m_SelectedBg)
            {
                m_SelectedBg.enabled = true;
            }
        }

        public void RefreshMission(int missionId)
        {
            // MissionId is set even when the mission has no config. PageId then keeps whatever
            // value the row held before.
            MissionId = missionId;

            var missionCfg = AbsSingleton<ConfigManager>.Instance.GetMissionConfig(MissionId);
            if (missionCfg != null)
            {
                PageId = missionCfg.DestPageId;
            }
            if (m_Name)
            {
                m_Name.SetMultipleLText(XUtil.GetMissionNameLanguageId(MissionId));
            }
        }

        public void RefreshSelfPos()
        {
            // MissionId 0 marks the self-position row. Its PageId is the current page converted to
            // a map page id, and it stays unchanged if the page has no data.
            MissionId = 0;
            var currentPageCfg = ConfigManager.PageDatas.GetData(Singleton<StageManager>.Instance.CurrPageId);
            if (currentPageCfg)
            {
                PageId = currentPageCfg.GetPageIdInMap;
            }
            if (m_Name)
            {
                m_Name.SetMultipleLText(1233);
            }
        }
    }

    public class ContentTip
    {
        private RectTransform _RTransform;
        private Transform     _transform;

        private XTextMeshUGUI _missionName;
        private XTextMeshUGUI _missionDescription;
        private Image _missionPage;

        private MissionItem _updateMissionItem;

        public ContentTip(Transform transform)
        {
            _transform = transform;
            _RTransform = transform.GetComponent<RectTransform>();
            _missionName = transform.FindComponentAtPath<XTextMeshUGUI>("Name");
            _missionDescription = transform.FindComponentAtPath<XTextMeshUGUI>("Description");
            _missionPage = transform.FindComponentAtPath<Image>("Image");
        }

        public void SyncPosition(Vector2 syncPos, Vector3 direction)
        {
            // Offsets the panel by half its width along direction. With a width of 300 and
            // direction (1, 0, 0), the panel sits 150 units to the right of syncPos.
            _transform.localPosition = (Vector3)syncPos + _RTransform.sizeDelta.x * direction * 0.5f;
        }

        public void Show(MissionItem item)
        {
            if (_updateMissionItem != item)
            {
                UpdateSelectMission(item);
                _transform.gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            EmptyMission();
            _transform.gameObject.SetActive(false);
        } 

        void UpdateSelectMission(MissionItem item)
        {
            if (_missionName)
            {
                _missionName.SetMultipleLText(XUtil.GetMissionNameLanguageId(item.MissionId));
            }
            if (_missionDescription)
            {
                _missionDescription.SetMultipleLText(XUtil.GetMissionDescriptionLanguageId(item.MissionId));
            }
            if (_missionPage)
            {
                // The icon key is built from the page id, for example "Page_12". A null sprite
                // hides the image instead of leaving the previous page's icon on show.
                Singleton<UIManager>.Instance.OrderLoadIcon("Page_" + item.PageId, (name, aSprite) =>
                {
                    if(aSprite == null)
                    {
                        _missionPage.enabled = false;
                    }else
                    {
                        _missionPage.enabled = true;
                        _missionPage.sprite = aSprite;
                    }
                });
            }
        }

        void EmptyMission()
        {
            if (_missionName)
            {
                _missionName.EmptyLText();
            }
            if (_missionDescription)
            {
                _missionDescription.EmptyLText();
            }
            if (_missionPage)
            {
                _missionPage.enabled = false;
            }
        }
    }
    
    private UIVerticalContainer<MissionItem> m_VerticalContainer;
    private ContentTip                       _contentTip;
    private bool                             m_bInitView;

    public int MissionPageHight = 230;

    [Header("Property")]
    public GameObject GridContainer;
    public GameObject GridItem;
    public Transform  AppendRoot;
    public MapArea    MapArea;
    
    [Header("Grid")]
    public UIContainerInitializeVo.VeriticalContainerVo VerticalVo;

    [Header("Effect")]
    public FrameSelecteFx SelecteFx;

    void Awake()
    {

        InitView();
    }

    private void InitView()
    {
        if (!m_bInitView)
        {
            m_bInitView = true;
            // Needs a child at MapRect/Content. The three callbacks below are registered once,
            // under the m_bInitView guard.
            _contentTip = new ContentTip(transform.Find("MapRect/Content"));
            m_VerticalContainer = UIVerticalContainer<MissionItem>.CreateGridContainer(GridContainer, AppendRoot, VerticalVo);
            m_VerticalContainer.AddSelectItemAct(OnSelectItem);
            m_VerticalContainer.AddUpdateItemAct(OnUpdateSelect);
            m_VerticalContainer.AddClickItemAct(OnClickItem);
        }
    }

    public void Selected()
    {
        InitView();
        RebuildMissionItemS();
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        // A release of any command clears the map's slide direction. Presses and holds fall
        // through to the arrow cases.
        if (inCmdState.InputState == EInputState.Release)
        {
            MapArea.ClearDirection();
        }
        else switch (inCmdState.InputCommand)
        {
            // Each arrow passes the opposite vector to SlideMap, so Right gives Vector2.left. The
            // command is consumed even when MapArea is null.
            case EInGameCommand.Game_RightArrow:
                if (MapArea != null)
                {
                    MapArea.SlideMap(Vector2.left);
                    HideTip();
                }
                inCmdState.Do();
                break;
            case EInGameCommand.Game_LeftArrow:
                if (MapArea != null)
                {
                    MapArea.SlideMap(Vector2.right);
                    HideTip();
                }
                inCmdState.Do();
                break;
            case EInGameCommand.Game_UpArrow:
                if (MapArea != null)
                {
                    MapArea.SlideMap(Vector2.down);
                    HideTip();
                }
                inCmdState.Do();
                break;
            case EInGameCommand.Game_DownArrow:
                if (MapArea != null)
                {
                    MapArea.SlideMap(Vector2.up);
                    HideTip();
                }
                inCmdState.Do();
                break;
        }
        base.HandleInputCommand(inCmdState);
    }

    void HideTip()
    {
        if (MapArea != null)
        {
            MapArea.ClearMoveTarget();
        }
    }

    private void RebuildMissionItemS()
    {
        // With no mission marks, the existing rows, the selection and the map are all left as they
        // are.
        var missionMarks = Singleton<SaveDataManager>.Instance.GetMissionMarks();

        if (missionMarks == null)
        {
            return;
        }

        // One extra row for the player's own position: 3 marks give 4 rows.
        List<MissionItem> missionItems = m_VerticalContainer.RecycleAndCreateItemS(GridItem, missionMarks.Count + 1, false);

        var missionItemIterator = missionItems.GetEnumerator();

        // 任务条目添加
        if (missionItemIterator.MoveNext())
        {
            // The first row always becomes the self-position row.
            missionItemIterator.Current.RefreshSelfPos();
        }

        // 根据MissionID来获取对应missionconfig，来获取任务对应的场景名称，场景code
        var missionIterator = missionMarks.GetEnumerator();

        // Marks fill the remaining rows in order, and the loop stops when either sequence runs
        // out.
        while (missionIterator.MoveNext() && missionItemIterator.MoveNext())
        {
            missionItemIterator.Current.RefreshMission(missionIterator.Current);
        }

        if (missionItems.Count > 0)
        {
            // The list starts with the self-position row selected.
            missionItems[0].Select();
        }

        // Hides the GridItem template that the rows are created from.
        GridItem.SetActive(false);

        if (MapArea != null)
        {
            MapArea.RefreshMission(missionMarks);
        }

    }

    private void OnUpdateSelect(MissionItem item)
    {
        if (SelecteFx)
        {
            SelecteFx.SyncPosition(item.TopPosition);
        }
    }

    private void OnSelectItem(MissionItem item)
    {
        if (SelecteFx)
        {
            SelecteFx.EffectSelecteFx();
        }
        if (MapArea != null)
        {
            MapArea.SelectePage(item.PageId, item.MissionId);
        }
        // When the list has fewer rows than VerticalVo.VisibleRow (for example 2 rows and 5
        // visible), every selection is followed by ForceSelecte(0).
        if (m_VerticalContainer.GridItemS.Count < VerticalVo.VisibleRow)
        {
            m_VerticalContainer.ForceSelecte(0);
        }
    }

    private void OnClickItem(MissionItem item)
    {
        if (MapArea != null)
        {
            // A click only clears the map's move target. Page selection happens in OnSelectItem.
            MapArea.ClearMoveTarget();
        }
    }
}
