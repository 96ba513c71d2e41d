using UnityEngine;
using Xunit;

/// <summary>Instance (challenge) levels entered from the rest menu, their time rewards, and time attack from the title.</summary>
public class InstanceTests
{
    private const int Page = 1030;

    private static UIManager UI => Singleton<UIManager>.Instance;

    private static SaveDataManager Save => Singleton<SaveDataManager>.Instance;

    private static StageManager Stages => Singleton<StageManager>.Instance;

    private static BattleManager2D Battle => Singleton<BattleManager2D>.Instance;

    /// <summary>Boots to the title with slot 0 saved at the shrine of page 1000 (instance 1030 unlocked or not) and continues it.</summary>
    private static void StartAtShrine(bool unlocked)
    {
        BootTests.BootToTitle();
        new GameObject("Main Camera").AddComponent<Camera>().gameObject.AddComponent<CameraController2D>();
        Save.ReadAllSaveFiles();
        Save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        if (unlocked)
        {
            Save.SetEventValue(XUtil.EVENT_LYC_InstancePrefix, Page);
        }
        Save.CurrProtagData.PageId = 1000;
        Save.CurrProtagData.PortId = 0;
        Save.SaveCurrentData();
        PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        PressTo(KeyCode.Escape, EMenuType.TitleMenu);
        PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        TestWorld.Press(KeyCode.Return);
        WaitForStage();
    }

    /// <summary>Presses a key and waits a frame after the UI shows.</summary>
    private static void PressTo(KeyCode key, EMenuType menu)
    {
        TestWorld.Press(key);
        TestWorld.RunUntil(() => UI.IsShowingUI(menu));
        Engine.Step();
    }

    /// <summary>Waits until the stage is ready and the player placed.</summary>
    private static void WaitForStage()
    {
        TestWorld.RunUntil(() => Stages.IsReady);
        Engine.Run(2);
    }

    /// <summary>Rests at the shrine of page 1000 and opens the instance list from the rest menu.</summary>
    private static void OpenInstanceList()
    {
        Battle.TeleportPlayerAgentTo(new Vector2(-10, 0));
        TestWorld.RunUntil(() => UI.IsShowingInteractiveHint);
        PressTo(KeyCode.J, EMenuType.FaneMenu);
        TestWorld.Press(KeyCode.D);
        PressTo(KeyCode.Return, EMenuType.RoleInstanceMenu);
    }

    /// <summary>Enters the first listed instance and waits for its page.</summary>
    private static void EnterInstance()
    {
        OpenInstanceList();
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => Stages.CurrPageId == Page);
        WaitForStage();
    }

    /// <summary>Walks into the page's clear mark; the result menu shows.</summary>
    private static void ReachTheClear(EMenuType result)
    {
        Battle.TeleportPlayerAgentTo(new Vector2(15, 0));
        TestWorld.RunUntil(() => UI.IsShowingUI(result));
        Engine.Step();
    }

    /// <summary>Confirms the result menu and waits for the page the player came from.</summary>
    private static void LeaveTheResult()
    {
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => Stages.CurrPageId == 1000);
        WaitForStage();
    }

    [Fact]
    public void ClearingAnUnlockedInstanceRecordsTheTimeGrantsItsRewardsOnceAndReturns()
    {
        StartAtShrine(true);
        int essence = Save.CurrProtagData.Essence;
        int soul = Save.CurrProtagData.Soul;

        EnterInstance();
        Assert.True(Singleton<GameInfo>.Instance.IsInstanceMode);
        Assert.True(UI.IsShowingUI(EMenuType.TimerHUD));
        Battle.TeleportPlayerAgentTo(new Vector2(-7, 0));
        TestWorld.RunUntil(() => Battle.IsInBattle);
        // The stance the hero's animator takes in battle (no animator controller runs here); the timer counts from it.
        Battle.PlayerCtrl.CurrentAgent.AgentAnimator.SetBool("inBattleStance", true);
        Engine.Run(120);
        Battle.KillAllEnemies();
        TestWorld.RunUntil(() => !Battle.IsInBattle);
        Battle.PlayerCtrl.CurrentAgent.AgentAnimator.SetBool("inBattleStance", false);
        ReachTheClear(EMenuType.InstanceRewardMenu);

        StageInstance record = Save.CurrProtagData.GetInstance(Page);
        Assert.Equal(2, record.CurrentClearSecond);
        Assert.Equal(2, record.FastestClearSecond);
        Assert.True(record.Cleared);
        Assert.Equal(essence + 2, Save.CurrProtagData.Essence);
        Assert.Equal(soul + 1110, Save.CurrProtagData.Soul);
        LeaveTheResult();
        Assert.False(Singleton<GameInfo>.Instance.IsInstanceMode);

        // A second clear shows only the times and grants nothing more.
        EnterInstance();
        ReachTheClear(EMenuType.InstancelRewardTimeMenu);
        Assert.Equal(0, record.CurrentClearSecond);
        LeaveTheResult();
        Assert.Equal(essence + 2, Save.CurrProtagData.Essence);
        Assert.Equal(soul + 1110, Save.CurrProtagData.Soul);
        Assert.Empty(Engine.Exceptions);
    }
}
