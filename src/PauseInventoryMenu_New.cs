/*
 * Drives the pause-screen inventory: a row of tabs built from item config, a grid of the
 * protagonist's story items for the chosen tab, a description panel, and a pop-up list of item
 * actions (use, synthesis, upgrade, wear, take off). Showing the menu clears the text, builds the
 * tabs once, sets their new-item ids and sets TabIndex to 0. Setting TabIndex selects that tab,
 * and the tab's select callback rebuilds the grid from the current protagonist's save data.
 * Clicking a usable or wearable slot opens ControlList beside it, and its show and hide callbacks
 * raise that slot's canvas and lock or unlock every slot and tab button. Action handlers check
 * battle state, progress and soul, change save data through SaveDataManager, then hide the list
 * and refresh or reselect slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class PauseInventoryMenu_New : MenuBase
{
    [Header("Property")]
    public GameObject GridContainer = null;
    /// <summary>
    /// Template slot passed to the grid in RebuildBagItemS and hidden again after each rebuild.
    /// </summary>
    public GameObject GridItem = null;
    public Transform AppendRoot = null;

    [Header("Grid")]
    public UIContainerInitializeVo.GridContainerVo InventoryVo = null;

    public Transform TabRoot = null;
    /// <summary>
    /// Template for tab buttons, cloned once per tab id and then hidden.
    /// </summary>
    public GameObject TabItemObj = null;

    /// <summary>
    /// Effect object moved onto an upgraded slot and restarted on each successful upgrade; OnHide
    /// turns it off.
    /// </summary>
    public GameObject StoryUpgradeFx;

    /// <summary>
    /// Created once in InitView; its SelectItem and GridItemS are read by most handlers below.
    /// </summary>
    private UIGridContainer<BagItem> m_BagGrid = null;
    private XTextMeshUGUI m_Name = null;
    private XTextMeshUGUI _descriptionPrefix = null;
    private XTextMeshUGUI m_Description = null;

    /// <summary>
    /// Skill panel, shown only while a wearable item is selected.
    /// </summary>
    private GameObject _skillDescRoot = null;
    private XTextMeshUGUI _skillDescPrefix = null;
    private XTextMeshUGUI _skillDescription = null;
    private XTextMeshUGUI _skillCostSoul = null;
    private XTextMeshUGUI _skillCurrSoul = null;

    /// <summary>
    /// Pop-up action list; while it is open, the grid and the tabs are disabled through its show
    /// and hide callbacks.
    /// </summary>
    private ControlList _controlComponent = null;
    /// <summary>
    /// Its content is set to the grid's content transform in InitView.
    /// </summary>
    public ScrollRect StoryScrollRect = null;

    /// <summary>
    /// Guards InitView so the lookups and callback registration run only once.
    /// </summary>
    private bool m_bInitView = false;
    /// <summary>
    /// Tabs in ascending tab-id order; each TabItem.Index is its position in this list, which
    /// OnClickTab passes straight to TabIndex.
    /// </summary>
    private List<TabItem> _navigationTabs = new List<TabItem>();
    private int _tabIndex = 0;

    /// <summary>
    /// Position of the current tab. Setting it clamps the value into the tab list, so prev or next
    /// at either end stays put rather than wrapping. It then calls Select on every tab with the
    /// chosen tab id, and only the matching tab fires OnSelectTab, which rebuilds the grid.
    /// Assigning the same index again still rebuilds.
    /// </summary>
    private int TabIndex
    {
        get { return _tabIndex; }
        set
        {
            _tabIndex = Mathf.Clamp(value, 0, _navigationTabs.Count - 1);
            if (_tabIndex < _navigationTabs.Count)
            {
                int tabID = _navigationTabs[_tabIndex].TabId;
                foreach (TabItem item in _navigationTabs)
                {
                    item.Select(tabID);
                }
            }
        }
    }

    private void Awake()
    {
        InitView();
    }

    /// <summary>
    /// Turns off the upgrade effect so it is not left showing once the menu is hidden.
    /// </summary>
    protected override void OnHide()
    {
        base.Hide();

        StoryUpgradeFx.SetActive(false);
    }

    /// <summary>
    /// Order matters: Clear hides the action list, CreateTabs must run before SetTabNewCheckIds and
    /// TabIndex, and setting TabIndex to 0 rebuilds the grid for the first tab.
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();
        Clear();

        CreateTabs();
        SetTabNewCheckIds();
        TabIndex = 0;
    }

    /// <summary>
    /// Groups the ids of every story item the protagonist holds by their config tab id, then hands
    /// each tab its list for the new-item marker. Tabs with no held items are skipped, so they keep
    /// any ids set on an earlier show.
    /// </summary>
    private void SetTabNewCheckIds()
    {
        Dictionary<int, List<int>> tabPairs = new Dictionary<int, List<int>>();
        Dictionary<int, StoryItem> storyItems = Singleton<SaveDataManager>.Instance.CurrProtagData.StoryItems;
        List<int> tabIds = null;
        foreach (KeyValuePair<int, StoryItem> kv in storyItems)
        {
            int tabId = kv.Value.ConfigData.TabId;
            if (!tabPairs.TryGetValue(tabId, out tabIds))
            {
                tabIds = new List<int>();
                tabPairs.Add(tabId, tabIds);
            }
            tabIds.Add(kv.Value.Id);
        }

        foreach (TabItem item in _navigationTabs)
        {
            tabIds = null;
            if (tabPairs.TryGetValue(item.TabId, out tabIds))
            {
                item.SetTabNewCheckIds(tabIds);
            }
        }
    }

    /// <summary>
    /// Builds tabs only on the first show; later shows reuse them. Tab ids are the distinct TabId
    /// values in the item config, sorted ascending, so ids {3, 1, 3, 2} give tabs 1, 2, 3 with
    /// indexes 0, 1, 2.
    /// </summary>
    private void CreateTabs()
    {
        if (this._navigationTabs.Count == 0)
        {
            List<int> tabIds = new List<int>();
            StoryItemConfigureObj.StoryItemConfigureDict dict = ConfigManager.ItemConfigs.ConfigDict;
            foreach (var kv in dict)
            {
                int id = kv.Value.TabId;
                if(!tabIds.Contains(id))
                {
                    tabIds.Add(id);
                }
            }
            tabIds.Sort();

            for (int i = 0; i < tabIds.Count; i++)
            {
                int tabId = tabIds[i];
                // Clones are made while the template is still active, so they start active; the
                // template itself is hidden only after the loop.
                GameObject goItem = GameObject.Instantiate(this.TabItemObj);
                goItem.transform.SetParent(this.TabRoot);
                goItem.transform.ResetLocalPropertyS();
                TabItem navItem = new TabItem(goItem.transform, tabId, i);
                navItem.AddSelectAct(OnSelectTab);
                navItem.AddClickAct(OnClickTab);
                this._navigationTabs.Add(navItem);
            }
            this.TabItemObj.SetActive(false);
        }
    }

    /// <summary>
    /// Receives the tab's Index, not its id; the TabIndex setter maps it back to an id.
    /// </summary>
    private void OnClickTab(int tabIndex)
    {
        TabIndex = tabIndex;
    }

    /// <summary>
    /// Only the tab that matches the new TabIndex calls this.
    /// </summary>
    private void OnSelectTab(int tabId)
    {
        RebuildBagItemS(tabId);
    }

    /// <summary>
    /// Looks up the description and skill text fields by child path, wires every action-list
    /// callback, and creates the bag grid. The grid's content transform becomes the content of
    /// StoryScrollRect, so the grid scrolls inside it.
    /// </summary>
    private void InitView()
    {
        if (!m_bInitView)
        {
            m_bInitView = true;
            _descriptionPrefix = this.transform.FindComponentAtPath<XTextMeshUGUI>("DescriptionBg/DescritionPrefix");
            m_Name = this.transform.FindComponentAtPath<XTextMeshUGUI>("DescriptionBg/Name");
            m_Description = this.transform.FindComponentAtPath<XTextMeshUGUI>("DescriptionBg/Descrition");

            _skillDescRoot = this.transform.Find("SkillDesc").gameObject;
            _skillDescPrefix = this.transform.FindComponentAtPath<XTextMeshUGUI>("SkillDesc/DescritionPrefix");
            _skillDescription = this.transform.FindComponentAtPath<XTextMeshUGUI>("SkillDesc/Descrition");
            _skillCostSoul = this.transform.FindComponentAtPath<XTextMeshUGUI>("SkillDesc/CostSoul");
            _skillCurrSoul = this.transform.FindComponentAtPath<XTextMeshUGUI>("SkillDesc/CurrSoul");

            // The list is found at the child ControlList, and all its callbacks point back into
            // this menu.
            _controlComponent = new ControlList(this.transform.Find("ControlList"));
            _controlComponent.AddClickUseAct(OnClickCtrlUseComponent);
            _controlComponent.AddClickSynthesisAct(OnCtrlSynthesisComponent);
            _controlComponent.AddClickUpgradeAct(OnClickUpgradeComponent);
            _controlComponent.AddClickWearAct(OnClickWearComponent);
            _controlComponent.AddClickTakeOffAct(OnClickTakeOffComponent);
            _controlComponent.AddShowAct(OnShowCtrlComponent);
            _controlComponent.AddHideAct(OnHideCtrlComponent);

            this.m_BagGrid = UIGridContainer<BagItem>.CreateGridContainer(this.GridContainer, this.AppendRoot, this.InventoryVo);
            this.m_BagGrid.SetScrollRect(this.transform.FindComponentAtPath<RectTransform>("AppentRoot"));
            this.m_BagGrid.AddSelectItemAct(OnSelectItem);
            this.m_BagGrid.AddClickItemAct(OnClickItem);

            this.StoryScrollRect.content = this.m_BagGrid.TransformContent;
        }
    }

    /// <summary>
    /// The list is closed before the battle check, so it closes whether or not the take-off
    /// happens. Outside battle it removes the item from the worn set and refreshes only this slot's
    /// worn mark.
    /// </summary>
    private void OnClickTakeOffComponent(BagItem item)
    {
        CancelControlComponent();
        if (Singleton<BattleManager2D>.Instance.IsInBattle)
        {
            Singleton<UIManager>.Instance.ShowTip(1116, item.ItemButton, null);
            return;
        }

        Singleton<AudioManager>.Instance.PlayUISound(EUISound.TakeOffEquip);
        Singleton<SaveDataManager>.Instance.CurrProtagData.TakeOffStory(item.itemStory.Id);
        item.RefreshWearState();
    }

    /// <summary>
    /// Wearing is not done here. Outside battle this menu hides and PausePreMenu_New is asked to
    /// select the item for wearing by its id; if that menu is not found, only the hide takes place.
    /// </summary>
    private void OnClickWearComponent(BagItem item)
    {
        if (Singleton<BattleManager2D>.Instance.IsInBattle)
        {
            CancelControlComponent();
            Singleton<UIManager>.Instance.ShowTip(1116, item.ItemButton, null);
            return;
        }
        Singleton<UIManager>.Instance.HideUI(this.UIType);
        PausePreMenu_New preMenu = Singleton<UIManager>.Instance.GetUI<PausePreMenu_New>(EMenuType.PausePreMenu_New);
        if (preMenu)
        {
            preMenu.ForceSelectStoryWear(item.itemStoryId);                
        }
    }

    /// <summary>
    /// Checks run in order, and each one closes the list and shows a tip on failure. First, not in
    /// battle. Next, a release-config entry whose UnlockLevel equals the next level must exist;
    /// none means max level and gives tip 1242. When IsTAMode is false, the progress gate comes
    /// next. Last, there must be enough soul for the next level's cost (tip 1243). On success soul
    /// is deducted, the level raised, the panel refreshed and the effect replayed.
    /// </summary>
    private void OnClickUpgradeComponent(BagItem item)
    {
        if(Singleton<BattleManager2D>.Instance.IsInBattle)
        {
            CancelControlComponent();
            Singleton<UIManager>.Instance.ShowTip(1116, item.ItemButton, null);
            return;
        }

        int currWorldID = Singleton<SaveDataManager>.Instance.CurrProtagData.Worlds;
        int currChapterIndex = Singleton<SaveDataManager>.Instance.CurrProtagData.ChapterIndex;
        int lv = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryLevel(item.itemStory.Id);

        int targetWorldID = -1;
        int targetChapterIndex = -1;
        // Same lookup as in OnSelectItem, so a slot whose cost reads Max is the same one refused
        // here.
        List<UnlockItemWearLevel> tmpUnlockItemLevel = XUtil.GetRealseCfg().UnlockItemLevel;
        UnlockItemWearLevel tmpUnLock = null;
        foreach(var cfg in tmpUnlockItemLevel)
        {
            if (cfg.UnlockLevel == lv + 1)
            {
                tmpUnLock = cfg;
                break;
            }
        }

        if (tmpUnLock == null)
        {
            CancelControlComponent();
            Singleton<UIManager>.Instance.ShowTip(1242, item.ItemButton, null);
            return;
        }

        if(!Singleton<GameInfo>.Instance.IsTAMode)
        {
            targetWorldID = tmpUnLock.World;
            targetChapterIndex = tmpUnLock.Chapter;
            // Progress is compared as world*10 + chapter. World 2 chapter 3 gives 23 and target
            // world 2 chapter 5 gives 25, so 23 >= 25 fails and tip 1373 names the target world
            // and chapter. The ordering holds only while chapter indexes stay below 10.
            bool canUpgrade = (currWorldID* 10+ currChapterIndex) >= (targetWorldID*10+ targetChapterIndex);
            if(!canUpgrade)
            {
                CancelControlComponent();
                Singleton<UIManager>.Instance.ShowTip(1373, item.ItemButton, null, null,
                    MultipleLanguageParam.GetParame(targetWorldID, ELanguageParamType.Number, targetChapterIndex, ELanguageParamType.Number));
                return;
            }
        }

        StoryItemConfigure itemConfig = item.itemStory.ConfigData;
        // Cost for level lv+1 comes from XUtil.CalculateGrowedValue with the config's base, linear
        // and power terms.
        float cost = XUtil.CalculateGrowedValue(lv+1, itemConfig.UpgradeBase, itemConfig.UpgradeLinear, itemConfig.UpgradePower);
        // The check uses the unrounded cost but the deduction floors it. With cost 12.7, soul 12
        // is refused, soul 13 passes, and FloorToInt removes 12.
        if(Singleton<SaveDataManager>.Instance.CurrProtagData.Soul < cost)
        {
            CancelControlComponent();
            Singleton<UIManager>.Instance.ShowTip(1243, item.ItemButton, null);
            return;
        }

        Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(-Mathf.FloorToInt(cost));
        Singleton<SaveDataManager>.Instance.CurrProtagData.UpgradeStoryLevel(item.itemStory.Id);
        item.RefreshLevel();

        // Re-runs the panel update so the cost, the Max label and the soul counts reflect the new
        // level.
        OnSelectItem(item);

        Singleton<AudioManager>.Instance.PlayUISound(EUISound.LevelUp);

        StoryUpgradeFx.transform.position = item.m_Transform.position;
        // Deactivating before activating makes the object go through enable again, even if it was
        // still active from an earlier upgrade.
        StoryUpgradeFx.SetActive(false);
        StoryUpgradeFx.SetActive(true);
    }

    /// <summary>
    /// Hide callback of the action list: it drops raised canvases, re-enables slots and tabs, and
    /// gives focus back to the grid's selected slot.
    /// </summary>
    private void OnHideCtrlComponent(BagItem obj)
    {
        ResetItemCanvs();
        EnableBagItems(true);
        if (m_BagGrid.SelectItem != null)
        {
            m_BagGrid.SelectItem.Select();
        }
    }

    /// <summary>
    /// Show callback: it draws the clicked slot above the rest and disables every slot and tab
    /// button so input stays in the action list.
    /// </summary>
    private void OnShowCtrlComponent(BagItem item)
    {
        item.UpperCanvas();
        EnableBagItems(false);
    }

    /// <summary>
    /// The skip-battle item is matched by id before the CanUse check. It needs to be in battle and
    /// is refused while a boss lives, when CanSkipBattleStage is false or outside normal mode;
    /// otherwise a confirmation tip runs EnterUseSkipBattle. Other items with CanUse 1 open the use
    /// window.
    /// </summary>
    private void OnClickCtrlUseComponent(BagItem item)
    {
        if (item.itemStoryId == XUtil.GetGGC().SkipBattleItemId)
        {
            CancelControlComponent();
            if (!Singleton<BattleManager2D>.Instance.IsInBattle)
            {
                Singleton<UIManager>.Instance.ShowTip(1605, item.ItemButton, null);
                return;
            }
            if (Singleton<BattleManager2D>.Instance.IsBossAlive || !Singleton<GameInfo>.Instance.CanSkipBattleStage || !Singleton<GameInfo>.Instance.IsNormalMode)
            {
                Singleton<UIManager>.Instance.ShowTip(1284, item.ItemButton, null);
                return;
            }
            Singleton<UIManager>.Instance.ShowInteractionTip(1274, item.ItemButton,
                new System.Action(EnterUseSkipBattle), null,
                MultipleLanguageParam.GetParame(item.itemStory.NameId, ELanguageParamType.languageId));
        }
        else if (item.itemStory.ConfigData.CanUse == 1)
        {
            CancelControlComponent();
            // On submit, AddSelectedItemBuffs, which reads m_BagGrid.SelectItem, is registered
            // before ReSelectLastBagItem, which rebuilds the grid. Hiding the window also rebuilds
            // and reselects.
            Singleton<UIManager>.Instance.ShowUI<IntercationUseTipWindow>(EMenuType.IntercationUseTipWindow,
                new Action<IntercationUseTipWindow, OrderInfo>((IntercationUseTipWindow ui, OrderInfo info) =>
                {
                    ui.SetStoryItem(item.itemStory);
                    ui.AddSubmitAct(AddSelectedItemBuffs);
                    ui.AddSubmitAct(ReSelectLastBagItem);
                    ui.AddHideAct(ReSelectLastBagItem);
                }));
        }
    }

    /// <summary>
    /// Runs when the use window is confirmed, for the selected (used) item. The three AddBuff lists
    /// are read by shared index, so they must be the same length or nothing is applied.
    /// </summary>
    private void AddSelectedItemBuffs()
    {
        BagItem item = m_BagGrid.SelectItem;
        int addBuffCount = item.itemStory.ConfigData.AddBuff.Count;
        int addBuffDurationCount = item.itemStory.ConfigData.AddBuff_Duration.Count;
        int addBuffCountCount = item.itemStory.ConfigData.AddBuff_Count.Count;
        if(addBuffCount!= addBuffDurationCount || addBuffCount!= addBuffCountCount)
        {
            Debug.LogError("使用物品:" + item.itemStory.Id + " 获得buff数据错误！");
            return;
        }
        if(addBuffCount > 0)
        {
            for(int i = 0; i<addBuffCount; i++)
            {
                int addBuffID = item.itemStory.ConfigData.AddBuff[i];
                int addBuffDuration = item.itemStory.ConfigData.AddBuff_Duration[i];
                int addBuffAddCount = item.itemStory.ConfigData.AddBuff_Count[i];
                // Buffs go to the player's current agent through PlayerCtrl, so a player
                // controller must exist when the use is confirmed.
                Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.AddPreBuff(addBuffID, addBuffDuration, addBuffAddCount, false);
            }
        }
    }

    /// <summary>
    /// Rebuilds the current tab's grid so counts and contents follow save data, then reselects the
    /// slot holding the same StoryItem object as before. If no slot holds it, the first-slot
    /// selection made by the rebuild stays.
    /// </summary>
    private void ReSelectLastBagItem()
    {
        ResetItemCanvs();
        StoryItem storyItem = (m_BagGrid.SelectItem != null)? m_BagGrid.SelectItem.itemStory: null;
        if (TabIndex < _navigationTabs.Count)
        {
            int tabID = _navigationTabs[TabIndex].TabId;
            this.RebuildBagItemS(tabID);
        }
        if (storyItem != null)
        {
            foreach (BagItem item in m_BagGrid.GridItemS)
            {
                // Matched by reference to the StoryItem object taken before the rebuild, not by
                // id.
                if (item != null && (object)item.itemStory == (object)storyItem)
                {
                    item.Select();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only items with CanSynthesis 1 open the synthesis window; for other items the click does
    /// nothing and the list stays open. Submit and hide of the window both rebuild and reselect.
    /// </summary>
    private void OnCtrlSynthesisComponent(BagItem item)
    {
        if (item.itemStory.ConfigData.CanSynthesis == 1)
        {
            CancelControlComponent();

            Singleton<UIManager>.Instance.ShowUI<IntercationSynthesisTipWindow>(EMenuType.IntercationSynthesisTipWindow,
                new Action<IntercationSynthesisTipWindow, OrderInfo>((IntercationSynthesisTipWindow ui, OrderInfo info) =>
                {
                    ui.SetStoryItem(item.itemStory);
                    ui.AddSubmitAct(ReSelectLastBagItem);
                    ui.AddHideAct(ReSelectLastBagItem);
                }));
        }
    }

    /// <summary>
    /// Lowers every slot canvas first, then hides the list only if it is open, which fires its hide
    /// callback.
    /// </summary>
    private void CancelControlComponent()
    {
        ResetItemCanvs();
        if (_controlComponent.IsActive)
        {
            _controlComponent.Hide();
        }
    }

    /// <summary>
    /// Consumes one skip-battle item, clears all enemies, updates the selected slot's count, closes
    /// the menu, and calls TransferToPage with the current page id and 0.
    /// </summary>
    private void EnterUseSkipBattle()
    {
        Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(XUtil.GetGGC().SkipBattleItemId, -1);

        Singleton<BattleManager2D>.Instance.ForceClearAllEnemies();
        if (m_BagGrid.SelectItem != null)
        {
            m_BagGrid.SelectItem.RefreshNum();
        }
        Singleton<UIManager>.Instance.HideUI(this.UIType);

        Singleton<StageManager>.Instance.TransferToPage(Singleton<StageManager>.Instance.CurrPageId, 0);
    }

    /// <summary>
    /// Empty slots (null itemStory) and items that are neither usable nor wearable open no action
    /// list, so an item that only has CanSynthesis set opens nothing from a click.
    /// </summary>
    private void OnClickItem(BagItem item)
    {
        if (item.itemStory != null)
        {
            if (item.itemStory.ConfigData.CanUse == 1 || item.itemStory.ConfigData.CanWear == 1)
            {
                _controlComponent.Show(item);
            }
        }
    }

    /// <summary>
    /// Turns off override sorting on every slot so no slot stays raised.
    /// </summary>
    private void ResetItemCanvs()
    {
        foreach (BagItem item in m_BagGrid.GridItemS)
        {
            if (item != null)
            {
                item.LowerCanvas();
            }
        }
    }

    /// <summary>
    /// Fills the grid for one tab from the current protagonist's items in the order from
    /// AfterOrderStory. Does nothing when no protagonist data is loaded.
    /// </summary>
    private void RebuildBagItemS(int tabId)
    {
        if (Singleton<SaveDataManager>.Instance.CurrProtagData != null)
        {
            Dictionary<int, StoryItem> allStoryItems = Singleton<SaveDataManager>.Instance.CurrProtagData.StoryItems;

            List<StoryItem> aryStoryItems = AfterOrderStory(allStoryItems, tabId);
            if (aryStoryItems.Count > 0)
            {
                // Whether the tab holds equipment is judged by its first item alone; with
                // DisableWearArt set, the whole tab shows as empty.
                bool isEquipment = (aryStoryItems[0].ConfigData.CanWear == 1);
                if (isEquipment && Singleton<GameInfo>.Instance.DisableWearArt)
                {
                    aryStoryItems.Clear();
                }
            }
            // Slot count is the larger of the visible area and the item count rounded up to whole
            // rows. With 5 columns by 4 rows the visible area is 20; 23 items need ceil(23/5) = 5
            // rows, which is 25 slots, so 25 are made, while 7 items still get 20.
            int numVisibleSlot = this.InventoryVo.VisibleColumn * this.InventoryVo.VisibleRow;
            int numNeedSlot = Mathf.CeilToInt(aryStoryItems.Count / (float)this.InventoryVo.VisibleColumn) * this.InventoryVo.VisibleColumn;
            var aryBagItemS = m_BagGrid.RecycleAndCreateItemS(GridItem, Mathf.Max(numVisibleSlot, numNeedSlot), false);

            // Slots take items in list order; slots past the last item are emptied.
            using (var itStory = aryStoryItems.GetEnumerator())
            {
                foreach (BagItem bagItem in aryBagItemS)
                {
                    if (itStory.MoveNext())
                    {
                        bagItem.Refresh(itStory.Current.Id, itStory.Current);
                    }
                    else
                    {
                        bagItem.Empty();
                    }
                }
            }

            if (aryBagItemS.Count > 0)
            {
                // The first slot is selected even when it is empty.
                aryBagItemS[0].Select();
            }

            GridItem.SetActive(false);

            // With no items the skill panel is hidden here as well.
            if (aryStoryItems.Count == 0)
            {
                _skillDescRoot.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Compares story items by config TabId, then by Order, both ascending.
    /// </summary>
    public class OrderStory : IComparer<StoryItem>
    {
        public int Compare(StoryItem x, StoryItem y)
        {
            if (x.ConfigData.TabId == y.ConfigData.TabId)
            {
                return x.ConfigData.Order > y.ConfigData.Order ? 1 : -1;
            }
            return x.ConfigData.TabId > y.ConfigData.TabId ? 1 : -1;
        }
        public static OrderStory Instance = new OrderStory();
    }

    /// <summary>
    /// Returns the tab's items with worn ones first, then the rest, and each group is kept in
    /// ascending Order by insertion. Orders 3, 1, 2 arriving in that order build [3], then [1, 3],
    /// then [1, 2, 3]. Equal Orders keep arrival order, since insertion goes before the first
    /// strictly greater one.
    /// </summary>
    private List<StoryItem> AfterOrderStory(Dictionary<int, StoryItem> storys, int tabId)
    {
        List<StoryItem> outList = new List<StoryItem>();
        List<StoryItem> outOtherList = new List<StoryItem>();
        StoryItem story = null;
        foreach (var kv in storys)
        {
            story = kv.Value;
            if (story.ConfigData.TabId != tabId)
            {
                continue;
            }

            bool takeOn = Singleton<SaveDataManager>.Instance.CurrProtagData.IsTakeOnStory(story.Id);
            List<StoryItem> tempList = (takeOn) ? outList : outOtherList;
            int index = IndexInsertList(tempList, story);
            if (index == -1)
            {
                tempList.Add(story);
            }
            else
            {
                tempList.Insert(index, story);
            }
        }
        outList.AddRange(outOtherList);
        return outList;
    }

    /// <summary>
    /// Returns the index of the first entry that should come after story: same TabId with a greater
    /// Order, or a greater TabId. -1 means append. Every entry passed from AfterOrderStory shares
    /// the tab, so only Order decides.
    /// </summary>
    private int IndexInsertList(List<StoryItem> list, StoryItem story)
    {
        StoryItem tempStory = null;
        for (int i = 0; i < list.Count; ++i)
        {
            tempStory = list[i];
            if (tempStory != null)
            {
                if (tempStory.ConfigData.TabId == story.ConfigData.TabId)
                {
                    if (tempStory.ConfigData.Order > story.ConfigData.Order)
                    {
                        return i;
                    }
                }
                else if (tempStory.ConfigData.TabId > story.ConfigData.TabId)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Moves the highlight to this slot and fills the description panel. For wearable items it also
    /// shows the first granted skill's description, the next level's soul cost and the current
    /// soul. An empty slot clears all text and hides the skill panel.
    /// </summary>
    private void OnSelectItem(BagItem item)
    {
        foreach (BagItem bagItem in m_BagGrid.GridItemS)
        {
            bagItem.RefreshSelectFx(item);
        }

        if (item.itemStory != null)
        {
            m_Name.SetMultipleLText(item.itemStory.NameId);
            _descriptionPrefix.SetMultipleLText(1344);
            m_Description.SetMultipleLText(item.itemStory.DescriptionId);
            // Calls RemoveModule for the Story module with this item's id, the same id the slot's
            // new marker checks.
            Singleton<GameInfo>.Instance.RemoveModule(ENewModule.Story, item.itemStory.Id);

            if (item.itemStory.ConfigData.CanWear == 1)
            {
                _skillDescRoot.SetActive(true);
                _skillDescPrefix.SetMultipleLText(1344);
                StoryItemConfigure.AddSkillList addSkills = item.itemStory.ConfigData.AddSkill;
                if(addSkills.Count > 0)
                {
                    int skillID = addSkills[0];
                    SkillData skillData = ConfigManager.SkillDatas.GetData(skillID);
                    // No skill text is set when the item grants no skill or the id has no data, so
                    // the earlier description stays.
                    if(skillData)
                    {
                        _skillDescription.SetMultipleLText(skillData.DescriptionLanguageId);
                    }
                }

                int lv = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryLevel(item.itemStory.Id);

                List<UnlockItemWearLevel> tmpUnlockItemLevel = XUtil.GetRealseCfg().UnlockItemLevel;
                UnlockItemWearLevel tmpUnLock = null;
                foreach (var cfg in tmpUnlockItemLevel)
                {
                    if (cfg.UnlockLevel == lv + 1)
                    {
                        tmpUnLock = cfg;
                        break;
                    }
                }

                // No unlock entry for the next level means max level, and the cost reads Max in
                // red.
                bool isMax = tmpUnLock == null;
                if(isMax)
                {
                    _skillCostSoul.text = "Max";
                    _skillCostSoul.color = StaticColor.CustomRed;
                }
                else
                {
                    StoryItemConfigure itemConfig = item.itemStory.ConfigData;
                    float cost = XUtil.CalculateGrowedValue(lv + 1, itemConfig.UpgradeBase, itemConfig.UpgradeLinear, itemConfig.UpgradePower);
                    _skillCostSoul.SetNumber(cost);
                    // Gray when affordable and red when soul is short: with cost 40, soul 40 shows
                    // gray and soul 39 red.
                    _skillCostSoul.color = (Singleton<SaveDataManager>.Instance.CurrProtagData.Soul >= cost) ? StaticColor.CustomGray : StaticColor.CustomRed;
                }
                _skillCurrSoul.SetNumber(Singleton<SaveDataManager>.Instance.CurrProtagData.Soul);
            }
            else
            {
                _skillDescRoot.SetActive(false);
            }
        }
        else
        {
            m_Name.EmptyLText();
            _descriptionPrefix.EmptyLText();
            m_Description.EmptyLText();
            _skillDescRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Turns interactivity and raycast hits of every slot and tab on or off together.
    /// </summary>
    private void EnableBagItems(bool active)
    {
        if (m_BagGrid.GridItemS != null)
        {
            BagItem bagItem = null;
            for (int i = 0; i < m_BagGrid.GridItemS.Count; i++)
            {
                bagItem = m_BagGrid.GridItemS[i];
                if (bagItem != null)
                {
                    bagItem.EnableButton(active);
                }
            }
        }

        foreach (TabItem tab in _navigationTabs)
        {
            if (tab != null)
            {
                tab.EnableButton(active);
            }
        }
    }

    /// <summary>
    /// Hiding the list here fires its hide callback even when the list was already hidden.
    /// </summary>
    private void Clear()
    {
        m_Name.EmptyLText();
        _descriptionPrefix.EmptyLText();
        m_Description.EmptyLText();
        _controlComponent.Hide();
    }

    /// <summary>
    /// Cancel or escape closes an open action list, consumes the press and returns without the base
    /// handler; otherwise it falls through to the base handler. Prev and next tab close the list
    /// first, so the grid is rebuilt with no raised slot.
    /// </summary>
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Cancel:
            case EInGameCommand.UI_Escape:
                if (inCmdState.InputState == EInputState.Press && _controlComponent.IsActive)
                {
                    _controlComponent.Hide();
                    inCmdState.Do();
                    return;
                }
                break;
            case EInGameCommand.UI_PrevTab:
                if (inCmdState.InputState == EInputState.Press)
                {
                    if (_controlComponent.IsActive)
                    {
                        _controlComponent.Hide();
                    }
                    TabIndex--;
                    inCmdState.Do();
                }
                break;
            case EInGameCommand.UI_NextTab:
                if (inCmdState.InputState == EInputState.Press)
                {
                    if (_controlComponent.IsActive)
                    {
                        _controlComponent.Hide();
                    }
                    TabIndex++;
                    inCmdState.Do();
                }
                break;
        }
        base.HandleInputCommand(inCmdState);
    }

    /// <summary>
    /// Pop-up of action buttons for one slot. It keeps the slot it was shown for and passes it to
    /// whichever click callback fires. Select and deselect only restyle the button label: font 25
    /// and white when selected, 17 and gray otherwise.
    /// </summary>
    public class ControlList
    {
        private BagItem _bagItemCtrl = null;
        private Transform _transform = null;
        private XButton _btnUse = null;
        private XButton _btnSynthesis = null;
        private XButton _btnUpgrade = null;
        private XButton _btnWear = null;
        private XButton _btnTakeOff = null;

        private XTextMeshUGUI _txtUse = null;
        private XTextMeshUGUI _txtSynthesis = null;
        private XTextMeshUGUI _txtUpgrade = null;
        private XTextMeshUGUI _txtWear = null;
        private XTextMeshUGUI _txtTakeOff = null;

        private System.Action<BagItem> _actUse = null;
        private System.Action<BagItem> _actSynthesis = null;
        private System.Action<BagItem> _actUpgrade = null;
        private System.Action<BagItem> _actWear = null;
        private System.Action<BagItem> _actTakeOff = null;
        private System.Action<BagItem> _actShow = null;
        private System.Action<BagItem> _actHide = null;

        public ControlList(Transform transform)
        {
            _transform = transform;
            _btnUse = transform.FindComponentAtPath<XButton>("content/Use");
            _txtUse = transform.FindComponentAtPath<XTextMeshUGUI>("content/Use/Name");

            _btnSynthesis = transform.FindComponentAtPath<XButton>("content/Synthesis");
            _txtSynthesis = transform.FindComponentAtPath<XTextMeshUGUI>("content/Synthesis/Name");

            _btnUpgrade = transform.FindComponentAtPath<XButton>("content/Upgrade");
            _txtUpgrade = transform.FindComponentAtPath<XTextMeshUGUI>("content/Upgrade/Name");

            _btnWear = transform.FindComponentAtPath<XButton>("content/Wear");
            _txtWear = transform.FindComponentAtPath<XTextMeshUGUI>("content/Wear/Name");

            _btnTakeOff = transform.FindComponentAtPath<XButton>("content/TakeOff");
            _txtTakeOff = transform.FindComponentAtPath<XTextMeshUGUI>("content/TakeOff/Name");

            // Use plays no select or click sound and Upgrade no click sound; the other buttons'
            // sound settings are left as they are.
            this._btnUse.PlaySoundOnSelect = this._btnUse.PlaySoundOnClick = this._btnUpgrade.PlaySoundOnClick = false;
            _btnUse.AddOnSelectAct(OnSelectUse);
            _btnUse.AddOnDeselectAct(OnDeselectUse);
            _btnUse.onClick.AddListener(OnClickUse);

            _btnSynthesis.AddOnSelectAct(OnSelectSynthesis);
            _btnSynthesis.AddOnDeselectAct(OnDeselectSynthesis);
            _btnSynthesis.onClick.AddListener(OnClickSynthesis);

            _btnUpgrade.AddOnSelectAct(OnSelectUpgrade);
            _btnUpgrade.AddOnDeselectAct(OnDeselectUpgrade);
            _btnUpgrade.onClick.AddListener(OnClickUpgrade);

            _btnWear.AddOnSelectAct(OnSelectWear);
            _btnWear.AddOnDeselectAct(OnDeselectWear);
            _btnWear.onClick.AddListener(OnClickWear);

            _btnTakeOff.AddOnSelectAct(OnSelectTakeOff);
            _btnTakeOff.AddOnDeselectAct(OnDeselectTakeOff);
            _btnTakeOff.onClick.AddListener(OnClickTakeOff);
        }

        private void OnClickTakeOff()
        {
            if (_actTakeOff != null)
            {
                _actTakeOff(_bagItemCtrl);
            }
        }

        private void OnDeselectTakeOff()
        {
            _txtTakeOff.SetFontSize(17);
            _txtTakeOff.color = StaticColor.CustomGray;
        }

        private void OnSelectTakeOff()
        {
            _txtTakeOff.SetFontSize(25);
            _txtTakeOff.color = Color.white;
        }

        private void OnClickWear()
        {
            if (_actWear != null)
            {
                _actWear(_bagItemCtrl);
            }
        }

        private void OnDeselectWear()
        {
            _txtWear.SetFontSize(17);
            _txtWear.color = StaticColor.CustomGray;
        }

        private void OnSelectWear()
        {
            _txtWear.SetFontSize(25);
            _txtWear.color = Color.white;
        }

        private void OnClickUpgrade()
        {
            if (_actUpgrade != null)
            {
                _actUpgrade(_bagItemCtrl);
            }
        }

        private void OnDeselectUpgrade()
        {
            _txtUpgrade.SetFontSize(17);
            _txtUpgrade.color = StaticColor.CustomGray;
        }

        private void OnSelectUpgrade()
        {
            _txtUpgrade.SetFontSize(25);
            _txtUpgrade.color = Color.white;
        }

        private void OnClickSynthesis()
        {
            if(_actSynthesis !=null)
            {
                _actSynthesis(_bagItemCtrl);
            }
        }

        private void OnDeselectSynthesis()
        {
            _txtSynthesis.SetFontSize(17);
            _txtSynthesis.color = StaticColor.CustomGray;
        }

        private void OnSelectSynthesis()
        {
            _txtSynthesis.SetFontSize(25);
            _txtSynthesis.color = Color.white;
        }

        private void OnClickUse()
        {
            if(_actUse != null)
            {
                _actUse(_bagItemCtrl);
            }
        }

        private void OnDeselectUse()
        {
            _txtUse.SetFontSize(17);
            _txtUse.color = StaticColor.CustomGray;
        }

        private void OnSelectUse()
        {
            _txtUse.SetFontSize(25);
            _txtUse.color = Color.white;
        }

        /// <summary>
        /// True only while the list's own object is active; a null transform reads as inactive.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _transform != null && _transform.gameObject.activeSelf;
            }
        }

        /// <summary>
        /// Removing before adding keeps one handler from being registered twice; every Add method
        /// here and in TabItem uses the same pattern.
        /// </summary>
        public void AddClickTakeOffAct(System.Action<BagItem> act)
        {
            _actTakeOff -= act;
            _actTakeOff += act;
        }

        public void AddClickWearAct(System.Action<BagItem> act)
        {
            _actWear -= act;
            _actWear += act;
        }

        public void AddClickUpgradeAct(System.Action<BagItem> act)
        {
            _actUpgrade -= act;
            _actUpgrade += act;
        }

        public void AddClickUseAct(System.Action<BagItem> act)
        {
            _actUse -= act;
            _actUse += act;
        }

        public void AddClickSynthesisAct(System.Action<BagItem> act)
        {
            _actSynthesis -= act;
            _actSynthesis += act;
        }

        public void AddShowAct(System.Action<BagItem> act)
        {
            _actShow -= act;
            _actShow += act;
        }

        public void AddHideAct(System.Action<BagItem> act)
        {
            _actHide -= act;
            _actHide += act;
        }

        /// <summary>
        /// Moves the list onto the slot and shows Use for CanUse 1, Synthesis for CanSynthesis 1
        /// and Upgrade for CanWear 1. A wearable item gets Wear or TakeOff depending on whether it
        /// is worn. Focus goes to Use, else Upgrade, else Synthesis, so Wear and TakeOff never get
        /// the first focus.
        /// </summary>
        public void Show(BagItem item)
        {
            this._bagItemCtrl = item;
            this._transform.position = item.m_Transform.position;
            this._transform.gameObject.SetActive(true);
            this._btnUse.gameObject.SetActive(item.itemStory.ConfigData.CanUse == 1);
            this._btnSynthesis.gameObject.SetActive(item.itemStory.ConfigData.CanSynthesis == 1);
            this._btnUpgrade.gameObject.SetActive(item.itemStory.ConfigData.CanWear == 1);
            bool isTakeOn = Singleton<SaveDataManager>.Instance.CurrProtagData.IsTakeOnStory(item.itemStory.Id);
            this._btnWear.gameObject.SetActive(item.itemStory.ConfigData.CanWear == 1 && !isTakeOn);
            this._btnTakeOff.gameObject.SetActive(item.itemStory.ConfigData.CanWear == 1 && isTakeOn);
            if (this._btnUse.gameObject.activeSelf)
            {
                this._btnUse.Select();
            }
            else if(this._btnUpgrade.gameObject.activeSelf)
            {
                this._btnUpgrade.Select();
            }
            else
            {
                this._btnSynthesis.Select();
            }

            if(_actShow != null)
            {
                _actShow(item);
            }
        }

        /// <summary>
        /// Resets every label to the deselected style, hides the object, then reports the last
        /// shown slot to the hide callback.
        /// </summary>
        public void Hide()
        {
            this.OnDeselectTakeOff();
            this.OnDeselectSynthesis();
            this.OnDeselectUpgrade();
            this.OnDeselectUse();
            this.OnDeselectWear();
            this._transform.gameObject.SetActive(false);
            if(_actHide != null)
            {
                _actHide(_bagItemCtrl);
            }
        }
    }

    /// <summary>
    /// One grid slot. Refresh binds it to a story item and redraws it; Empty unbinds it, leaving
    /// itemStoryId -1 and itemStory null, which the menu's handlers treat as an empty slot.
    /// </summary>
    public class BagItem : UIContainer<BagItem>.UIGridItem
    {
        public int itemStoryId { get; private set; }
        public StoryItem itemStory { get; private set; }
        private XTextMeshUGUI m_Number = null;
        private Image _imgIcon = null;
        private Image _imgWore = null;
        private Image _imgSelect = null;
        private Canvas _canvasContent = null;
        private CheckNewModule _checkModule = null;
        private Text _txtLevel = null;

        public void Refresh(int storyID, StoryItem story)
        {
            itemStoryId = storyID;
            itemStory = story;
            UpdateView();
        }

        /// <summary>
        /// Highlights this slot only when it is the same object as the argument.
        /// </summary>
        public void RefreshSelectFx(BagItem bagItem)
        {
            bool valid = ((object)this == (object)bagItem);
            if(valid)
            {
                _imgSelect.enabled = true;
            }
            else
            {
                _imgSelect.enabled = false;
            }
            
        }

        /// <summary>
        /// Both are switched so a disabled slot neither reacts to input nor catches pointer hits.
        /// </summary>
        public void EnableButton(bool active)
        {
            ItemButton.interactable = active;
            ItemButton.image.raycastTarget = active;
        }

        /// <summary>
        /// Overriding sorting with order 20000 draws this slot's content above other canvases while
        /// the action list is open for it.
        /// </summary>
        public void UpperCanvas()
        {
            _canvasContent.overrideSorting = true;
            _canvasContent.sortingOrder = 20000;
        }

        public void LowerCanvas()
        {
            _canvasContent.overrideSorting = false;
        }

        public void RefreshNum()
        {
            if (m_Number != null)
            {
                m_Number.SetNumber(itemStory.Count);
            }
        }

        public void RefreshLevel()
        {
            int lv = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryLevel(itemStory.Id);
            _txtLevel.text = lv.ToString();
        }

        public void RefreshWearState()
        {
            _imgWore.enabled = (itemStory.ConfigData.CanWear == 1 && Singleton<SaveDataManager>.Instance.CurrProtagData.IsTakeOnStory(itemStory.Id));
        }

        /// <summary>
        /// Counts show only for non-wearable items and level text only for wearable ones; the new
        /// marker is pointed at this item's id in the Story module.
        /// </summary>
        private void UpdateView()
        {
            if (_imgIcon != null)
            {
                this._imgIcon.OrderSetSprite(itemStory.IconName, true);
            }
            if (m_Number != null && itemStory.ConfigData.CanWear != 1)
            {
                m_Number.SetNumber(itemStory.Count);
            }
            else
            {
                m_Number.EmptyLText();
            }

            _checkModule.CheckModule = ENewModule.Story;
            _checkModule.CheckId = itemStory.Id;

            _txtLevel.gameObject.SetActive(itemStory.ConfigData.CanWear == 1);

            RefreshWearState();
            RefreshLevel();
        }

        /// <summary>
        /// Resolves the child components by path once per slot; the selection highlight starts off.
        /// </summary>
        protected override void OnInitialize(Transform itemTrans)
        {
            this._canvasContent = itemTrans.FindComponentAtPath<Canvas>("CanvasRoot");
            this.m_Number = itemTrans.FindComponentAtPath<XTextMeshUGUI>("CanvasRoot/Number");
            this._imgIcon = itemTrans.FindComponentAtPath<UnityEngine.UI.Image>("CanvasRoot/Icon");
            this._checkModule = itemTrans.FindComponentAtPath<CheckNewModule>("CanvasRoot/New");
            this._txtLevel = itemTrans.FindComponentAtPath<Text>("CanvasRoot/Level");
            this._imgWore = itemTrans.FindComponentAtPath<UnityEngine.UI.Image>("CanvasRoot/Wore");
            this._imgSelect = itemTrans.FindComponentAtPath<UnityEngine.UI.Image>("SelectFx");
            _imgSelect.enabled = false;
        }

        internal void Empty()
        {
            this.itemStoryId = -1;
            this.itemStory = null;
            m_Number.EmptyLText();
            _checkModule.Clear();
            _txtLevel.gameObject.SetActive(false);
            _imgIcon.enabled = false;
            _imgWore.enabled = false;
        }
    }

    /// <summary>
    /// One navigation tab. Its tab id is also the language id of its title; a click reports Index,
    /// while Select reports TabId.
    /// </summary>
    public class TabItem
    {
        public int Index { get; private set; }
        public int TabId { get; private set; }

        private Image _imgSelect = null;
        private XTextMeshUGUI _txtTitle = null;
        private XButton _btnTab = null;
        private CheckNewModule _checkModule = null;

        private System.Action<int> _selectAct = null;
        private System.Action<int> _clickAct = null;

        public TabItem(Transform transform, int tabId, int index)
        {
            this.Index = index;
            this.TabId = tabId;
            this._btnTab = transform.GetComponent<XButton>();
            this._imgSelect = transform.FindComponentAtPath<Image>("Select");
            this._txtTitle = transform.FindComponentAtPath<XTextMeshUGUI>("Title");
            this._checkModule = transform.FindComponentAtPath<CheckNewModule>("New");
            this._txtTitle.SetMultipleLText(tabId);

            this._btnTab.onClick.AddListener(OnClickButtonTab);
        }

        /// <summary>
        /// Sets the ids whose new state the tab's marker checks in the Story module.
        /// </summary>
        public void SetTabNewCheckIds(List<int> ids)
        {
            this._checkModule.CheckModule = ENewModule.Story;
            this._checkModule.SetCheckIds(ids);
        }

        public void EnableButton(bool active)
        {
            this._btnTab.interactable = active;
            this._btnTab.image.raycastTarget = active;
        }

        private void OnClickButtonTab()
        {
            if (_clickAct != null)
            {
                _clickAct(this.Index);
            }
        }

        /// <summary>
        /// Called on every tab with the chosen id. The matching tab shows its highlight at font 27
        /// and fires the select callback; the others drop to font 20.
        /// </summary>
        public void Select(int tabId)
        {
            bool valid = (this.TabId == tabId);
            _imgSelect.enabled = valid;
            _txtTitle.fontSize = valid ? 27 : 20;
            if (valid && _selectAct != null)
            {
                _selectAct(this.TabId);
            }
        }

        public void AddSelectAct(System.Action<int> act)
        {
            this._selectAct -= act;
            this._selectAct += act;
        }

        public void AddClickAct(System.Action<int> act)
        {
            this._clickAct -= act;
            this._clickAct += act;
        }
    }
}
