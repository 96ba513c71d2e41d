using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Screens and prefab parts that the game's code finds: the rest menu's level up, the instance rewards, the pause and time-attack navigation and the hero HUD.</summary>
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
    public void RightOnThePauseEntriesReachesAWearSlotAndTheHeroHudLeavesOutTheComboBar()
    {
        TestWorld.ContinueSavedGame(1001, 1);
        Engine.Run(2);
        Assert.False(UI.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD).transform.Find("ComboBar").gameObject.activeSelf);

        TestWorld.PressTo(KeyCode.Escape, EMenuType.PausePreMenu_New);
        TestWorld.Press(KeyCode.D);
        Assert.Equal("Slot1", Selected);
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
