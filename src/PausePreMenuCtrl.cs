/*
 * Builds and drives the right-hand list of pause menu entries. InitView creates a vertical
 * container and registers click and update callbacks. OnShow rebuilds the entries in the fixed
 * _menuQueue order, dropping Mission in TA mode, and gives each entry its label, new-content
 * marker and right-navigation target before restoring the selection. A click opens the matching
 * sub-menu through UIManager. For Exit, the level mode decides between a confirmation tip, a
 * return to the revive page and a direct exit to the title screen. _lastSelectItem carries the
 * selection across reopenings until Clear or ExitGame resets it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 菜单角色选项（右菜单，包含角色、套装、任务、说明、设置、教程、图鉴、退出）
/// </summary>
public class PausePreMenuCtrl : MonoBehaviour
{
    public GameObject MenuContainer;
    public GameObject MenuItem;
    public Transform MenuRoot;
    /// <summary>
    /// Layout settings passed to CreateGridContainer once, in InitView.
    /// </summary>
    public UIContainerInitializeVo.VeriticalContainerVo MenuVerticalVo;
    /// <summary>
    /// Optional highlight that is moved onto whichever item the container reports as updated; it is
    /// null-checked before use.
    /// </summary>
    public Transform MenuSelectFx;
    /// <summary>
    /// Every entry's right navigation points at this button, so pressing right from any entry lands
    /// on it.
    /// </summary>
    public XButton NavigationRight;
    private UIVerticalContainer<PausePreItem> _verticalContainer;       // 菜单子按钮管理
    /// <summary>
    /// Reselected by OnShow; Clear and ExitGame set it to null so the next opening starts at the
    /// first entry.
    /// </summary>
    private PausePreItem _lastSelectItem;                               // 上次点击的菜单按钮

    private bool _bInitialize;

    /// <summary>
    /// 角色、套装等子菜单选项
    /// </summary>
    public class PausePreItem : UIContainer<PausePreItem>.UIGridItem
    {
        private XTextMeshUGUI m_Name;
        private CheckNewModule _checkModule;
        public EPausePreMenuExtends MenuExtends { get; private set; }
        /// <summary>
        /// Navigation is a struct returned by a property, so a copy is edited and then assigned
        /// back to ItemButton.
        /// </summary>
        public void SetNavigationRight(XButton button)
        {
            Navigation slotNav = ItemButton.navigation;
            slotNav.selectOnRight = button;
            ItemButton.navigation = slotNav;
        }
        /// <summary>
        /// Sets the label from GetPausePreName and points the new-content marker at a module. Role
        /// watches Artifact; MonsterGuide, Story and Teaching watch their own modules; every other
        /// entry gets None.
        /// </summary>
        public void Refresh(EPausePreMenuExtends extends)
        {
            MenuExtends = extends;
            m_Name.SetMultipleLText(GetPausePreName(extends));

            switch(extends)
            {
				case EPausePreMenuExtends.Role:
					_checkModule.CheckModule = ENewModule.Artifact;
					break;
				case EPausePreMenuExtends.MonsterGuide:
					_checkModule.CheckModule = ENewModule.MonsterGuide;
					break;
				case EPausePreMenuExtends.Story:
					_checkModule.CheckModule = ENewModule.Story;
					break;
				case EPausePreMenuExtends.Teaching:
					_checkModule.CheckModule = ENewModule.Teaching;
					break;
				default:
					_checkModule.CheckModule = ENewModule.None;
					break;
            }
        }
        /// <summary>
        /// Puts the entry into its deselected look. OnShow calls this on every entry before
        /// selecting the first one, so no entry keeps a highlighted look from an earlier opening.
        /// </summary>
        public void Reset()
        {
            OnDeselectFx();
        }

        /// <summary>
        /// Maps each entry to the language id passed to SetMultipleLText; any value not listed,
        /// such as None, falls back to 1200.
        /// </summary>
        private int GetPausePreName(EPausePreMenuExtends eExtend)
        {
            switch (eExtend)
            {
                case EPausePreMenuExtends.Role:
                    return 1208;
                case EPausePreMenuExtends.Story:
                    return 1209;
                case EPausePreMenuExtends.Mission:
                    return 1210;
                case EPausePreMenuExtends.Option:
                    return 1211;
                case EPausePreMenuExtends.Teaching:
                    return 1212;
				case EPausePreMenuExtends.Achievement:
					return 1336;
				case EPausePreMenuExtends.MonsterGuide:
					return 1108;
				case EPausePreMenuExtends.Exit:
                    return 1213;
                default:
                    return 1200;
            }
        }
        protected override void OnInitialize(Transform itemTrans)
        {
            m_Name = itemTrans.FindComponentAtPath<XTextMeshUGUI>("Name");
            _checkModule = itemTrans.FindComponentAtPath<CheckNewModule>("New");
        }
        /// <summary>
        /// After the base handling, selection and deselection switch the label between a larger
        /// white style and a smaller gray one.
        /// </summary>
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

        private void OnSelectFx()
        {
            m_Name.SetFontSize(35);
            m_Name.color = Color.white;
        }

        private void OnDeselectFx()
        {
            m_Name.SetFontSize(27);
            m_Name.color = StaticColor.CustomGray;
        }
    }

    /// <summary>
    /// 菜单子选项的显示顺序
    /// </summary>
    private EPausePreMenuExtends[] _menuQueue = new EPausePreMenuExtends[]
        {
            EPausePreMenuExtends.Role,              // 角色
            EPausePreMenuExtends.Mission,           // 任务
            EPausePreMenuExtends.Teaching,          // 教程
            EPausePreMenuExtends.MonsterGuide,      // 魔物图鉴
            EPausePreMenuExtends.Story,             // 套装
			EPausePreMenuExtends.Achievement,       // 成就
            EPausePreMenuExtends.Option,            // 设置
            EPausePreMenuExtends.Exit               // 退出
        };

    internal void InitView()
    {
        if (!_bInitialize)
        {
            _bInitialize = true;
            // Created once; later rebuilds recycle its items instead of creating a new container.
            _verticalContainer = UIVerticalContainer<PausePreItem>.CreateGridContainer(MenuContainer, MenuRoot, MenuVerticalVo);
            _verticalContainer.AddClickItemAct(OnClickItem);
            _verticalContainer.AddUpdateItemAct(OnUpdateSelect);
        }
    }

    private void OnUpdateSelect(PausePreItem item)
    {
        if (MenuSelectFx)
        {
            MenuSelectFx.gameObject.SetActive(true);
            MenuSelectFx.position = item.m_Transform.position;
        }
    }

    /// <summary>
    /// 点击选项
    /// </summary>
    private void OnClickItem(PausePreItem item)
    {
        if (item != null)
        {
            // Recorded before the switch so the next OnShow reselects this entry.
            _lastSelectItem = item;
            switch (item.MenuExtends)
            {
                case EPausePreMenuExtends.Role:                      // 角色
                    UIManager.Instance.ShowUI(EMenuType.PauseRoleMenu);
                    break;
                case EPausePreMenuExtends.Story:                     // 护符
                    UIManager.Instance.ShowUI(EMenuType.PauseInventoryMenu_new);
                    break;
                case EPausePreMenuExtends.Mission:                   // 任务
                    UIManager.Instance.ShowUI(EMenuType.PauseMissionMenu);
                    break;
                case EPausePreMenuExtends.Option:                    // 设置
                    UIManager.Instance.ShowUI(EMenuType.PauseOptionMenu);
                    break;
                case EPausePreMenuExtends.Teaching:                  // 教程
                    UIManager.Instance.ShowUI(EMenuType.TutorialsMenu);
                    break;
                case EPausePreMenuExtends.Achievement:               // 成就
                    UIManager.Instance.ShowUI(EMenuType.PauseAchievementMenu);
                    break;
                case EPausePreMenuExtends.MonsterGuide:              // 魔物图鉴
                    UIManager.Instance.ShowUI(EMenuType.PauseMonsterGuideMenu);
                    break;
                case EPausePreMenuExtends.Exit:                      // 退出，返回标题
                    // In TA mode, Exit goes through a confirmation tip. The last clicked entry's
                    // button and ExitGame are handed to ShowInteractionTip, and ExitGame is not
                    // called here.
                    if (Singleton<GameInfo>.Instance.IsTAMode)
                    {
                        XButton btn = null;
                        if (_lastSelectItem != null)
                            btn = _lastSelectItem.ItemButton;
                        UIManager.Instance.ShowInteractionTip(1266, btn, ExitGame);     // 是否确定退出挑战？
                    }

                    else if (Singleton<GameInfo>.Instance.IsInstanceMode || Singleton<GameInfo>.Instance.IsExerciseMode)
                    {
                        // Instance and exercise modes reset the level mode to Normal, remove the
                        // spawned enemies and move to the revive page. Nothing is saved on this
                        // path and the title screen is not entered.
                        Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
                        // 清理本地的怪物
                        Singleton<BattleManager2D>.Instance.ForceRecycleEnemies();
                        // 回返回到RevivePage，不加载存档数据
                        Singleton<StageManager>.Instance.TransferToRevivePage();
                    }
                    else
                    {
                        ExitGame();
                    }
                    break;
            }
        }
    }

    private void ExitGame()
    {
        // Current data is saved only outside battle; inside battle the exit goes ahead without
        // saving.
        if (!Singleton<BattleManager2D>.Instance.IsInBattle)
        {
            Singleton<SaveDataManager>.Instance.SaveCurrentData();
        }
        Singleton<UIManager>.Instance.HideUI(EMenuType.PausePreMenu_New);
        Singleton<ManagerRoot>.Instance.GM.GamePhase = EGamePhase.TitleScreen;
        // Cleared so that the next OnShow resets all entries and selects the first one.
        _lastSelectItem = null;
    }

    /// <summary>
    /// Handle Input Cmd
    /// </summary>
    public void Clear()
    {
        _lastSelectItem = null;
    }

    internal void OnShow()
    {
        gameObject.SetActive(true);
        // Entries are rebuilt on every show, so a change in TA mode between openings adds or
        // removes Mission.
        RebuildPreItemS();
        if (_lastSelectItem != null)
        {
            _lastSelectItem.Select();
        }
        else if (_verticalContainer.GridItemS.Count > 0)
        {
            for (int i = 0; i < _verticalContainer.GridItemS.Count; i++)
            {
                _verticalContainer.GridItemS[i].Reset();
            }
            _verticalContainer.GridItemS[0].Select();
        }
    }

    /// <summary>
    /// 更新子菜单选项
    /// </summary>
    private void RebuildPreItemS()
    {
        // 菜单扩展
        List<EPausePreMenuExtends> listMenuExtends = new List<EPausePreMenuExtends>(_menuQueue);

        // 是否删除菜单
        if (Singleton<GameInfo>.Instance.IsTAMode)
        {
            // The list is a copy of _menuQueue, so removing Mission never alters the field; in TA
            // mode the list has 7 entries instead of 8.
            listMenuExtends.Remove(EPausePreMenuExtends.Mission);
        }

        // 根据菜单顺序创建菜单
        List<PausePreItem> listPreItem = _verticalContainer.RecycleAndCreateItemS(MenuItem, listMenuExtends.Count);
        EPausePreMenuExtends menuExtend = EPausePreMenuExtends.None;
        // The enumerator walks the returned items alongside the entry list; any entry beyond the
        // number of items returned is skipped.
        List<PausePreItem>.Enumerator enumerator = listPreItem.GetEnumerator();
        for (var i = 0; i < listMenuExtends.Count; i++)
        {
            menuExtend = listMenuExtends[i];
            if (enumerator.MoveNext())
            {
                enumerator.Current.SetNavigationRight(NavigationRight);
                enumerator.Current.Refresh(menuExtend);
            }
        }
        MenuItem.SetActive(false);
    }

    internal void OnHide()
    {
        gameObject.SetActive(false);
    }
}
