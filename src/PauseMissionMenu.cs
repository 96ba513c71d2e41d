/*
 * Drives a pause-menu page that lists the player's marked missions in a vertical scroll list
 * beside a map. On show it reads the mission marks from save data, puts main quests before side
 * quests, and fills the list with one current-position row followed by one row per mission, then
 * selects the first row. Container callbacks move the map to the selected row's page and, once a
 * real mission has been selected, show a tip panel with that mission's name, description and
 * image, placed at the map's move target. Arrow presses slide the map and hide the tip, and
 * releasing any key stops the slide.
 */
using UnityEngine;
using UnityEngine.UI;   

using System.Collections.Generic;

public class PauseMissionMenu : MenuBase
{

    [Header("Property")]
    public GameObject GridContainer;
    public GameObject GridItem;
    public Transform AppendRoot;
    public MapArea MapArea;
    public int MissionPageHight = 230;

    [Header("Grid")]
    public UIContainerInitializeVo.VeriticalContainerVo VerticalVo;

    [Header("Effect")]
    public Transform SelecteFx;

    /// <summary>
    /// Owns the MissionItem rows and raises the select, update and click callbacks that InitView
    /// wires to this menu.
    /// </summary>
    UIVerticalContainer<MissionItem> m_VerticalContainer; 

    ContentTip _contentTip;

    bool m_bInitView = false;
    /// <summary>
    /// Gate for the tip panel: OnSelectItem sets it when a row with a mission id above zero is
    /// selected, while OnShow and every arrow press clear it; OnUpdateSelect reads it to choose
    /// between showing and hiding.
    /// </summary>
    bool _bShowTip;

	void Awake( ) {
		InitView();
    }

    /// <summary>
    /// Guarded by m_bInitView, so whichever of Awake and OnShow runs first creates the tip and
    /// container, and the callbacks are registered once.
    /// </summary>
    void InitView() {
        if (m_bInitView == false) {
            m_bInitView = true;

            // The tip panel is found at the fixed child path MapRect/Content under this menu.
            _contentTip = new ContentTip(transform.Find("MapRect/Content"));
            m_VerticalContainer = UIVerticalContainer<MissionItem>.CreateGridContainer(GridContainer, AppendRoot, VerticalVo);
            m_VerticalContainer.AddSelectItemAct(OnSelectItem);
            m_VerticalContainer.AddUpdateItemAct(OnUpdateSelect);
            m_VerticalContainer.AddClickItemAct(OnClickItem);
        }
    }

