/*
 * Fills the pause menu's record screen with three parts: current-run statistics, platform-wide
 * stats, and a scrollable list of monsters grouped by name for either dispels or deaths. Widgets
 * are looked up once in InitView, and each OnShow rereads the save data and the PlatformManager
 * stats, then selects the Dispel button. The Dispel and Death select actions switch the tab, which
 * highlights it and rebuilds the list from the matching record dictionary. List rows are pooled in
 * _listItems: ClearItmes marks them all invalid, and GetValidItem reuses or instantiates them. Up
 * and down arrows scroll the list content.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PauseAchievementMenu : MenuBase
{
    [Header("Property")]
    public GameObject GridContainer;
    public GameObject GridItem;
    public Transform AppendRoot;

    [Header("Grid")]
    public UIContainerInitializeVo.GridContainerVo GridVo;

    /// <summary>
    /// Template cloned by GetValidItem; it is hidden after each rebuild so only the clones show.
    /// </summary>
    public PauseAchievementItem ItemPrefab;

    /// <summary>
    /// Content of the scroll view moved by MoveScrollDescrition; its path under AppentRoot must
    /// match the hierarchy exactly.
    /// </summary>
    private RectTransform _rtransContent;
    private Image _imgMonsterOther;

    private bool _bInitView;

    /// <summary>
    /// Pool of instantiated rows; it only grows, and each row's IsValid flag tells whether it is in
    /// use for the current list.
    /// </summary>
    private List<PauseAchievementItem> _listItems = new List<PauseAchievementItem>();

    void InitView()
    {
        if (!_bInitView)
        {
            _bInitView = true;
            // Both record init methods run before the content lookups; InitCurrentRecord also
            // registers the tab select handlers, which must exist before OnShow selects
            // _btnDispel.
            InitCurrentRecord();
            InitGlobalRecord();
            _imgMonsterOther = transform.FindComponentAtPath<Image>("MonsterOther");

            _rtransContent = transform.FindComponentAtPath<RectTransform>("AppentRoot/Viewport/Content");
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        InitView();
        RefreshCurrentRecord();
        RefreshGlobalRecord();

        // The Dispel button has OnSelectDispel registered as its select action in
        // InitCurrentRecord.
        if (_btnDispel != null)
        {
            _btnDispel.Select();
            _btnDispel.ForceHighlight();
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        // Resetting to None lets the next switch to Dispel pass the inequality check in
        // SwitchCurrentRecordTab, so the list is rebuilt on the next show instead of being
        // skipped.
        _currentRecordTab = ECurrentRecordTab.None;
    }

    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        // Unlike the language menu, InputState is not checked here, so each call that carries an
        // arrow command acts on it.
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.Game_RightArrow:
            case EInGameCommand.Game_LeftArrow:
                // Left and right get Do() and trigger nothing else here.
                inCmdState.Do();
                break;
            case EInGameCommand.Game_UpArrow:
                // Up passes -1 and down passes +1, lowering or raising the content's anchored y.
                MoveScrollDescrition(-1);
                inCmdState.Do();
                break;
            case EInGameCommand.Game_DownArrow:
                MoveScrollDescrition(1);
                inCmdState.Do();
                break;
        }

        // The base handler runs for every command, including the arrows handled above.
        base.HandleInputCommand(inCmdState);
    }

    /// <summary>
    /// Scroll speed in units per second: at 100 and 60 frames per second the content moves about
    /// 1.67 units per frame.
    /// </summary>
    public float MoveSpeedScroll = 100f;

    private void InitGlobalRecord()
    {
        _txtNumEvades = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumEvades/Value");
        _txtNumTotalSouls = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumTotalSouls/Value");
        _txtNumTotalDispels = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumTotalDispels/Value");
        _txtNumEvadeStrikes = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumEvadeStrikes/Value");
        _txtNumBlocks = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumBlocks/Value");
        _txtNumBlockBullets = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumBlockBullets/Value");
        _txtNumDamageTotal = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumDamageTotal/Value");
        _txtNumDeathes = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumDeathes/Value");
        _txtNumHealCount = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumHealCount/Value");
        _txtNumHealAmount = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumHealAmount/Value");
        _txtNumExSupplies = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumExSupplies/Value");
        _txtNumSlaughterAttacks = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumSlaughterAttacks/Value");
        _txtNumFatalAttacks = this.transform.FindComponentAtPath<XTextMeshUGUI>("GlobalRecord/NumFatalAttacks/Value");
    }

    private XTextMeshUGUI _txtNumEvades;
    private XTextMeshUGUI _txtNumTotalSouls;
    private XTextMeshUGUI _txtNumTotalDispels;
    private XTextMeshUGUI _txtNumEvadeStrikes;
    private XTextMeshUGUI _txtNumBlocks;
    private XTextMeshUGUI _txtNumBlockBullets;
    private XTextMeshUGUI _txtNumDamageTotal;
    private XTextMeshUGUI _txtNumDeathes;
    private XTextMeshUGUI _txtNumHealCount;
    private XTextMeshUGUI _txtNumHealAmount;
    private XTextMeshUGUI _txtNumExSupplies;
    private XTextMeshUGUI _txtNumSlaughterAttacks;
    private XTextMeshUGUI _txtNumFatalAttacks;

    private void RefreshGlobalRecord()
    {
        // Each stat is written only when GetStat returns true; otherwise its label keeps the text
        // it had before.
        int stat;
        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumEvades, out stat))
        {
            _txtNumEvades.SetNumber(stat);
        }

        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumTotalSouls, out stat))
        {
            _txtNumTotalSouls.SetNumber(stat);
        }

        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumTotalDispels, out stat))
        {
            _txtNumTotalDispels.SetNumber(stat);
        }

        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumEvadeStrikes, out stat))
        {
            _txtNumEvadeStrikes.SetNumber(stat);
        }

        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumBlocks, out stat))
        {
            _txtNumBlocks.SetNumber(stat);
        }

        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumBlockBullets, out stat))
        {
            _txtNumBlockBullets.SetNumber(stat);
        }

        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumDeathes, out stat))
        {
            _txtNumDeathes.SetNumber(stat);
        }

        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumHealCount, out stat))
        {
            _txtNumHealCount.SetNumber(stat);
        }

        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumHealAmount, out stat))
        {
            _txtNumHealAmount.SetNumber(stat);
        }

        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumExSupplies, out stat))
        {
            _txtNumExSupplies.SetNumber(stat);
        }

        // The NumTotalDamage stat feeds the NumDamageTotal label.
        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumTotalDamage, out stat))
        {
            _txtNumDamageTotal.SetNumber(stat);
        }

        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumSlaughterAttacks, out stat))
        {
            _txtNumSlaughterAttacks.SetNumber(stat);
        }

        if (Singleton<PlatformManager>.Instance.GetStat(EStat.NumFatalAttacks, out stat))
        {
            _txtNumFatalAttacks.SetNumber(stat);
        }

    }

    #region  Current 

    private XTextMeshUGUI _txtPlayTime;
    private XTextMeshUGUI _txtPotion;
    private XTextMeshUGUI _txtHealth;

    private XTextMeshUGUI _txtDispel;
    private XTextMeshUGUI _txtDeath;
    private XTextMeshUGUI _txtNumDispel;
    private XTextMeshUGUI _txtNumDeath;

    private XTextMeshUGUI _txtNumLevel;
    private XTextMeshUGUI _txtDifficult;

    private XButton _btnDispel;
    private XButton _btnDeath;

    private Image _imgDispel;
    private Image _imgDeath;
    private ECurrentRecordTab _currentRecordTab;

    enum ECurrentRecordTab
    {
        None = 0,
        Dispel = 1,
        Death = 2,
    }

    /// <summary>
    /// Looks up the current-run widgets. The Dispel and Death entries each have a Text label, a
    /// Value count and a Select image, and the button itself sits on the parent.
    /// </summary>
    private void InitCurrentRecord()
    {
        _txtPlayTime = this.transform.FindComponentAtPath<XTextMeshUGUI>("CurrRecord/PlayTime/Value");
        _txtPotion = this.transform.FindComponentAtPath<XTextMeshUGUI>("CurrRecord/Potion/Value");
        _txtHealth = this.transform.FindComponentAtPath<XTextMeshUGUI>("CurrRecord/Health/Value");

        _txtDispel = this.transform.FindComponentAtPath<XTextMeshUGUI>("CurrRecord/Dispel/Text");
        _txtDeath = this.transform.FindComponentAtPath<XTextMeshUGUI>("CurrRecord/Death/Text");
        _txtNumDispel = this.transform.FindComponentAtPath<XTextMeshUGUI>("CurrRecord/Dispel/Value");
        _txtNumDeath = this.transform.FindComponentAtPath<XTextMeshUGUI>("CurrRecord/Death/Value");

        _txtNumLevel = this.transform.FindComponentAtPath<XTextMeshUGUI>("CurrRecord/Level/Value");
        _txtDifficult = this.transform.FindComponentAtPath<XTextMeshUGUI>("CurrRecord/Difficult/Text");

        _imgDispel = this.transform.FindComponentAtPath<Image>("CurrRecord/Dispel/Select");
        _imgDeath = this.transform.FindComponentAtPath<Image>("CurrRecord/Death/Select");

        _btnDispel = this.transform.FindComponentAtPath<XButton>("CurrRecord/Dispel");
        _btnDeath = this.transform.FindComponentAtPath<XButton>("CurrRecord/Death");

        // These handlers are the only route into SwitchCurrentRecordTab in this class.
        _btnDispel.AddOnSelectAct(OnSelectDispel);
        _btnDeath.AddOnSelectAct(OnSelectDeath);
    }

    private void OnSelectDeath()
    {
        SwitchCurrentRecordTab(ECurrentRecordTab.Death);
    }

    private void OnSelectDispel()
    {
        SwitchCurrentRecordTab(ECurrentRecordTab.Dispel);
    }

    private void RefreshCurrentRecord()
    {
        // Tab labels are set from fixed language ids on each refresh.
        _txtDispel.SetMultipleLText(1334);
        _txtDeath.SetMultipleLText(1335);

        var data = Singleton<SaveDataManager>.Instance.CurrProtagData;
        // With no current character data, every current-run field keeps its previous text.
        if (data != null)
        {
            // Seconds are truncated to whole seconds. Hours run past 24, so 90000 s shows
            // 25:00:00.
            TimeSpan PlayTime = new TimeSpan(0, 0, (int)data.PlayedTime);
            _txtPlayTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)PlayTime.TotalHours, PlayTime.Minutes, PlayTime.Seconds);
            _txtPotion.SetNumber(data.ExSupplies);
            _txtHealth.SetNumber(data.HealedTimes);

            // Totals sum every dictionary value, including monsters that CombineMonsterName later
            // drops, so a total can exceed the sum of the rows shown.
            _txtNumDispel.SetNumber(GetNumber(data.DispelRecords));
            _txtNumDeath.SetNumber(GetNumber(data.DeathRecords));

            _txtNumLevel.SetNumber(data.Level);
            _txtDifficult.SetMultipleLText(XUtil.GetDifficultyMLId((EDifficultyType)data.Difficulty));
        }
    }

    /// <summary>
    /// Does nothing when the tab is unchanged, so reselecting the active button does not rebuild
    /// the list.
    /// </summary>
    private void SwitchCurrentRecordTab(ECurrentRecordTab newTab)
    {
        if (_currentRecordTab != newTab)
        {
            _currentRecordTab = newTab;
            SelectCurrentRecordTab();
            ShowProtagRecord();
        }
    }

    private void SelectCurrentRecordTab()
    {
        // The active tab gets white text and its Select image, while the other gets CustomYellow
        // with its image off. With None, both are yellow and both images are off.
        _txtDispel.color = _currentRecordTab == ECurrentRecordTab.Dispel ? Color.white : StaticColor.CustomYellow;
        _txtDeath.color = _currentRecordTab == ECurrentRecordTab.Death ? Color.white : StaticColor.CustomYellow;
        _imgDispel.enabled = _currentRecordTab == ECurrentRecordTab.Dispel;
        _imgDeath.enabled = _currentRecordTab == ECurrentRecordTab.Death;
    }

    /// <summary>
    /// Sums every value: {101:3, 102:2} gives 5, and an empty dictionary gives 0.
    /// </summary>
    private int GetNumber(Dictionary<int, int> monsters)
    {
        var num = 0;
        foreach (var pair in monsters)
        {
            num += pair.Value;
        }

        return num;
    }

    private void ShowProtagRecord()
    {
        var protagData = Singleton<SaveDataManager>.Instance.CurrProtagData;
        // Nothing is rebuilt without character data, and the None tab also leaves the list as it
        // is.
        if (protagData == null)
            return;

        if (_currentRecordTab == ECurrentRecordTab.Dispel)
        {
            RebuildMonsterList(protagData.DispelRecords);
        }
        else if (_currentRecordTab == ECurrentRecordTab.Death)
        {
            RebuildMonsterList(protagData.DeathRecords);
        }
    }

    private void RebuildMonsterList(Dictionary<int, int> monsters)
    {
        // All pooled rows are cleared first, so an empty or null dictionary leaves an empty list.
        ClearItmes();
        if (monsters != null && monsters.Count > 0)
        {
            var listInfos = CombineMonsterName(monsters);
            MonsterInfo currInfo = null;
            for (int i = 0; i < listInfos.Count; i++)
            {
                currInfo = listInfos[i];
                if (currInfo != null)
                {
                    var item = GetValidItem();
                    item.Refresh(currInfo.nameMLId, currInfo.deathNumber, currInfo.iconName);

                }
            }

            // Hidden only when the dictionary has entries.
            _imgMonsterOther.enabled = false;
        }

        ItemPrefab.gameObject.SetActive(false);
    }

    private void ClearItmes()
    {
        PauseAchievementItem currItem = null;
        for (int i = 0; i < _listItems.Count; i++)
        {
            currItem = _listItems[i];
            if (currItem != null)
            {
                currItem.Clear();
            }
        }
    }

    /// <summary>
    /// Returns the first pooled row not in use. When all rows are in use, it clones ItemPrefab
    /// under AppendRoot, resets its local transform and adds it to the pool. After three rows were
    /// used and ClearItmes ran, a two-entry list reuses rows 0 and 1, and row 2 stays hidden.
    /// </summary>
    private PauseAchievementItem GetValidItem()
    {
        PauseAchievementItem currItem = null;
        for (int i = 0; i < _listItems.Count; i++)
        {
            if (_listItems[i] != null && !_listItems[i].IsValid)
            {
                currItem = _listItems[i];
                break;
            }
        }

        if (currItem == null)
        {
            currItem = GameObject.Instantiate(this.ItemPrefab);
            currItem.transform.SetParent(this.AppendRoot);
            currItem.transform.ResetLocalPropertyS();
            _listItems.Add(currItem);
        }

        return currItem;
    }

    /// <summary>
    /// One list row: a name language id, a summed count and the icon name derived from that id.
    /// </summary>
    public class MonsterInfo
    {
        public int nameMLId = 0;
        public int deathNumber = 0;
        public string iconName = string.Empty;
    }

    /// <summary>
    /// Groups monster ids by their configured Name id and sums their counts, in the dictionary's
    /// enumeration order. Ids missing from the config, or with Name 0 or less, are dropped. For
    /// example, ids 101 (3) and 102 (2) both named 500 give one entry for 500 with 5.
    /// </summary>
    private List<MonsterInfo> CombineMonsterName(Dictionary<int, int> monsters)
    {
        var listInfos = new List<MonsterInfo>();

        foreach (var currPair in monsters)
        {
            if (ConfigManager.MonsterConfigs.ConfigDict.Contains(currPair.Key))
            {
                var currCfg = ConfigManager.MonsterConfigs.ConfigDict[currPair.Key];
                if (currCfg.Name > 0)
                {
                    // Linear search of the list built so far, so grouping is by name id, not by
                    // monster id.
                    var mInfo = listInfos.Find(vo => vo.nameMLId == currCfg.Name);
                    if (mInfo == null)
                    {
                        mInfo = new MonsterInfo();
                        mInfo.nameMLId = currCfg.Name;
                        mInfo.iconName = XUtil.GetMonsterIconName(currCfg.Name);
                        listInfos.Add(mInfo);
                    }

                    mInfo.deathNumber += currPair.Value;
                }
            }
        }

        return listInfos;
    }

    private void MoveScrollDescrition(int direction)
    {
        // Uses unscaled time, so scrolling still moves when Time.timeScale is 0. Example:
        // direction 1, speed 100 and a 0.02 s frame give +2.
        var delta = direction * this.MoveSpeedScroll * Time.unscaledDeltaTime;
        var currAnchor = _rtransContent.anchoredPosition;
        // y is clamped between 0 and the content's sizeDelta.y: y 199 plus 2 with a height of 200
        // becomes 200.
        _rtransContent.anchoredPosition = new Vector2(currAnchor.x, Mathf.Clamp(currAnchor.y + delta, 0, _rtransContent.sizeDelta.y));
    }
    #endregion

}
