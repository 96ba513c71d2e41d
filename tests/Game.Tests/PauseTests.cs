/*
 * Starts a saved game at page 1001 and drives the pause menu, and the menus it opens, through key
 * presses, checking the save data and UI they change. StartSavedGame builds and loads slot 0;
 * PressTo presses a key and waits for a menu, and OpenFromPause reaches an entry by index with S
 * presses, so each test depends on the order of that list. OpenInventory reaches the inventory
 * through entry 4, MapNode finds parts of mission-map nodes by name, and HoldRight reads the count
 * a window shows after holding D. Several tests reread the save files afterwards to check what was
 * written to slot 0.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The pause menus in the game scene, opened by the player's commands.</summary>
public class PauseTests
{
    private static UIManager UI => Singleton<UIManager>.Instance;

    private static GameManager GM => Singleton<ManagerRoot>.Instance.GM;

    private static SaveDataManager Save => Singleton<SaveDataManager>.Instance;

    /// <summary>Boots to the title, saves slot 0 at page 1001 and starts that saved game as the title menu does.</summary>
    private static void StartSavedGame()
    {
        BootTests.BootToTitle();
        TestWorld.AddSceneCamera();
        // Slot 0 is created fresh, moved to page 1001 port 1, saved, reread and loaded, then
        // GameManager starts with it.
        Save.ReadAllSaveFiles();
        Save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        Save.CurrProtagData.PageId = 1001;
        Save.CurrProtagData.PortId = 1;
        Save.SaveCurrentData();
        Save.ReadAllSaveFiles();
        Save.PlayWithSaveSlot(0);
        GM.StartWithSelectedCharacter();
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.IsReady);
        Engine.Run(2);
    }

    /// <summary>Presses a key and waits until the menu shows.</summary>
    private static void PressTo(KeyCode key, EMenuType menu)
    {
        TestWorld.Press(key);
        TestWorld.RunUntil(() => UI.IsShowingUI(menu));
    }

    [Fact]
    public void PauseOpensThePauseMenuAndCancelResumesPlay()
    {
        StartSavedGame();

        PressTo(KeyCode.Escape, EMenuType.PausePreMenu_New);
        Engine.Step();
        Assert.True(GM.IsGamePaused);
        // A second Escape from the pause menu itself closes it, and one frame later the game is no
        // longer paused.
        TestWorld.Press(KeyCode.Escape);
        Engine.Step();

        Assert.Empty(Engine.Exceptions);
        Assert.False(UI.IsShowingUI(EMenuType.PausePreMenu_New));
        Assert.False(GM.IsGamePaused);
    }

    /// <summary>Pauses, moves down to the pause menu's entry at the index and opens it.</summary>
    internal static void OpenFromPause(int entry, EMenuType menu)
    {
        PressTo(KeyCode.Escape, EMenuType.PausePreMenu_New);
        // Each S moves one entry down from the first, so entry 0 needs no presses.
        for (int i = 0; i < entry; i++)
        {
            TestWorld.Press(KeyCode.S);
        }
        PressTo(KeyCode.Return, menu);
    }

    /// <summary>Opens the inventory from the pause menu's Story entry, on the tab of this test's items.</summary>
    private static void OpenInventory()
    {
        // Opens with Escape, so the caller must be in play with no menu open.
        OpenFromPause(4, EMenuType.PauseInventoryMenu_new);
        TestWorld.Press(KeyCode.E);
    }

    [Fact]
    public void UsingAConsumableGivesItsSoulsAndBuffOnlyWhenConfirmedAndLowersItsCount()
    {
        StartSavedGame();
        ProtagRuntimeData data = Save.CurrProtagData;
        // Three of 6001 are given; the first pass backs out of the use window, which must leave
        // the count at 3 and add no buff 1.
        data.ChangeStoryItemCount(6001, 3);
        int souls = data.Soul;
        AbilityManager abilities = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr;

        OpenInventory();
        // Return picks the item, and the next Return opens its use window.
        TestWorld.Press(KeyCode.Return);
        PressTo(KeyCode.Return, EMenuType.IntercationUseTipWindow);
        // Escape closes one level at a time: the use window, then the inventory, then the pause
        // menu, whose last Escape resumes play.
        PressTo(KeyCode.Escape, EMenuType.PauseInventoryMenu_new);
        PressTo(KeyCode.Escape, EMenuType.PausePreMenu_New);
        TestWorld.Press(KeyCode.Escape);
        Engine.Run(2);
        Assert.False(abilities.Buffs.ContainsKey(1));
        Assert.Equal(3, data.GetStoryItemCount(6001));

        OpenInventory();
        TestWorld.Press(KeyCode.Return);
        PressTo(KeyCode.Return, EMenuType.IntercationUseTipWindow);
        // This time Return confirms in the use window before the two Escapes back out, so one item
        // is used: the count drops from 3 to 2.
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.Escape);
        TestWorld.Press(KeyCode.Escape);
        Engine.Run(2);

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(2, data.GetStoryItemCount(6001));
        Assert.Equal(souls + 10, data.Soul);
        Assert.True(abilities.Buffs.ContainsKey(1));
    }

    [Fact]
    public void CombiningStoryItemsByTheirRuleGivesTheTargetItem()
    {
        StartSavedGame();
        ProtagRuntimeData data = Save.CurrProtagData;
        // Two of 6002 combine into one 6003; the count test further down shows that a single one
        // gives nothing.
        data.ChangeStoryItemCount(6002, 2);

        OpenInventory();
        TestWorld.Press(KeyCode.Return);
        // S moves to the item's second action, which opens the combine window.
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.IntercationSynthesisTipWindow);
        TestWorld.Press(KeyCode.Return);

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(0, data.GetStoryItemCount(6002));
        Assert.Equal(1, data.GetStoryItemCount(6003));
    }

    [Fact]
    public void WearingAnAmuletPutsItInTheFirstSlotTheWorldHasUnlocked()
    {
        StartSavedGame();
        ProtagRuntimeData data = Save.CurrProtagData;
        data.ChangeStoryItemCount(6004, 1);

        OpenInventory();
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.PausePreMenu_New);
        Engine.Step();

        Assert.Empty(Engine.Exceptions);
        // Slot 0 stays empty (id 0) and the amulet goes into slot 1, the first one open at this
        // save's world and chapter.
        Assert.Equal(new[] { 0, 6004 }, new[] { data.GetStoryIdBySlot(0), data.GetStoryIdBySlot(1) });
    }

    [Fact]
    public void AnAmuletIsRefusedAnUpgradeWithTooFewSoulsThenUpgradesOnceForItsCost()
    {
        StartSavedGame();
        ProtagRuntimeData data = Save.CurrProtagData;
        data.ChangeStoryItemCount(6004, 1);
        OpenInventory();
        // The cost text shows 100 for the amulet at level 1.
        XTextMeshUGUI cost = UI.GetUI<PauseInventoryMenu_New>(EMenuType.PauseInventoryMenu_new).transform.Find("SkillDesc/CostSoul").GetComponent<XTextMeshUGUI>();
        Assert.Equal("100", cost.text);

        TestWorld.Press(KeyCode.Return);
        // With the new save's souls below 100, the upgrade is refused through a tip window, and
        // Return dismisses it back to the inventory with the level still 1.
        PressTo(KeyCode.Return, EMenuType.CustomTipWindow);
        PressTo(KeyCode.Return, EMenuType.PauseInventoryMenu_new);
        Assert.Equal(1, data.GetStoryLevel(6004));

        // 0 souls plus 150, less the cost of 100, leaves the 50 checked below.
        data.ModifySoul(150);
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.Return);
        Assert.Equal(2, data.GetStoryLevel(6004));
        Assert.Equal(50, data.Soul);
        // After level 2 the cost text reads Max.
        Assert.Equal("Max", cost.text);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>A part of the map node named by its map page id.</summary>
    internal static T MapNode<T>(string node, string part) where T : Component
    {
        // First requires a node with that name to exist.
        return Object.FindObjectsOfType<MapArea_Page>().First(p => p.name == node).transform.Find(part).GetComponent<T>();
    }

    [Fact]
    public void AnAcceptedMissionShowsInTheListWithItsPageFlaggedOnTheMap()
    {
        StartSavedGame();
        // Mission 1 is marked and page 1000 counted as travelled before the menu opens.
        Save.AddMissionMark(1);
        Save.CurrProtagData.TraveledPages.Add(1000);

        OpenFromPause(1, EMenuType.PauseMissionMenu);
        Engine.Step();
        // The menu is left and opened again from the same pause entry, so the checks below run on
        // the second open.
        PressTo(KeyCode.Escape, EMenuType.PausePreMenu_New);
        PressTo(KeyCode.Return, EMenuType.PauseMissionMenu);
        // Node 10 carries the mission flag and the localized name for 1057, while node 1001, the
        // current page, shows Active.
        Assert.True(MapNode<Image>("10", "MissionFrag").enabled);
        Assert.Equal(UI.UIMultipleLanguage.GetValueOfId(1057), MapNode<XTextMeshUGUI>("10", "Name").text);
        Assert.True(MapNode<Image>("1001", "Active").enabled);
        // S moves the map's selection from node 1001 to node 10, as the two Frame checks show.
        TestWorld.Press(KeyCode.S);

        Assert.Empty(Engine.Exceptions);
        Assert.True(MapNode<Image>("10", "Frame").enabled);
        Assert.False(MapNode<Image>("1001", "Frame").enabled);
    }

    [Fact]
    public void TheMonsterGuideListsTheMonstersMetFirstAndClearsNewOnceViewed()
    {
        StartSavedGame();
        // Unlocking 6101 marks it new; opening the guide once must clear that mark.
        Save.CurrProtagData.AddUnLockMonster(6101);
        Assert.True(Singleton<GameInfo>.Instance.IsNewMonster(6101));

        OpenFromPause(3, EMenuType.PauseMonsterGuideMenu);
        // Only Icon images whose parent is not named Item are kept; the first must be white and
        // the second must not.
        Image[] icons = UI.GetUI<PauseMonsterGuideMenu>(EMenuType.PauseMonsterGuideMenu).GetComponentsInChildren<Image>(true).Where(i => i.name == "Icon" && i.transform.parent.name != "Item").ToArray();

        Assert.Empty(Engine.Exceptions);
        Assert.False(Singleton<GameInfo>.Instance.IsNewMonster(6101));
        Assert.Equal(Color.white, icons[0].color);
        Assert.NotEqual(Color.white, icons[1].color);
    }

    [Fact]
    public void AchievementsShowTheStatsSteamHolds()
    {
        StartSavedGame();
        PlatformManager platform = Singleton<PlatformManager>.Instance;
        platform.Init();
        // Stats and achievements are reset, so the total-souls record shows only the 42 souls
        // added here.
        platform.ResetAllStatsAndAchievements();
        Save.CurrProtagData.ModifySoul(42);

        OpenFromPause(5, EMenuType.PauseAchievementMenu);

        Assert.Empty(Engine.Exceptions);
        PauseAchievementMenu menu = UI.GetUI<PauseAchievementMenu>(EMenuType.PauseAchievementMenu);
        Assert.Equal("42", menu.transform.Find("GlobalRecord/NumTotalSouls/Value").GetComponent<XTextMeshUGUI>().text);
    }

    [Fact]
    public void ExitToTitleOutsideBattleSavesTheSlotAndShowsTheTitle()
    {
        StartSavedGame();
        Save.CurrProtagData.ModifySoul(7);

        // Entry 7 exits to the title; outside battle this saves, so the reread slot holds the 7
        // souls.
        OpenFromPause(7, EMenuType.TitleMenu);

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(EGamePhase.TitleScreen, GM.GamePhase);
        Save.ReadAllSaveFiles();
        Assert.Equal(7, Save.GetGameData(0).CharaData.Soul);
    }

    [Fact]
    public void ItemCountsStopAtZeroSingleItemsStayAndTooFewPiecesCombineToNothing()
    {
        StartSavedGame();
        ProtagRuntimeData data = Save.CurrProtagData;
        data.ChangeStoryItemCount(6001, 3);
        // Taking 5 from 3 removes the entry instead of leaving -2, while 6005 stays at 1 after -1.
        data.ChangeStoryItemCount(6001, -5);
        data.ChangeStoryItemCount(6005, 1);
        data.ChangeStoryItemCount(6005, -1);
        Assert.False(data.StoryItems.ContainsKey(6001));
        Assert.Equal(1, data.GetStoryItemCount(6005));

        // With a single 6002, the same combine keys must leave it at 1 and give no 6003.
        data.ChangeStoryItemCount(6002, 1);
        OpenInventory();
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.IntercationSynthesisTipWindow);
        TestWorld.Press(KeyCode.Return);

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(1, data.GetStoryItemCount(6002));
        Assert.Equal(0, data.GetStoryItemCount(6003));
    }

    /// <summary>Holds D for 75 frames in the open window and gives the count it shows.</summary>
    private static string HoldRight(EMenuType window)
    {
        Input.SetKeyInternal(KeyCode.D, true);
        Engine.Run(75);
        Input.SetKeyInternal(KeyCode.D, false);
        Engine.Step();
        // The count is read from the window's Number child after the hold and one more frame.
        return UI.GetUI<UIBase>(window).transform.Find("Number").GetComponent<XTextMeshUGUI>().text;
    }

    [Fact]
    public void HoldingRightInTheUseAndCombineWindowsSpeedsUpOverSecondsNotFrames()
    {
        StartSavedGame();
        // Ten of 6001 and twenty of 6002 leave stock above the expected count of 2, so the stock
        // cannot cap the hold.
        Save.CurrProtagData.ChangeStoryItemCount(6001, 10);
        Save.CurrProtagData.ChangeStoryItemCount(6002, 20);
        OpenInventory();
        TestWorld.Press(KeyCode.Return);
        PressTo(KeyCode.Return, EMenuType.IntercationUseTipWindow);
        Assert.Equal("2", HoldRight(EMenuType.IntercationUseTipWindow));
        PressTo(KeyCode.Escape, EMenuType.PauseInventoryMenu_new);
        // Back in the inventory, D moves the selection to the next item before its combine window
        // is opened.
        TestWorld.Press(KeyCode.D);
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.IntercationSynthesisTipWindow);
        Assert.Equal("2", HoldRight(EMenuType.IntercationSynthesisTipWindow));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AWearSlotUnlocksOnceWorldTimesTenPlusChapterReachesItsRule()
    {
        StartSavedGame();
        ProtagRuntimeData data = Save.CurrProtagData;
        PressTo(KeyCode.Escape, EMenuType.PausePreMenu_New);
        PausePreWorldCheck slot0 = UI.GetUI<PausePreMenu_New>(EMenuType.PausePreMenu_New).GetComponentsInChildren<PausePreWorldCheck>()[0];

        // Each pair sets world then chapter; world times ten plus chapter gives 20, 21 and 30, and
        // the slot answers false, true, true, so its rule is met from 21.
        bool[] unlocked = new[] { (2, 0), (2, 1), (3, 0) }.Select(p =>
        {
            data.Worlds = p.Item1;
            data.ChapterIndex = p.Item2;
            return slot0.CheckWorld();
        }).ToArray();

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(new[] { false, true, true }, unlocked);
        // The button is checked after the last call, at world 3.
        Assert.True(slot0.button.interactable);
    }

    [Fact]
    public void TheRoleMenuWearsAnArtifactInASlotSavesItOnLeavingAndOpensItsSkillTree()
    {
        StartSavedGame();
        Save.CurrProtagData.AddArtifact("Fan");

        // The three Returns in the role menu end with Fan worn in slot 0, which leaving with
        // Escape must have written to the save file.
        OpenFromPause(0, EMenuType.PauseRoleMenu);
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.Return);
        PressTo(KeyCode.Escape, EMenuType.PausePreMenu_New);
        Save.ReadAllSaveFiles();
        Assert.Equal("Fan", Save.GetGameData(0).CharaData.ArtifactSlots[0]);

        // Reopened from the same pause entry; Return, then S, then Return reaches the artifact's
        // skill window.
        PressTo(KeyCode.Return, EMenuType.PauseRoleMenu);
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.ArtifactSkillWindow);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTeachingListShowsTheFirstTutorialAndClearsItsNewMark()
    {
        StartSavedGame();
        // Adding the Teaching module marks it valid until the tutorials menu is opened.
        Singleton<GameInfo>.Instance.AddNewModule(ENewModule.Teaching, -1);
        Assert.True(Singleton<GameInfo>.Instance.CheckValidModule(ENewModule.Teaching));

        OpenFromPause(2, EMenuType.TutorialsMenu);

        Assert.Empty(Engine.Exceptions);
        Assert.False(Singleton<GameInfo>.Instance.CheckValidModule(ENewModule.Teaching));
        Assert.Equal(UI.UIMultipleLanguage.GetValueOfId(1057), UI.GetUI<TutorialsMenu>(EMenuType.TutorialsMenu).transform.Find("Title").GetComponent<XTextMeshUGUI>().text);
    }

    [Fact]
    public void TheOptionsOpenFromThePauseMenuAndCancelGoesBackToIt()
    {
        StartSavedGame();

        // Entry 6 opens the options; Escape there goes back to the pause menu with the game still
        // paused.
        OpenFromPause(6, EMenuType.PauseOptionMenu);
        PressTo(KeyCode.Escape, EMenuType.PausePreMenu_New);
        Engine.Step();

        Assert.Empty(Engine.Exceptions);
        Assert.False(UI.IsShowingUI(EMenuType.PauseOptionMenu));
        Assert.True(GM.IsGamePaused);
    }

    [Fact]
    public void InBattleAmuletsCannotBeWornAndExitingToTheTitleDoesNotSave()
    {
        StartSavedGame();
        ProtagRuntimeData data = Save.CurrProtagData;
        data.ChangeStoryItemCount(6004, 1);
        BattleManager2D battle = Singleton<BattleManager2D>.Instance;
        // A monster spawned at x 15 starts a battle without moving the hero.
        battle.EncounterWithEnemy(new SpawnInfo(2001, false, new Vector2(15, 0)));
        TestWorld.RunUntil(() => battle.IsInBattle);
        // The hero's animator controller (no asset here) sets the stance that gives control back in battle.
        battle.PlayerCtrl.CurrentAgent.AgentAnimator.SetBool("inBattleStance", true);
        data.ModifySoul(7);

        OpenInventory();
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.S);
        // In battle the wear action brings up a tip window instead, so the amulet stays off.
        PressTo(KeyCode.Return, EMenuType.CustomTipWindow);
        Assert.False(data.IsTakeOnStory(6004));
        PressTo(KeyCode.Return, EMenuType.PauseInventoryMenu_new);
        PressTo(KeyCode.Escape, EMenuType.PausePreMenu_New);
        // In battle three S presses reach the exit to the title; the title shows, but the save
        // still holds 0 souls, not 7.
        for (int i = 0; i < 3; i++)
        {
            TestWorld.Press(KeyCode.S);
        }
        PressTo(KeyCode.Return, EMenuType.TitleMenu);

        Assert.Empty(Engine.Exceptions);
        Save.ReadAllSaveFiles();
        Assert.Equal(0, Save.GetGameData(0).CharaData.Soul);
    }

    [Fact]
    public void AnAcceptedMissionsPageIsFlaggedOnTheFirstOpenOfTheMissionMenu()
    {
        StartSavedGame();
        Save.AddMissionMark(1);

        OpenFromPause(1, EMenuType.PauseMissionMenu);
        // Waits for node 10 to exist and checks its flag on this first open, without reopening the
        // menu.
        TestWorld.RunUntil(() => Object.FindObjectsOfType<MapArea_Page>().Any(p => p.name == "10"));

        Assert.True(MapNode<Image>("10", "MissionFrag").enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LettingGoOfAnArrowStopsTheMissionMapSliding()
    {
        StartSavedGame();
        OpenFromPause(1, EMenuType.PauseMissionMenu);
        TestWorld.RunUntil(() => Object.FindObjectsOfType<MapArea_Page>().Any());
        // TargetTform is the transform MapMoveUpdate slides; its local position is compared before
        // the press, at release and ten frames later.
        Transform map = Object.FindObjectOfType<MapMoveUpdate>().TargetTform;
        Vector3 start = map.localPosition;

        Input.SetKeyInternal(KeyCode.RightArrow, true);
        Engine.Run(5);
        Input.SetKeyInternal(KeyCode.RightArrow, false);
        Engine.Step();
        Vector3 released = map.localPosition;
        // Ten more frames after release must leave the position where it stopped.
        Engine.Run(10);

        Assert.Empty(Engine.Exceptions);
        Assert.NotEqual(start, released);
        Assert.Equal(released, map.localPosition);
    }
}
