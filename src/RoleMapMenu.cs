/*
 * Shows the teleport pages the player has unlocked as a vertical list beside a map. Each time the
 * menu is shown, the list is rebuilt in configured order and the player's current page is
 * selected. Selecting an item focuses its page on MapArea, clicking one transfers the player
 * there, and arrow commands slide the map until a release. Awake builds the container once, so it
 * exists before OnShow uses it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoleMapMenu : MenuBase
{
    #region Inspector
    [Header("Property")]
    public GameObject GridContainer;
    public GameObject GridItem;
    public Transform AppendRoot;
    public MapArea MapArea;

    [Header("Grid")]
    public UIContainerInitializeVo.VeriticalContainerVo VerticalVo;

    [Header("Effect")]
    public Transform SelectRoot;
    #endregion

    #region private variable
    /// <summary>
    /// Created once in InitView from GridContainer and AppendRoot; each rebuild reuses it.
    /// </summary>
    UIVerticalContainer<TransferItem> m_VerticalContainer;

    bool m_bInitView;
    #endregion

    #region Unity
    private void Awake()
    {
        InitView();
    }
    protected override void OnShow()
    {
        base.OnShow();

        RebuildTransferItemS();
    }
    #endregion


    #region Initialize
    /// <summary>
    /// Guarded by m_bInitView so the container and its three callbacks are registered only once.
    /// </summary>
    void InitView()
    {
        if (!m_bInitView)
        {
            m_bInitView = true;
            m_VerticalContainer = UIVerticalContainer<TransferItem>.CreateGridContainer(GridContainer, AppendRoot, VerticalVo);

            m_VerticalContainer.AddClickItemAct(OnClickItem);
            m_VerticalContainer.AddSelectItemAct(OnSelectItem);
            m_VerticalContainer.AddUpdateItemAct(OnUpdateSelect);
        }
    }
    /// <summary>
    /// Selects the first item unless it is already selected; with no items it does nothing.
    /// </summary>
    void SelecteCurrentPage()
    {
        if (m_VerticalContainer.GridItemS.Count > 0)
        {
            if (m_VerticalContainer.SelectItem != m_VerticalContainer.GridItemS[0])
            {
                m_VerticalContainer.GridItemS[0].Select();
            }
        }

    }
    #endregion


    #region Public Interface
    /// <summary>
    /// Ignored while hidden. Each arrow is marked handled with Do, and every command, handled or
    /// not, then goes to the base menu.
    /// </summary>
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        if (!IsShowing)
        {
            return;
        }
        // Any release stops the map sliding instead of handling the command, and this runs before
        // the MapArea null checks below.
        if (inCmdState.InputState == EInputState.Release)
        {
            this.MapArea.ClearDirection();
        }
        else switch (inCmdState.InputCommand)
        {

            // Each arrow passes the opposite vector to SlideMap: the right arrow gives
            // Vector2.left and the up arrow gives Vector2.down.
            case EInGameCommand.Game_RightArrow:
                {
                    if (this.MapArea != null)
                    {
                        this.MapArea.SlideMap(Vector2.left);
                    }
                    inCmdState.Do();
                    break;
                }

            case EInGameCommand.Game_LeftArrow:
                {
                    if (this.MapArea != null)
                    {
                        this.MapArea.SlideMap(Vector2.right);
                    }
                    inCmdState.Do();
                    break;
                }

            case EInGameCommand.Game_UpArrow:
                {
                    if (this.MapArea != null)
                    {
                        this.MapArea.SlideMap(Vector2.down);
                    }
                    inCmdState.Do();
                    break;
                }

            case EInGameCommand.Game_DownArrow:
                {
                    if (this.MapArea != null)
                    {
                        this.MapArea.SlideMap(Vector2.up);
                    }
                    inCmdState.Do();
                    break;
                }

        }

        base.HandleInputCommand(inCmdState);
    }
    #endregion

    #region Fane
    void RebuildTransferItemS()
    {
        HashSet<int> pageIds = Singleton<SaveDataManager>.Instance.GetTeleportPages();

        // With no unlocked pages the list is left as it was.
        if (pageIds == null || pageIds.Count == 0)
        {
            return;
        }

        var orderList = SortPages(pageIds);
        int currPageID = Singleton<SaveDataManager>.Instance.CurrProtagData.PageId;
        // One item is created per page, and orderList holds each page exactly once, so both
        // enumerators stay in step.
        var items = m_VerticalContainer.RecycleAndCreateItemS(GridItem, pageIds.Count, false);
        using (var itemE = items.GetEnumerator())
        using (var idListE = orderList.GetEnumerator())
        {
            bool isSelect = false;

            while (itemE.MoveNext())
            {
                idListE.MoveNext();
                itemE.Current.Refresh(idListE.Current);
                if(itemE.Current.PageId == currPageID)
                {
                    isSelect = itemE.Current.Select();
                }
            }

            // If the current page is not in the list, the first item is selected instead.
            if (items.Count > 0 && !isSelect)
            {
                items[0].Select();
            }
            // The template stays hidden once the items are built.
            GridItem.SetActive(false);
        }

        // Refresh missions
        if (this.MapArea != null)
        {
            HashSet<int> missionMarks = Singleton<SaveDataManager>.Instance.GetMissionMarks();
            if (missionMarks != null)
            {
                this.MapArea.RefreshMission(missionMarks);
            }
        }
    }

    /// <summary>
    /// Pages listed in the config come first in config order, then the remaining pages in set
    /// order. For example, config [5, 2, 9] with pages {2, 7, 5} gives [5, 2, 7].
    /// </summary>
    List<int> SortPages(HashSet<int> pageIds)
    {
        List<int> orderList = new List<int>();
        var sortIds = XUtil.GetRealseCfg().FaneSortPages;
        for (int i = 0; i < sortIds.Length; i++)
        {
            if (pageIds.Contains(sortIds[i]))
            {
                orderList.Add(sortIds[i]);
            }
        }

        var e = pageIds.GetEnumerator();
        while (e.MoveNext())
        {
            if (!orderList.Contains(e.Current))
            {
                orderList.Add(e.Current);
            }
        }

        return orderList;
    }
  

    /// <summary>
    /// Moves the selection highlight onto the item's position.
    /// </summary>
    void OnUpdateSelect(TransferItem item)
    {
        if (SelectRoot)
        {
            SelectRoot.transform.position = item.m_Transform.position;
        }
    }
    /// <summary>
    /// Only pages that have config data move the map.
    /// </summary>
    void OnSelectItem(TransferItem item)
    {
        JsonConfig.PageData pageData = ConfigManager.PageDatas.GetData(item.PageId);

        if (pageData)
        {
            this.MapArea.SelectePage(pageData.GetPageIdInMap, 0);
        }
    }
    void OnClickItem(TransferItem item)
    {
        if (item == null)
        {
            return;
        }

        // Transfers to the item's page, passing 0 as the second argument.
        Singleton<StageManager>.Instance.TransferToPage(item.PageId, 0);
    }
    #endregion

    #region TransferItem
    /// <summary>
    /// List entry for one page: a larger white title when selected, a smaller grey title otherwise.
    /// </summary>
    public class TransferItem : UIContainer<RoleMapMenu.TransferItem>.UIGridItem
    {
        public int PageId { get; private set; }
        private XTextMeshUGUI m_Name;

        Color _customGreyC = new Color(0.63f, 0.62f, 0.62f, 1f);

        protected override void OnInitialize(Transform itemTrans)
        {
            m_Name = itemTrans.FindComponentAtPath<XTextMeshUGUI>("Title");
        }
        protected override void OnDeseletectButton()
        {
            OnDeselectFx();
        }

        protected override void OnSelecteButton()
        {
            OnSelectFx();
        }

        void OnSelectFx()
        {
            m_Name.SetFontSize(35);
            m_Name.color = Color.white;

        }
        void OnDeselectFx()
        {
            m_Name.SetFontSize(27);
            m_Name.color = StaticColor.CustomGray;
        }

        /// <summary>
        /// Stores the page, sets its localized name and resets the look to deselected. The caller
        /// then selects whichever item it needs.
        /// </summary>
        public void Refresh(int pageId)
        {
            PageId = pageId;

            if (m_Name)
            {
                m_Name.SetMultipleLText(XUtil.GetPageNameLanguageId(PageId));
            }
            OnDeselectFx();
        }
    }
    #endregion
}