    protected override void OnShow() {
        base.OnShow();
        _bShowTip = false;
        InitView();
        RebuildMissionItemS();
    }
    
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        // Any release clears the map's slide direction instead of handling the command, so sliding
        // stops when the arrow is let go.
        if (inCmdState.InputState == EInputState.Release)
        {
            MapArea.ClearDirection();
        }
        else switch (inCmdState.InputCommand)
        {
            // Each arrow passes the opposite vector to SlideMap, for example Right gives
            // Vector2.left and Up gives Vector2.down; the command is marked handled with Do even
            // when MapArea is null.
            case EInGameCommand.Game_RightArrow:
                _bShowTip = false;
                if (MapArea != null)
                {
                    MapArea.SlideMap(Vector2.left);
                    HideTip();
                }
                inCmdState.Do();
                break;
            case EInGameCommand.Game_LeftArrow:
                _bShowTip = false;
                if (MapArea != null)
                {
                    MapArea.SlideMap(Vector2.right);
                    HideTip();
                }
                inCmdState.Do();
                break;
            case EInGameCommand.Game_UpArrow:
                _bShowTip = false;
                if (MapArea != null)
                {
                    MapArea.SlideMap(Vector2.down);
                    HideTip();
                }
                inCmdState.Do();
                break;
            case EInGameCommand.Game_DownArrow:
                _bShowTip = false;
                if (MapArea != null)
                {
                    MapArea.SlideMap(Vector2.up);
                    HideTip();
                }
                inCmdState.Do();
                break;
        }
        // The base handler runs for every command, including releases and arrows already marked
        // with Do.
        base.HandleInputCommand(inCmdState);
    }

    /// <summary>
    /// Only clears the map's move target; the tip panel object itself is hidden in OnUpdateSelect,
    /// which checks _bShowTip.
    /// </summary>
    void HideTip()
    {
        if (MapArea != null)
        {
            MapArea.ClearMoveTarget();
        }
    }

	void RebuildMissionItemS() {
		SelecteFx.gameObject.SetActive(false);
        // With no marks the method returns here, after hiding the selection effect but leaving the
        // existing rows and the map as they were.
        HashSet<int> missionIdS = Singleton<SaveDataManager>.Instance.GetMissionMarks();
        if (missionIdS == null) {
            return;
        }

        List<int> missionLst = new List<int>();
        OrderByMission(missionIdS, missionLst);

        // One extra row is requested for the current-position entry at index 0; for example 3
        // ordered missions give 4 rows. Ids without a mission config were already dropped by
        // OrderByMission, so they get no row.
        List<MissionItem> updateMissionItemS = m_VerticalContainer.RecycleAndCreateItemS(GridItem, missionLst.Count + 1, false);

        List<int>.Enumerator missionEnumer = missionLst.GetEnumerator();
        List<MissionItem>.Enumerator updateEnumer = updateMissionItemS.GetEnumerator();

        // 当前位置
        if(updateEnumer.MoveNext()) {
            updateEnumer.Current.RefreshSelfPos();
        }
        // 任务
        while (missionEnumer.MoveNext() && updateEnumer.MoveNext()) {
            updateEnumer.Current.RefreshMission(missionEnumer.Current);
        }
        if (updateMissionItemS.Count > 0) {
            // The current-position row is selected first.
            updateMissionItemS[0].Select();
        }
        // The template item is hidden once the rows have been created from it.
        GridItem.SetActive(false);

        if (MapArea != null) {
            MapArea.ValidFlashMission(true);
            MapArea.ValidCanvas(true);
            // The map receives the full mark set, including ids without a config that the list
            // left out.
            MapArea.RefreshMission(missionIdS);
        }
	}

    /// <summary>
    /// Ids whose config lookup fails are dropped; those with IsMainQuest above zero come first.
    /// Order inside each group follows the HashSet's enumeration, which is not sorted.
    /// </summary>
    void OrderByMission(HashSet<int> missionIdS, List<int> missionLst) {
        List<int> mainMissionLst = new List<int>();
        List<int> subMissionLst = new List<int>();

        HashSet<int>.Enumerator eumer = missionIdS.GetEnumerator();
        while (eumer.MoveNext()) {
            MissionConfigure config = AbsSingleton<ConfigManager>.Instance.GetMissionConfig(eumer.Current);
            if (config) {
                if (config.IsMainQuest > 0) {
                    mainMissionLst.Add(eumer.Current);
                }
                else {
                    subMissionLst.Add(eumer.Current);
                }
            }
        }
        missionLst.AddRange(mainMissionLst);
        missionLst.AddRange(subMissionLst);
    }

    /// <summary>
    /// Places the selection effect at the row's top-left corner. The current-position row
    /// (MissionId 0), or any row while _bShowTip is false, hides both the map canvas and the tip.
    /// </summary>
    void OnUpdateSelect(MissionItem item) {
        if (SelecteFx) {
            SelecteFx.gameObject.SetActive(true);
            SelecteFx.position = item.TopPosition;
        }

        if (_contentTip != null) {
            // hide
            if (!_bShowTip || item.MissionId == 0) {
                if (MapArea) {
                    MapArea.HideCanvas();
                }
                _contentTip.Hide();
            }
            // show
            else {
                // The tip is moved onto the move-target page's position every time this branch
                // runs, not only when its contents change.
                _contentTip.Show(item);

                MapArea_Page movePage = MapArea.GetMoveTarget();
                if (movePage != null) {
                    _contentTip.SyncPosition(movePage.transform.position);
                }
            }
        }
    }

    /// <summary>
    /// _bShowTip is only ever set to true here, never cleared, so selecting the current-position
    /// row keeps whatever value it had. The map page switches to the row's PageId together with its
    /// mission id.
    /// </summary>
    void OnSelectItem(MissionItem item) {
        if (item.MissionId > 0) {
            _bShowTip = true;
        }

        // change map
        if (MapArea != null) {
            MapArea.SelectePage(item.PageId, item.MissionId);
        }

        // scroll scrollview
        if (m_VerticalContainer.GridItemS.Count < VerticalVo.VisibleRow) {
            m_VerticalContainer.ForceSelecte(0);
        }
    }

    /// <summary>
    /// A click does not open anything; it only clears the map's move target.
    /// </summary>
    void OnClickItem(MissionItem item) {
        if (MapArea != null) {
            MapArea.ClearMoveTarget();
        }
    }



	/// <summary>
	/// One list row. MissionId 0 marks the current-position row, and PageId is the map page that
	/// the row points the map at.
	/// </summary>
	public class MissionItem : UIContainer<MissionItem>.UIGridItem {

        Transform m_ItemTransform;
        XTextMeshUGUI m_Name;

        public int MissionId { get; private set; }
        /// <summary>
        /// Assigned only when the page data lookup succeeds, so a failed lookup leaves the previous
        /// value in place.
        /// </summary>
        public int PageId { get; private set; }
        /// <summary>
        /// 格子的左上顶点.
        /// </summary>
        public Vector3 TopPosition {
            get {  return m_ItemTransform.position; }
        }

		protected override void OnInitialize( Transform itemTrans ) {
            m_ItemTransform = itemTrans;
			m_Name = itemTrans.FindComponentAtPath<XTextMeshUGUI>("Title");
		}

		/// <summary>
		/// PageId is resolved in three steps: mission config, then its DestPageId, then page data,
		/// then GetPageIdInMap. The row is then reset to the deselected look.
		/// </summary>
		public void RefreshMission( int missionId ) {
            MissionId = missionId;

            MissionConfigure config = AbsSingleton<ConfigManager>.Instance.GetMissionConfig(MissionId);
            if (config != null)
            {
                var data = ConfigManager.PageDatas.GetData(config.DestPageId);
                if (data)
                {
                    PageId = data.GetPageIdInMap;
                }
            }

            if (m_Name)
            {
                m_Name.SetMultipleLText(XUtil.GetMissionNameLanguageId(MissionId));
            }
            OnDeselectFx();
        }

        /// <summary>
        /// 刷新自己的位置.
        /// </summary>
        public void RefreshSelfPos() {
            // Uses the stage manager's current page instead of a mission destination, and sets the
            // label from a fixed text id rather than a mission name.
            MissionId = 0;
            var data = ConfigManager.PageDatas.GetData(Singleton<StageManager>.Instance.CurrPageId);
            if(data)
            {
                PageId = data.GetPageIdInMap;
            }
            if (m_Name)
            {
                m_Name.SetMultipleLText(1233);
            }
            OnDeselectFx();
        }
		
        protected override void OnSelecteButton() {
            base.OnSelecteButton();
            OnSelectFx();
        }

        protected override void OnDeseletectButton() {
            base.OnDeseletectButton();
            OnDeselectFx();
        }

        /// <summary>
        /// Selected rows use size 25 in white, and deselected rows use size 22 in CustomGray.
        /// </summary>
        void OnSelectFx() {
            m_Name.SetFontSize(25);
            m_Name.color = Color.white;
        }

        void OnDeselectFx() {
            m_Name.SetFontSize(22);
            m_Name.color = StaticColor.CustomGray;
        }
	}


    /// <summary>
    /// Wraps the tip panel that shows the selected mission's name, description and destination
    /// image.
    /// </summary>
    public class ContentTip
    {

        RectTransform _RTransform;
        Transform _transform;
        XTextMeshUGUI _missionName;
        XTextMeshUGUI _missionDescription;
        Image _missionPage;
        MissionItem _updateMissionItem;

        public ContentTip(Transform transform)
        {
            _transform = transform;
            _RTransform = transform.GetComponent<RectTransform>();
            _missionName = transform.FindComponentAtPath<XTextMeshUGUI>("Name");
            _missionDescription = transform.FindComponentAtPath<XTextMeshUGUI>("Description");
            _missionPage = transform.FindComponentAtPath<Image>("Image");
        }

        public void SyncPosition(Vector3 syncPos)
        {
            _transform.position = syncPos;
        }

        /// <summary>
        /// Contents are refreshed and the panel activated only when the item differs from
        /// _updateMissionItem.
        /// </summary>
        public void Show(MissionItem item)
        {
            if (_updateMissionItem != item)
            {
                UpdateSelectMission(item);
                _transform.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Texts are emptied and the image disabled before the panel is deactivated, so a later
        /// Show starts from blank.
        /// </summary>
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

            // Name and description are already set at this point, so a missing config returns with
            // only the image left in its earlier state.
            if (_missionPage)
            {
                MissionConfigure config = AbsSingleton<ConfigManager>.Instance.GetMissionConfig(item.MissionId);
                if (config == null)
                {
                    return;
                }
                // The sprite arrives through a callback; a null sprite disables the image instead
                // of showing an empty one.
                Singleton<UIManager>.Instance.OrderLoadImage(config.DestImage, (name, aSprite) =>
                {
                    if (aSprite == null)
                    {
                        _missionPage.enabled = false;
                    }
                    else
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

}
