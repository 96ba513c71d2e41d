using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Screens and prefab parts that the game's code finds: the rest menu's level up, the instance list and rewards, the pause and time-attack navigation, the hero HUD and the chapter maps.</summary>
public class PrefabScreenTests
{
    private static UIManager UI => Singleton<UIManager>.Instance;

    private static string Selected => EventSystem.current.currentSelectedGameObject.name;

    [Fact]
    public void TheRestMenuOpensTheLevelUpMenuFromItsFirstEntry()
    {
        InstanceTests.StartAtShrine(false);
        TestWorld.RunUntil(() => UI.IsShowingInteractiveHint);
        TestWorld.PressTo(KeyCode.J, EMenuType.FaneMenu);
        TestWorld.PressTo(KeyCode.Return, EMenuType.RoleLevelUpMenu);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AClearedInstanceShowsEachRewardRowAndCountsUpTheNewlyGrantedSouls()
    {
        InstanceTests.StartAtShrine(true);
        InstanceTests.EnterInstance();
        Singleton<GameInfo>.Instance.UpdateInstaceTime(31f);
        InstanceTests.ReachTheClear(EMenuType.InstanceRewardMenu);
        Transform menu = UI.GetUI<InstanceRewardWindow>(EMenuType.InstanceRewardMenu).transform;

        // Cleared in 31 s: the 90 s (10 souls) and 60 s (100) targets are granted, the 30 s one (1000) is only shown.
        TestWorld.RunUntil(() => menu.FindComponentAtPath<XTextMeshUGUI>("SumSoul/Number").text == "110");
        Assert.Equal(new[] { "2", "1", "10", "100", "1000" }, menu.GetComponentsInChildren<Image>().Select(i => i.transform.Find("Number").GetComponent<XTextMeshUGUI>().text));
        Assert.Equal(new[] { "1m30s", "1m0s", "0m30s" }, new[] { "O", "S", "T" }.Select(t => menu.FindComponentAtPath<XTextMeshUGUI>("RewardTime" + t + "/Time").text));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheShrinesInstanceListShowsASlotWithItsNumberInEachRewardRowAndTheTimes()
    {
        InstanceTests.StartAtShrine(true);
        InstanceTests.OpenInstanceList();
        Transform menu = UI.GetUI<RoleInstanceMenu>(EMenuType.RoleInstanceMenu).transform;

        // Instance 1030: first clear 2 essence and story item 3003, then 10, 100 and 1000 souls for 90, 60 and 30 s; none claimed yet.
        Assert.Equal(new[] { "2", "1", "10", "100", "1000" }, menu.GetComponentsInChildren<Image>().Where(i => i.name.StartsWith("RewardItem")).Select(i => i.transform.Find("Number").GetComponent<XTextMeshUGUI>().text));
        Assert.Equal(new[] { "1m30s", "1m0s", "0m30s" }, new[] { "O", "S", "T" }.Select(t => menu.FindComponentAtPath<XTextMeshUGUI>("RewardTime" + t + "/Time").text));
        Assert.DoesNotContain(new[] { "Level", "TimeO", "TimeS", "TimeT" }, r => menu.Find("Reward" + r + "/ListRoot/Ok").gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheKeysMoveFromThePauseEntriesToBothWearSlotsAndBackAndTheHeroHudLeavesOutTheComboBar()
    {
        // The third world opens the first wear slot too (from world 2 chapter 1).
        TestWorld.ContinueSavedGame(1001, 1, save => save.CurrProtagData.Worlds = 3);
        Engine.Run(2);
        Assert.False(UI.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD).transform.Find("ComboBar").gameObject.activeSelf);

        TestWorld.PressTo(KeyCode.Escape, EMenuType.PausePreMenu_New);
        TestWorld.Press(KeyCode.D);
        Assert.Equal("Slot1", Selected);
        TestWorld.Press(KeyCode.W);
        Assert.Equal("Slot0", Selected);
        TestWorld.Press(KeyCode.S);
        Assert.Equal("Slot1", Selected);
        TestWorld.Press(KeyCode.A);
        Assert.Equal("Item(Clone)0", Selected);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Opens the pause menu's Mission entry and waits for the chapter map's page nodes.</summary>
    private static void OpenChapterMap()
    {
        PauseTests.OpenFromPause(1, EMenuType.PauseMissionMenu);
        TestWorld.RunUntil(() => Object.FindObjectsOfType<MapArea_Page>().Any());
    }

    /// <summary>Whether the image on a part of the map node named by its map page id is lit.</summary>
    private static bool Lit(string node, string part)
    {
        return PauseTests.MapNode<Image>(node, part).enabled;
    }

    [Fact]
    public void TheChapterMapsLightTheTravelledPagesMarkAndXiaHouxuesMapHoldsHerPagesWithTheHero()
    {
        TestWorld.ContinueSavedGame(1001, 1);
        OpenChapterMap();
        Assert.Equal(new[] { true, false }, new[] { Lit("1001", "FaneMark"), Lit("10", "FaneMark") });
        Assert.Empty(Engine.Exceptions);

        // A new game with Xia Houxue from the title begins on page 1000 (map page 10) of her first chapter.
        BootTests.BootToTitle();
        TestWorld.AddSceneCamera();
        TestWorld.PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.S);
        TestWorld.PressTo(KeyCode.Return, EMenuType.SelectCharacterMenu);
        TestWorld.Press(KeyCode.D);
        TestWorld.PressTo(KeyCode.Return, EMenuType.GameFirstTxtMenu);
        Input.SetKeyInternal(KeyCode.Return, true);
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.IsReady);
        Input.SetKeyInternal(KeyCode.Return, false);
        Engine.Run(2);
        OpenChapterMap();
        Assert.StartsWith("MapChapter_xhx0", Object.FindObjectOfType<MapArea_Page>().transform.parent.name);
        Assert.Equal(new[] { true, true, false, false }, new[] { Lit("10", "Active"), Lit("10", "FaneMark"), Lit("1001", "Active"), Lit("1001", "FaneMark") });
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheKeysMoveTheTimeAttackCursorToTheSecondBossSetAndBack()
    {
        InstanceTests.OpenTimeAttackMenu();
        Assert.Equal("BossLYC", Selected);
        TestWorld.Press(KeyCode.S);
        Assert.Equal("BossXHX", Selected);
        // Up goes back to the first set, not to the hero arrows (Left and Right switch the hero).
        TestWorld.Press(KeyCode.W);
        Assert.Equal("BossLYC", Selected);
        Assert.Empty(Engine.Exceptions);
    }
}
