/*
 * Builds the monster guide page in the pause menu: a grid of monster icons with unlocked monsters
 * listed first at full colour, followed by locked ones dimmed. Unlocked names come from the save
 * data's monster records mapped through the monster configs, while guide entries come from
 * GameInfo's MonsterGuideMap keyed by name text id. On show the texts are cleared, the grid is
 * rebuilt only when it is empty or the unlocked count has changed, every item's state is
 * refreshed, and the first item is selected. Selecting an item highlights it and, if it is
 * unlocked, fills in the name, description and guide text; up and down scroll the description.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Linq;

//怪物指南数据
public class MonsterGuideInfo
{
    /// <summary>
    /// Name text id; it is also the key that unlocked ids and the new-monster flags are compared
    /// against.
    /// </summary>
    public int nameMLId = 0;// 怪物 nameML
    public string iconName = string.Empty;
}

public class PauseMonsterGuideMenu : MenuBase
{

    [Header("Property")]
    public GameObject GridContainer;
    public GameObject GridItem;
    public Transform AppendRoot;

    [Header("Grid")]
    public UIContainerInitializeVo.GridContainerVo InventoryVo;
    UIGridContainer<MonsterGuideItem> _monsterGuideGrid;
    XTextMeshUGUI _name;
    XTextMeshUGUI _descriptionPrefix;
    XTextMeshUGUI _description;
    XTextMeshUGUI _guidePrefix;
    XTextMeshUGUI _guide;

    RectTransform _rtransDescription;
    public ScrollRect GuideScrollRect;

    /// <summary>
    /// Number of unlocked name ids at the last rebuild, counted before duplicates are removed. It
    /// is used to skip the rebuild when the count is unchanged.
    /// </summary>
    int _dispelIdCounts = 0;

    bool m_bInitView = false;

    public float MoveSpeedScroll = 100f;

    private void Awake()
    {
        InitView();
    }

    void InitView()
    {
        if (m_bInitView == false)
        {
            m_bInitView = true;
            _name = transform.FindComponentAtPath<XTextMeshUGUI>("DescriptionBg/Name");
            _descriptionPrefix = transform.FindComponentAtPath<XTextMeshUGUI>("DescritionPrefix");
            _description = transform.FindComponentAtPath<XTextMeshUGUI>("ScrollDescrition/Viewport/Descrition");
            _rtransDescription = _description.GetComponent<RectTransform>();
            _guidePrefix = transform.FindComponentAtPath<XTextMeshUGUI>("DescriptionBg/GuidePrefix");
            _guide = transform.FindComponentAtPath<XTextMeshUGUI>("DescriptionBg/Guide");
            _monsterGuideGrid = UIGridContainer<MonsterGuideItem>.CreateGridContainer(GridContainer, AppendRoot, InventoryVo);
            _monsterGuideGrid.SetScrollRect(GuideScrollRect.GetComponent<RectTransform>());
            _monsterGuideGrid.AddSelectItemAct(OnSelectItem);
            GuideScrollRect.content = _monsterGuideGrid.TransformContent;
        }
    }

    /// <summary>
    /// Every item compares its Info with the selected one by reference, so only matching items show
    /// the select image. An item whose Info is null changes no text.
    /// </summary>
    void OnSelectItem(MonsterGuideItem item)
    {
        foreach (MonsterGuideItem guideItem in _monsterGuideGrid.GridItemS)
        {
            guideItem.Select(item.Info);
        }
        //description
        if (item.Info != null)
        {
            if (item.IsDispellds)
            {
                _name.SetMultipleLText(item.Info.nameMLId);
                _description.SetMultipleLText(XUtil.GetMonsterDesc(item.Info.nameMLId));
                _guide.SetMultipleLText(XUtil.GetMonsterGuide(item.Info.nameMLId));
            }
            else
            {
                _name.EmptyLText();
                _description.EmptyLText();
                _guide.EmptyLText();
            }
        }
        
    }


    protected override void OnShow()
    {
        base.OnShow();
        Clear();
        RebuildGuideItemS();
    }




    #region - 指南数据 -
    void RebuildGuideItemS()
    {
        var data = ConfigManager.MonsterConfigs;
        List<int> dispelIds = GetDeispelIds();
        if (data != null)
        {
            // Rebuilds when the grid is empty or the unlocked count differs from last time, for
            // example 4 unlocked before and 5 now.
            if (_monsterGuideGrid.GridItemS.Count == 0 || _dispelIdCounts != dispelIds.Count)
            {
                _dispelIdCounts = dispelIds.Count;

                List<MonsterGuideInfo> infoLst = CombineMonsterName(data, dispelIds);
                // Rounds up to whole rows: with 10 entries and VisibleColumn 4, ceil(2.5) = 3
                // rows, which gives 12 items. The last 2 items receive Refresh(null) and stay
                // blank.
                int crystCountBak = Mathf.CeilToInt((float)infoLst.Count / (float)InventoryVo.VisibleColumn) * InventoryVo.VisibleColumn;
                List<MonsterGuideItem> updateMonsterItemS = _monsterGuideGrid.RecycleAndCreateItemS(GridItem, crystCountBak, false);
                List<MonsterGuideInfo>.Enumerator infoEnumer = infoLst.GetEnumerator();
                foreach (MonsterGuideItem item in updateMonsterItemS)
                {
                    if (infoEnumer.MoveNext())
                    {
                        item.Refresh(infoEnumer.Current);
                    }
                    else
                    {
                        item.Refresh(null);
                    }
                }
                GridItem.SetActive(false);
            }
        }

        // Runs on every show, even without a rebuild, so the dimming and new markers follow the
        // current unlocks.
        List<MonsterGuideItem> monsters = _monsterGuideGrid.GridItemS;
        for (int i = 0; i < monsters.Count; i++)
        {
            monsters[i].UpdateState(dispelIds);
            //移动到了第一个
            if (i == 0)
            {
                monsters[i].Select();
            }
        }
        
    }

    /// <summary>
    /// Each unlock record is mapped through MonsterConfigs to its Name text id. Records missing
    /// from the config, or with Name at zero or below, are skipped, and duplicate names are kept.
    /// </summary>
    List<int> GetDeispelIds()
    {
        List<int> dispelIds = new List<int>();
        ProtagRuntimeData protag = Singleton<SaveDataManager>.Instance.CurrProtagData;
        if (protag != null)
        {
            foreach (int id in protag.UnlockMonsterRecords)
            {
                if (ConfigManager.MonsterConfigs.ConfigDict.Contains(id))
                {
                    MonsterConfigure monsterConfigure = ConfigManager.MonsterConfigs.ConfigDict[id];
                    if (monsterConfigure.Name > 0)
                    {
                        dispelIds.Add(monsterConfigure.Name);
                    }
                }

            }
        }
        return dispelIds;
    }

    /// <summary>
    /// 合并怪物数据
    /// </summary>
    List<MonsterGuideInfo> CombineMonsterName(MonsterConfigureObj monsters, List<int> dispelIds)
    {
        // Unlocked entries come first in unlock order, then the remaining guide entries in
        // dictionary enumeration order. Unlocked ids without a guide entry are left out.
        dispelIds = dispelIds.Distinct().ToList();//去重

        List<int> indelibleIds = new List<int>();//未解锁的数据
        Dictionary<int, MonsterGuideInfo> guideData = Singleton<GameInfo>.Instance.MonsterGuideMap;
        foreach (KeyValuePair<int, MonsterGuideInfo> pair in guideData)
        {
            if (!dispelIds.Contains(pair.Key))
            {
                indelibleIds.Add(pair.Key);
            }
        }

        MonsterGuideInfo info = null;
        List<MonsterGuideInfo> temp = new List<MonsterGuideInfo>();
        for(int i = 0;i < dispelIds.Count; i++)
        {
            if(guideData.TryGetValue(dispelIds[i], out info))
            {
                temp.Add(info);
            }
        }
        for(int i =0;i < indelibleIds.Count;i++)
        {
            if (guideData.TryGetValue(indelibleIds[i], out info))
            {
                temp.Add(info);
            }
        }
        return temp;
    }

    void Clear()
    {
        _name.EmptyLText();
        _description.EmptyLText();
        _guide.EmptyLText();
    }

    #endregion

    /// <summary>
    /// Left and right are consumed without any action; up and down scroll the description by one
    /// step per call.
    /// </summary>
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.Game_RightArrow:
            case EInGameCommand.Game_LeftArrow:
                inCmdState.Do();
                break;
            case EInGameCommand.Game_UpArrow:
                MoveScrollDescrition(-1);
                inCmdState.Do();
                break;
            case EInGameCommand.Game_DownArrow:
                MoveScrollDescrition(1);
                inCmdState.Do();
                break;
        }
        base.HandleInputCommand(inCmdState);
    }

    /// <summary>
    ///  移动 表格内的容器.
    /// </summary>
    /// <param name="direction">移动方向. Up -> -1, Down -> 1</param>
    void MoveScrollDescrition(int direction)
    {
        // The step is direction × MoveSpeedScroll × unscaled delta time, so Time.timeScale does
        // not change it; at 100 and 0.016 s that is 1.6 units. y is clamped between 0 and the
        // description's own height.
        float height = direction * MoveSpeedScroll * Time.unscaledDeltaTime;
        Vector2 pos = _rtransDescription.anchoredPosition;
        _rtransDescription.anchoredPosition = new Vector2(pos.x, Mathf.Clamp(pos.y + height, 0, _rtransDescription.sizeDelta.y));
    }

    /// <summary>
    /// One grid cell; a null Info marks a blank filler cell.
    /// </summary>
    public  class MonsterGuideItem : UIContainer<MonsterGuideItem>.UIGridItem
    {
        Image _imgIcon;
        Image _imgNew;
        Image _imgSelect;

        public MonsterGuideInfo Info { get; private set; }

        /// <summary>
        /// Set only by UpdateState, so it stays false for filler cells.
        /// </summary>
        public bool IsDispellds { get; private set; }

        public void Refresh(MonsterGuideInfo info)
        {
            Info = info;
            UpdateView();
        }

        /// <summary>
        /// 选中状态
        /// </summary>
        public void Select(MonsterGuideInfo gInfo)
        {
            if (_imgSelect)
            {
                _imgSelect.enabled = Info == gInfo;
            }
        }

        private void UpdateView()
        {
            if (Info != null && _imgIcon != null)
            {
                _imgIcon.OrderSetSprite(Info.iconName);
            }
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        public void UpdateState(List<int> dispelIds)
        {
            if (Info != null)
            {
                // True when the name id appears in the unlocked list. Locked and filler icons are
                // tinted black at 0.3 alpha.
                IsDispellds = dispelIds.IndexOf(Info.nameMLId) > -1;
                _imgIcon.color = IsDispellds ? Color.white : new Color(0, 0, 0, 0.3f);
                if (_imgNew != null)
                {
                    _imgNew.enabled = Singleton<GameInfo>.Instance.IsNewMonster(Info.nameMLId);
                }
            }
            else
            {
                _imgIcon.color = new Color(0, 0, 0, 0.3f);
                if (_imgNew != null)
                {
                    _imgNew.enabled = false;
                }
            }
        }

        /// <summary>
        /// Clears the GameInfo new flag for this monster and then re-reads it for the marker.
        /// </summary>
        protected override void OnSelecteButton()
        {
            //选中的时候去掉new状态
            if (Info != null)
            {
                Singleton<GameInfo>.Instance.RemoveNewMonster(Info.nameMLId);
                if (_imgNew != null)
                {
                    _imgNew.enabled = Singleton<GameInfo>.Instance.IsNewMonster(Info.nameMLId);
                }
            }
        }

        /// <summary>
        /// Looks up the child images at fixed paths; _imgIcon is used later without a null check.
        /// </summary>
        protected override void OnInitialize(Transform itemTrans)
        {
            _imgIcon = itemTrans.FindComponentAtPath<Image>("Icon");
            _imgNew = itemTrans.FindComponentAtPath<Image>("New");
            _imgSelect = itemTrans.FindComponentAtPath<Image>("Select");
        }
    }

}
