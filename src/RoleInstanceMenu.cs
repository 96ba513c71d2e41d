/*
 * A menu lists the instance levels the player can enter, with a detail panel for the highlighted
 * one. On show it clears the panel, then RebuildInstanceItemS filters the save's instance pages,
 * sorts them by configured order and fills InstanceItem rows from a vertical container. Selecting
 * a row fills the description, difficulty, background and four RewardItemS panels. Clicking a row
 * sets GameInfo to instance mode and transfers to that page. Up and down scroll the description,
 * left and right are consumed, and the last clicked row is remembered so the next rebuild can
 * reselect it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RoleInstanceMenu : MenuBase
{
    [Header("Property")]
    public GameObject GridContainer;
    /// <summary>
    /// Row template passed to RecycleAndCreateItemS. It is deactivated at the end of each rebuild
    /// so it never shows as an extra row.
    /// </summary>
    public GameObject GridItem;
    public Transform AppendRoot;

    [Header("Grid")]
    public UIContainerInitializeVo.VeriticalContainerVo VerticalVo = null;

    /// <summary>
    /// Marker that follows the selected row. It is hidden at the start of each rebuild and shown
    /// again by OnUpdateSelect.
    /// </summary>
    [Header("Effect")]
    public Transform SelecteFx = null;

    private XTextMeshUGUI _descriptionPrefix;
    private XTextMeshUGUI _textmeshDifficulty;
    private Image _imgDifficulty;
    private Image _monsterBg;
    private Image _monsterIcon;

    /// <summary>
    /// Created once in InitView. Its click, select and update callbacks drive OnClickItem,
    /// OnSelectItem and OnUpdateSelect.
    /// </summary>
    UIVerticalContainer<InstanceItem> m_VerticalContainer = null;

    /// <summary>
    /// One panel per reward tier, added in the fixed order Level, TimeO, TimeS, TimeT. Both Reset
    /// and OnSelectItem walk this list.
    /// </summary>
    List<RewardItemS> m_RewardItemS = new List<RewardItemS>();
    
    bool m_bInitView;
    /// <summary>
    /// Awake and OnShow both call InitView, and the flag turns whichever runs second into a no-op.
    /// </summary>
    private void Awake()
    {
        InitView();
    }
    private void InitView()
    {
        if (m_bInitView)
            return;
        m_bInitView = true;

        // Every lookup is a path relative to this menu's transform, so the hierarchy must keep
        // these child names.
        _textmeshDifficulty = base.transform.FindComponentAtPath<XTextMeshUGUI>("DifficultyName");
        _descriptionPrefix = base.transform.FindComponentAtPath<XTextMeshUGUI>("MsgDescriptionPrefix");

        _description = base.transform.FindComponentAtPath<XTextMeshUGUI>("ScrollDescrition/Viewport/Descrition");
        _rtransDescription = _description.GetComponent<RectTransform>();
        _monsterBg = base.transform.FindComponentAtPath<Image>("MonsterBg");
        _monsterIcon = base.transform.FindComponentAtPath<Image>("MonsterIcon");
        _imgDifficulty = base.transform.FindComponentAtPath<Image>("DifficultyIcon");

        m_RewardItemS.Add(new RewardItemS(base.transform.Find("RewardLevel"),EInstaceRewardName.Level));
        m_RewardItemS.Add(new RewardItemS(base.transform.Find("RewardTimeO"),EInstaceRewardName.TimeO));        
        m_RewardItemS.Add(new RewardItemS(base.transform.Find("RewardTimeS"),EInstaceRewardName.TimeS));
        m_RewardItemS.Add(new RewardItemS(base.transform.Find("RewardTimeT"),EInstaceRewardName.TimeT));

        // The container is created and its callbacks are wired only once, because InitView returns
        // early on later calls.
        m_VerticalContainer = UIVerticalContainer<InstanceItem>.CreateGridContainer(this.GridContainer, this.AppendRoot,this.VerticalVo);
        m_VerticalContainer.AddClickItemAct(this.OnClickItem);
        m_VerticalContainer.AddSelectItemAct(this.OnSelectItem);
        m_VerticalContainer.AddUpdateItemAct(this.OnUpdateSelect);
    }

    /// <summary>
    /// Puts the detail panel into an empty state so nothing from the previous showing remains
    /// before a row is selected.
    /// </summary>
    void Reset()
    {
        _descriptionPrefix.EmptyLText();
        _description.EmptyLText();
        _monsterIcon.enabled = false;

        m_RewardItemS.ForEach(item=> { item.Hide(); });
        _monsterBg.enabled = false;

        _textmeshDifficulty.EmptyLText();
        _imgDifficulty.enabled = false;
    }

    /// <summary>
    /// Row last clicked. RebuildInstanceItemS reselects it if it is among the rebuilt rows;
    /// otherwise it selects the first row.
    /// </summary>
    InstanceItem _lalstItem = null;

    /// <summary>
    /// Description scroll speed in units per second of unscaled time.
    /// </summary>
    public float MoveSpeedScroll = 200f;

    protected override void OnShow()
    {
        base.OnShow();
        InitView();
        // Reset runs before the rebuild so the panel is emptied before any row is selected.
        Reset();
        RebuildInstanceItemS();
    }

    void RebuildInstanceItemS()
    {
        SelecteFx.gameObject.SetActive(false);

        // Page ids come from the current game data and hidden ids from its character data. Both
        // are read fresh on every rebuild.
        List<int> pageIds = Singleton<SaveDataManager>.Instance.CurrGameData.GetInstancePages();
        List<int> hideInstances = Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.HideInstances;

        List<InstanceOrder> newPageIds = new List<InstanceOrder>();
        foreach (var levelId in pageIds)
        {
            // Hidden instances are skipped before any save or config lookup.
            if (hideInstances.Contains(levelId))
                continue;
            InstanceOrder instanceOrder = new InstanceOrder();            
            
            //数据
            StageInstance stageInstance = Singleton<SaveDataManager>.Instance.CurrProtagData.GetInstance(levelId);
            //配表
            var v = AbsSingleton<ConfigManager>.Instance.GetInstanceLevelConfig(levelId);
            instanceOrder.InstanceId = levelId;
            instanceOrder.Order = v.Order;
            // Instances flagged OnlyOne == 1 that are already cleared are dropped, so one-time
            // instances disappear after completion.
            if (stageInstance.Cleared && v.OnlyOne==1)
                continue;
            newPageIds.Add(instanceOrder);
        }
        // Ascending by Order, for example orders 3, 1, 2 become 1, 2, 3. List.Sort is not stable,
        // so entries with equal orders may swap places.
        newPageIds.Sort((x,y)=> {return (x.Order - y.Order); });

        // Requests exactly as many rows as there are filtered ids.
        List<InstanceItem> instanceItemS = m_VerticalContainer.RecycleAndCreateItemS(this.GridItem,newPageIds.Count, false);
        var g = newPageIds.GetEnumerator();
        var g1 = instanceItemS.GetEnumerator();
        // Walks both lists together and stops at the shorter one, pairing each row with one
        // instance id in sorted order.
        while (g.MoveNext() && g1.MoveNext())
        {
            g1.Current.Refresh(g.Current.InstanceId);
        }
        // If the remembered row is not among the rebuilt ones, the first row is selected instead.
        // With no rows at all, nothing is selected.
        if (_lalstItem != null && instanceItemS.Contains(_lalstItem))
        {
            _lalstItem.Select();
        }
        else if (instanceItemS.Count > 0)
        {
            instanceItemS[0].Select();
        }
        GridItem.SetActive(false);
    }    

    /// <summary>
    /// Null items are ignored. Instance mode and config are set on GameInfo first, and
    /// IsTimeInstance is read afterwards to decide whether to open the timer HUD.
    /// </summary>
    private void OnClickItem(InstanceItem item)
    {      
        if (item != null)
        {
            _lalstItem = item;
            Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Instance);
            Singleton<GameInfo>.Instance.SetInstanceConfig(item.PageId);
           
            if (Singleton<GameInfo>.Instance.IsTimeInstance)
            {
                // Play is called from the show callback, which receives the HUD instance.
                Singleton<UIManager>.Instance.ShowUI<TimerHUD>(EMenuType.TimerHUD, (TimerHUD hud, OrderInfo info) =>
                {
                    hud.Play();             //倒计时玩法开始
                });
            }
            Singleton<StageManager>.Instance.TransferToPage(item.PageId, 0);
        }
    }

    /// <summary>
    /// Snaps the marker to the row's world position on each selection update. It does nothing when
    /// no marker is assigned.
    /// </summary>
    private void OnUpdateSelect(InstanceItem item)
    {
        if (SelecteFx)
        {
            this.SelecteFx.gameObject.SetActive(true);
            this.SelecteFx.position = item.m_Transform.position;
        }
    }

    /// <summary>
    /// Clears the new flag in GameInfo and on the row, then fills the detail panel from the level
    /// config. A missing config leaves the panel as it was.
    /// </summary>
    private void OnSelectItem(InstanceItem item)
    {
        Singleton<GameInfo>.Instance.RemoveNewInstance(item.LevelId);
        item.UpdateNewFlag();

        var v = AbsSingleton<ConfigManager>.Instance.GetInstanceLevelConfig(item.LevelId);
        if (v!=null)
        {
            _descriptionPrefix.SetMultipleLText(1344);

            _description.SetMultipleLText(v.DescriptionId);
            _monsterIcon.OrderSetSprite(v.IconName, true);

            var stageInstance = Singleton<SaveDataManager>.Instance.CurrProtagData.GetInstance(v.PageId);
            // A difficulty of -1 or less means none. For example, difficulty 2 loads the sprite
            // named InstanceDifficulty2.
            if (stageInstance && stageInstance.Difficulty > -1)
            {
                _textmeshDifficulty.SetMultipleLText(XUtil.GetDifficultyMLId((EDifficultyType)stageInstance.Difficulty));
                _imgDifficulty.OrderSetSprite("InstanceDifficulty" + stageInstance.Difficulty);
            }
            else
            {
                _textmeshDifficulty.EmptyLText();
                _imgDifficulty.enabled = false;
            }
            // Each tier panel decides for itself whether it is shown, based on its own time limit.
            for (int i = 0; i < m_RewardItemS.Count; i++)
            {
                m_RewardItemS[i].ShowRewardS(v);
            }

            // The background stays hidden until the new sprite arrives, so the previous level's
            // image is not shown meanwhile.
            _monsterBg.enabled = false;
            Singleton<UIManager>.Instance.OrderLoadIcon(v.BgName, ( string name,Sprite aSprite) =>
            {
                if (aSprite)
                {
                    // Scales the sprite to a height of 1080 while keeping its aspect ratio, so a
                    // 512×256 sprite becomes 2160 wide.
                    var newWidth = aSprite.rect.width * (1080f / aSprite.rect.height);
                    _monsterBg.enabled = true;
                    _monsterBg.sprite = aSprite;
                    _monsterBg.rectTransform.sizeDelta = new Vector2(newWidth, 1080);
                }
            });
        }
    }

    //实现关卡说明描述滑动的功能.
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        // Left and right are marked handled with no action of their own before base handling runs.
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.Game_RightArrow:
            case EInGameCommand.Game_LeftArrow:
                inCmdState.Do();
                break;

            // 向上
            case EInGameCommand.Game_UpArrow:
                // Up passes -1, moving the description's y toward 0. Down passes 1, moving it
                // toward the description's height.
                MoveScrollDescrition(-1);
                inCmdState.Do();
                break;

            // 向下
            case EInGameCommand.Game_DownArrow:
                MoveScrollDescrition(1);
                inCmdState.Do();
                break;
        }

        base.HandleInputCommand(inCmdState);
    }

    private void MoveScrollDescrition(int direction)
    {
        float offsetY = direction * MoveSpeedScroll * Time.unscaledDeltaTime;
        Vector2 anchoredPos = _rtransDescription.anchoredPosition;
        // The offset is speed times unscaled frame time, for example 200 × 0.02 = 4 units. y is
        // clamped from 0 up to the description height.
        _rtransDescription.anchoredPosition = new Vector2(anchoredPos.x, Mathf.Clamp(anchoredPos.y + offsetY, 0f, _rtransDescription.sizeDelta.y));
    }
    /// <summary>
    /// Assigned in InitView. _rtransDescription is the description text's RectTransform, and it is
    /// what scrolling moves.
    /// </summary>
    private XTextMeshUGUI _description;
    private RectTransform _rtransDescription;

    /// <summary>
    /// 通关奖励
    /// </summary>
    public class RewardItemS
    {        
        /// <summary>
        /// The tier this panel shows. ShowRewardS uses it to pick the time limit, claim flag and
        /// reward list.
        /// </summary>
        EInstaceRewardName m_RewardType;

        XTextMeshUGUI _txtClearTime;
        Transform _transfOk;


        Transform _transformRoot;

        /// <summary>
        /// Slots found under ListRoot, in hierarchy order. Config rewards fill them in that same
        /// order.
        /// </summary>
        List<RewardItem> m_RewardItemS = new List<RewardItem>();

        /// <summary>
        /// Only ListRoot children whose names contain RewardItem become slots, while the Ok marker
        /// is found by path. The panel starts hidden until ShowRewardS decides.
        /// </summary>
        public RewardItemS(Transform transform, EInstaceRewardName rewardType)
        {
            _transformRoot = transform;
            m_RewardType = rewardType;
            _txtClearTime = transform.FindComponentAtPath<XTextMeshUGUI>("Time");
            _transfOk = transform.Find("ListRoot/Ok");

            var listRoot = transform.Find("ListRoot");
            foreach (Transform child in listRoot)
            {
                if (child.name.Contains("RewardItem"))
                {
                    var rewardItem = new RewardItem(child);
                    m_RewardItemS.Add(rewardItem);
                }
            }
            Hide();
        }

        public void Hide()
        {
            if (_transformRoot)
            {
                _transformRoot.gameObject.SetActive(false);
            }
        }

        private void Show()
        {
            if (_transformRoot)
            {
                _transformRoot.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// True only for artifact rewards the protagonist already owns. Any other reward type
        /// returns false.
        /// </summary>
        private bool HasOwnedArtifact(int type, string value)
        {
            var canshow = false;
            var rewardtype = (ERewardType)type;
            if (rewardtype == ERewardType.Artifact)
            {               
                canshow = Singleton<SaveDataManager>.Instance.CurrProtagData.GetOwnedArtifact(value) != null;              
            }
            return canshow;
        }

        /// <summary>
        /// Without a saved instance, totalTime stays 0 and hasClaim false, so the Ok marker hides,
        /// the text reads 0m0s, the panel hides and the slots keep their previous state.
        /// </summary>
        public void ShowRewardS(InstanceLevelConfigure config)
        {
            var stageInstance = Singleton<SaveDataManager>.Instance.CurrProtagData.GetInstance(config.PageId);
            int totalTime = 0;
            bool hasClaim = false;             

            if (stageInstance)
            {
                switch (m_RewardType)
                {
                    case EInstaceRewardName.Level:
                        // The Level tier has no time limit. int.MaxValue keeps totalTime positive
                        // so the panel shows, and its time text reads 35791394m7s.
                        totalTime = int.MaxValue;
                        hasClaim = stageInstance.HasFirstReward == 1;
                        var eLevels = config.RewardLevel.GetEnumerator();
                        // Rewards fill slots in order. Entries beyond the slot count are ignored
                        // and slots beyond the entries are hidden. An owned artifact leaves its
                        // slot hidden rather than shifting later rewards up.
                        for (int i = 0; i < m_RewardItemS.Count; i++)
                        {                                
                            if (eLevels.MoveNext())
                            {
                                if (HasOwnedArtifact(eLevels.Current.Key, eLevels.Current.Value))
                                {
                                    m_RewardItemS[i].Hide();                  //如果已拥有该古籍则不显示
                                }
                                else
                                {
                                    m_RewardItemS[i].Show(eLevels.Current.Key, eLevels.Current.Value);
                                }
                            }
                            else
                            {
                                m_RewardItemS[i].Hide();
                            }
                        }
                        break;
                    case EInstaceRewardName.TimeO:
                        {
                            // Time limit in seconds taken from config.TimeOut. A value of 0 or
                            // less hides this panel.
                            totalTime = config.TimeOut;
                            hasClaim = stageInstance.HasClearRewardO == 1;
                            var eLevels1 = config.RewardTime.GetEnumerator();
                            for (int i = 0; i < m_RewardItemS.Count; i++)
                            {
                                if (eLevels1.MoveNext())
                                {
                                    if (HasOwnedArtifact(eLevels1.Current.Key, eLevels1.Current.Value))
                                    {
                                        m_RewardItemS[i].Hide();                  //如果已拥有该古籍则不显示
                                    }
                                    else
                                    {
                                        m_RewardItemS[i].Show(eLevels1.Current.Key, eLevels1.Current.Value);
                                    }
                                }
                                else
                                {
                                    m_RewardItemS[i].Hide();
                                }
                            }
                        }
                        break;
                    case EInstaceRewardName.TimeS:
                        // Same slot filling as the other tiers, using the TimeS limit, claim flag
                        // and reward list.
                        totalTime = config.TimeOutS;
                        hasClaim = stageInstance.HasClearRewardS == 1;
                        var eLevels2 = config.RewardTimeS.GetEnumerator();
                        for (int i = 0; i < m_RewardItemS.Count; i++)
                        {
                            if (eLevels2.MoveNext())
                            {
                                if (HasOwnedArtifact(eLevels2.Current.Key, eLevels2.Current.Value))
                                {
                                    m_RewardItemS[i].Hide();                  //如果已拥有该古籍则不显示
                                }
                                else
                                {
                                    m_RewardItemS[i].Show(eLevels2.Current.Key, eLevels2.Current.Value);
                                }
                            }
                            else
                            {
                                m_RewardItemS[i].Hide();
                            }
                        }
                        break;
                    case EInstaceRewardName.TimeT:
                        // Same slot filling again, using the TimeT limit, claim flag and reward
                        // list.
                        totalTime = config.TimeOutT;
                        hasClaim = stageInstance.HasClearRewardT == 1;
                        var eLevels3 = config.RewardTimeT.GetEnumerator();
                        for (int i = 0; i < m_RewardItemS.Count; i++)
                        {
                            if (eLevels3.MoveNext())
                            {
                                if (HasOwnedArtifact(eLevels3.Current.Key, eLevels3.Current.Value))
                                {
                                    m_RewardItemS[i].Hide();                  //如果已拥有该古籍则不显示
                                }
                                else
                                {
                                    m_RewardItemS[i].Show(eLevels3.Current.Key, eLevels3.Current.Value);
                                }
                            }
                            else
                            {
                                m_RewardItemS[i].Hide();
                            }
                        }
                        break;
                }
            }
            if (_transfOk)
            {
                // The Ok marker shows only when this tier's reward flag in the save equals 1.
                _transfOk.gameObject.SetActive(hasClaim);
            }

            if (_txtClearTime)
            {
                _txtClearTime.SetText(GetTimeFormat(totalTime));
            }

            // Only a positive limit shows the panel, so a tier configured with 0 seconds stays
            // hidden.
            if (totalTime > 0)
            {
                this.Show();
            }
            else
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Minutes and remaining seconds by integer division, for example 125 gives 2m5s.
        /// </summary>
        private string GetTimeFormat(int second)
        {
            return (second / 60) + "m" + (second % 60) + "s";
        }

        /// <summary>
        /// One reward slot: an icon image on the slot object itself plus a Number text child.
        /// </summary>
        public class RewardItem
        {
            private GameObject m_Object;
            private Image m_Bg;
            private XTextMeshUGUI m_Number;

            public RewardItem(Transform transform)
            {
                m_Object = transform.gameObject;
                m_Bg = transform.GetComponent<Image>();
                m_Number = transform.FindComponentAtPath<XTextMeshUGUI>("Number");
            }

            /// <summary>
            /// Icon and number are set before activation, so the slot never appears with old
            /// content.
            /// </summary>
            public void Show(int type, string value)
            {
                UpdateIcon(type, value);
                UpdateNumber(type, value);

                m_Object.SetActive(true);
            }

            private void UpdateNumber(int type, string value)
            {
                // Artifacts always show 1. Every other type parses the value string as the amount,
                // which throws on non-numeric text.
                var rewardType = (ERewardType)type;
                switch (rewardType)
                {
                    case ERewardType.Artifact:
                        m_Number.SetNumber(1);
                        break;
                    case ERewardType.Soul:
                    case ERewardType.Story:
                        m_Number.SetNumber(int.Parse(value));
                        break;
                    default:
                        m_Number.SetNumber(int.Parse(value));
                        break;
                }
            }

            private void UpdateIcon(int type, string value)
            {
                // Artifacts use their configured window icon, which is skipped when not found.
                // Soul and Story use fixed sprites. Other types are item config ids: wearable
                // items use IconName, others IconName_NoBg, and unknown ids are logged.
                var rewardType = (ERewardType)type;
                switch (rewardType)
                {
                    case ERewardType.Artifact:
                        var artifact = (Artifact.ArtifactData)ConfigManager.ArtifactConfigs.Select(value);
                        if (artifact != null)
                        {
                            m_Bg.OrderSetSprite(artifact.IconNameWindow);
                        }
                        break;
                    case ERewardType.Soul:
                        m_Bg.OrderSetSprite("Soul");
                        break;
                    case ERewardType.Story:
                        m_Bg.OrderSetSprite("Material");
                        break;
                    default:
                        StoryItemConfigure storyItemConfigure;
                        if (ConfigManager.ItemConfigs.ConfigDict.TryGetValue(type, out storyItemConfigure))
                        {
                            if (storyItemConfigure.CanWear == 1)
                            {
                                m_Bg.OrderSetSprite(storyItemConfigure.IconName);
                            }
                            else
                            {
                                m_Bg.OrderSetSprite(storyItemConfigure.IconName_NoBg);
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("不存在id为 {0} 的StoryItem", type);
                        }
                        break;
                }
                // The size is forced to 72×72 whatever the sprite, including when no sprite was
                // set.
                m_Bg.rectTransform.sizeDelta = Vector2.one * 72f;
            }

            public void Hide()
            {
                m_Object.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A row in the instance list. LevelId is the instance id given to Refresh, and PageId comes
    /// from that level's config.
    /// </summary>
    public class InstanceItem : UIContainer<InstanceItem>.UIGridItem
    {
        public int PageId { get; private set; }
        public int LevelId { get; private set; }

        XTextMeshUGUI m_Name = null;
        GameObject _objNewFlag;

        /// <summary>
        /// Rows take the deselected look as soon as they are initialized.
        /// </summary>
        protected override void OnInitialize(Transform itemTrans)
        {
            m_Name = itemTrans.FindComponentAtPath<XTextMeshUGUI>("Title");
            _objNewFlag = itemTrans.Find("NewFlag").gameObject;
            OnDeseletectButton();
        }

        /// <summary>
        /// When the config is missing, PageId and the title keep their values from an earlier
        /// Refresh.
        /// </summary>
        public void Refresh(int levelId)
        {
            LevelId = levelId;
            var d = AbsSingleton<ConfigManager>.Instance.GetInstanceLevelConfig(LevelId);
            if (d != null)
            {
                PageId = d.PageId;                
                m_Name.SetMultipleLText(d.NameId);
            }
            UpdateNewFlag();
            // Each refreshed row starts in the deselected look until it is selected.
            OnDeselectFx();
        }

        public void UpdateNewFlag()
        {
            if (_objNewFlag)
            {
                _objNewFlag.SetActive(Singleton<GameInfo>.Instance.IsNewInstance(LevelId));
            }
        }

        protected override void OnSelecteButton()
        {
            base.OnSelecteButton();
            OnSelectFx();
        }

        protected override void OnDeseletectButton()
        {
            base.OnDeseletectButton();
            OnDeselectFx();
        }

        /// <summary>
        /// Selected rows use size 27 white text, and deselected rows use size 25 CustomGray.
        /// </summary>
        void OnSelectFx()
        {
            m_Name.SetFontSize(27);
            m_Name.color = Color.white;
        }

        void OnDeselectFx()
        {
            m_Name.SetFontSize(25);
            m_Name.color = StaticColor.CustomGray;
        }
    }
    /// <summary>
    /// Pairs an instance id with its configured sort key so RebuildInstanceItemS can order the
    /// list.
    /// </summary>
    public class InstanceOrder
    {
        public int InstanceId;
        public int Order;
    }
}
