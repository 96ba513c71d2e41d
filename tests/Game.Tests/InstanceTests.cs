using System.Collections.Generic;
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
    internal static void StartAtShrine(bool unlocked)
    {
        TestWorld.ContinueSavedGame(1000, 0, save =>
        {
            if (unlocked)
            {
                save.SetEventValue(XUtil.EVENT_LYC_InstancePrefix, Page);
            }
        });
        WaitForStage();
    }

    /// <summary>Waits until the stage is ready and the player placed.</summary>
    private static void WaitForStage()
    {
        TestWorld.RunUntil(() => Stages.IsReady);
        Engine.Run(2);
    }

    /// <summary>Rests at the shrine of page 1000 and opens the instance list from the rest menu.</summary>
    internal static void OpenInstanceList()
    {
        Battle.TeleportPlayerAgentTo(new Vector2(-10, 0));
        TestWorld.RunUntil(() => UI.IsShowingInteractiveHint);
        TestWorld.PressTo(KeyCode.J, EMenuType.FaneMenu);
        TestWorld.Press(KeyCode.D);
        TestWorld.PressTo(KeyCode.Return, EMenuType.RoleInstanceMenu);
    }

    /// <summary>Enters the first listed instance and waits for its page.</summary>
    internal static void EnterInstance()
    {
        OpenInstanceList();
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => Stages.CurrPageId == Page);
        WaitForStage();
    }

    /// <summary>Walks into the page's clear mark; the result menu shows.</summary>
    internal static void ReachTheClear(EMenuType result)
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
        Assert.Equal(1, Save.CurrProtagData.GetStoryItemCount(3003));
        Assert.Equal(soul + 1110, Save.CurrProtagData.Soul);
        LeaveTheResult();
        Assert.False(Singleton<GameInfo>.Instance.IsInstanceMode);

        // A second clear shows only the times and grants nothing more.
        EnterInstance();
        ReachTheClear(EMenuType.InstancelRewardTimeMenu);
        Assert.Equal(0, record.CurrentClearSecond);
        LeaveTheResult();
        Assert.Equal(essence + 2, Save.CurrProtagData.Essence);
        Assert.Equal(1, Save.CurrProtagData.GetStoryItemCount(3003));
        Assert.Equal(soul + 1110, Save.CurrProtagData.Soul);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALockedInstanceIsNotListedUntilAnEventMarkUnlocksItWithTheUnlockWindow()
    {
        StartAtShrine(false);
        OpenInstanceList();
        TestWorld.Press(KeyCode.Return);
        Engine.Run(30);
        Assert.Equal(1000, Stages.CurrPageId);
        TestWorld.PressTo(KeyCode.Escape, EMenuType.FaneMenu);
        TestWorld.Press(KeyCode.Escape);
        TestWorld.RunUntil(() => !UI.IsShowingUI(EMenuType.FaneMenu));

        // A page's event sets the instance mark, as the story does.
        GameObject obj = new GameObject("Holder");
        obj.SetActive(false);
        obj.AddComponent<BoxCollider2D>();
        GameEventHolder holder = obj.AddComponent<GameEventHolder>();
        holder.JsonString = "{'className':'GameEventChain','GameEvents':[{'className':'GE_SetEventMark','EventName':'LYC_instance','EventValue':" + Page + "}]}";
        obj.SetActive(true);
        holder.StreightActive();
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.UnlockLevelWindow));
        Engine.Step();
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => !UI.IsShowingUI(EMenuType.UnlockLevelWindow) && !UI.IsInGameEvent);
        Assert.True(Singleton<GameInfo>.Instance.IsNewInstance(Page));

        EnterInstance();
        Assert.False(Singleton<GameInfo>.Instance.IsNewInstance(Page));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EachTimeTargetIsMetUpToItsWholeSecondAndGrantedOnce()
    {
        StartAtShrine(true);
        int soul = Save.CurrProtagData.Soul;
        // Clear times against O 90 s (10 souls), S 60 s (100) and T 30 s (1000); the recorded time drops the fraction.
        float[] times = { 91f, 60.9f, 31f, 30.5f };
        int[] gained = { 0, 110, 110, 1110 };
        for (int i = 0; i < times.Length; i++)
        {
            EnterInstance();
            Singleton<GameInfo>.Instance.UpdateInstaceTime(times[i]);
            ReachTheClear(EMenuType.InstanceRewardMenu);
            Assert.Equal((int)times[i], Save.CurrProtagData.GetInstance(Page).CurrentClearSecond);
            LeaveTheResult();
            Assert.Equal(soul + gained[i], Save.CurrProtagData.Soul);
        }
        Assert.Equal(30, Save.CurrProtagData.GetInstance(Page).FastestClearSecond);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheExercisePageShowsItsHudWhichLeavingTheExerciseHides()
    {
        StartAtShrine(false);
        Battle.TeleportPlayerAgentTo(new Vector2(-10, 0));
        TestWorld.RunUntil(() => UI.IsShowingInteractiveHint);
        TestWorld.PressTo(KeyCode.J, EMenuType.FaneMenu);
        TestWorld.Press(KeyCode.A);
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => Stages.CurrPageId == XUtil.GetGGC().ExercisePageId && UI.IsShowingUI(EMenuType.InstanceExerciseHUD));
        Engine.Step();
        Assert.True(Singleton<GameInfo>.Instance.IsExerciseMode);
        Assert.True(UI.GetUI<InstanceExerciseHUD>(EMenuType.InstanceExerciseHUD).ImgRevert.enabled);

        // The page's way back takes the player once its trigger has cooled down.
        Engine.Run(20);
        Battle.TeleportPlayerAgentTo(new Vector2(18, 0));
        TestWorld.RunUntil(() => Stages.CurrPageId == 1000);
        WaitForStage();
        Assert.False(UI.IsShowingUI(EMenuType.InstanceExerciseHUD));
        Assert.False(Singleton<GameInfo>.Instance.IsExerciseMode);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Walks into the time-attack page's boss battle and fights for the given frames once the boss's entrance is over.</summary>
    private static void FightTheBoss(int frames)
    {
        Battle.TeleportPlayerAgentTo(new Vector2(-7, 0));
        TestWorld.RunUntil(() => Battle.IsInBattle);
        Battle.PlayerCtrl.CurrentAgent.AgentAnimator.SetBool("inBattleStance", true);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.BossComeOutHint));
        TestWorld.RunUntil(() => !UI.IsShowingUI(EMenuType.BossComeOutHint));
        Engine.Run(frames);
    }

    /// <summary>Boots to the title with the first hero's game cleared (and the second's, if asked) and two boss-run records kept, and opens the time-attack menu from it.</summary>
    internal static void OpenTimeAttackMenu(bool bothCleared = false)
    {
        BootTests.BootToTitle();
        TestWorld.AddSceneCamera();
        if (bothCleared)
        {
            Save.PlayWithSaveSlot_New(1, EProtagnist.XiaHouXue);
            Save.OnGameClear();
        }
        Save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        Save.OnGameClear();
        Save.GameSettings.AddNewRecord(EProtagnist.LuYunChuan, ETimeAttackMode.LYCBoss, 1, 999f);
        Save.GameSettings.AddNewRecord(EProtagnist.LuYunChuan, ETimeAttackMode.LYCBoss, 0, 5f);
        UI.HideUI(EMenuType.TitleMenu);
        Engine.Step();
        UI.ShowUI(EMenuType.TitleMenu);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.TitleMenu));
        for (int i = 0; i < 4; i++)
        {
            TestWorld.Press(KeyCode.S);
        }
        TestWorld.PressTo(KeyCode.Return, EMenuType.TimeAttackMenu);
    }

    [Fact]
    public void ATimeAttackRunGoesBossToBossAndBackToTheTitleWhereItsRecordIsRanked()
    {
        OpenTimeAttackMenu();
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => Stages.CurrPageId == 9000);
        WaitForStage();
        Assert.True(Singleton<GameInfo>.Instance.IsTAMode);
        Assert.Equal(-1, Save.CurrSlotIndex);

        FightTheBoss(120);
        Battle.KillAllEnemies();
        TestWorld.RunUntil(() => !Battle.IsInBattle && !UI.IsShowingUI(EMenuType.KillBossHint));
        Battle.PlayerCtrl.CurrentAgent.AgentAnimator.SetBool("inBattleStance", false);
        Assert.Equal(1, Singleton<TAInfo>.Instance.TaBossNum);
        Battle.TeleportPlayerAgentTo(new Vector2(18, 0));
        TestWorld.RunUntil(() => Stages.CurrPageId == 9001);
        WaitForStage();
        Assert.Equal(2, Singleton<GameInfo>.Instance.TALevel);
        Battle.TeleportPlayerAgentTo(new Vector2(15, 0));
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.TimeAttackMenu));
        Engine.Step();

        // The run (1 boss in 2 s) ranks above the slower one; the run without a boss is below the two rows shown.
        TARankItem[] ranks = UI.GetUI<TimeAttackMenu>(EMenuType.TimeAttackMenu).transform.Find("RankList").GetComponentsInChildren<TARankItem>();
        Assert.Equal(new[] { 1, 1 }, new[] { ranks[0].BossNum, ranks[1].BossNum });
        Assert.Equal(2f, ranks[0].BossTime, 1);
        Assert.True(ranks[0].transform.Find("New").GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.Equal(999f, ranks[1].BossTime);
        Assert.Equal(3, new SaveDataManager().GameSettings.GetTimeAttackRecords(EProtagnist.LuYunChuan, ETimeAttackMode.LYCBoss).Count);
        Assert.Equal(EGamePhase.TitleScreen, Singleton<ManagerRoot>.Instance.GM.GamePhase);

        // A run that ends in death goes back to the title too, recorded without a boss.
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => Stages.CurrPageId == 9000);
        WaitForStage();
        FightTheBoss(60);
        Battle.PlayerCtrl.CurrentAgent.SetHpPercent(0f, true);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.GameOverWindow));
        Engine.Run(70);
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.TimeAttackMenu));
        List<TimeAttackRecord> records = new SaveDataManager().GameSettings.GetTimeAttackRecords(EProtagnist.LuYunChuan, ETimeAttackMode.LYCBoss);
        Assert.Equal(4, records.Count);
        Assert.Equal(0, records[2].KilledBossCount);
        Assert.Equal(1f, records[2].UsedTime, 1);

        // Leaving the menu goes back to the title and out of time-attack mode.
        Engine.Step();
        TestWorld.PressTo(KeyCode.Escape, EMenuType.TitleMenu);
        Assert.False(UI.IsShowingUI(EMenuType.TimeAttackMenu));
        Assert.False(Singleton<GameInfo>.Instance.IsTAMode);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EachBossSetStartsOnAShippedBossPageWithTheListedArtifactsInItsSlots()
    {
        OpenTimeAttackMenu(true);
        // The first hero's boss set, then the second's as the second hero, then all bosses; each run is walked to its end.
        for (int i = 0; i < 3; i++)
        {
            if (i > 0)
            {
                TestWorld.Press(KeyCode.S);
            }
            if (i == 1)
            {
                TestWorld.Press(KeyCode.D);
            }
            TestWorld.Press(KeyCode.Return);
            TestWorld.RunUntil(() => Stages.CurrPageId == 9000);
            WaitForStage();
            Assert.Equal((ETimeAttackMode)(i + 1), Singleton<TAInfo>.Instance.TAMode);
            Assert.Equal(i == 0 ? EProtagnist.LuYunChuan : EProtagnist.XiaHouXue, Save.CurrProtagData.CharacterEnum);
            Assert.Equal(new[] { "Sword", "Fan", "", "" }, Save.CurrProtagData.ArtifactSlots);
            Assert.Equal("Sword", Save.CurrProtagData.EquipedArtifact.UniqueName);

            Engine.Run(20);
            Battle.TeleportPlayerAgentTo(new Vector2(18, 0));
            TestWorld.RunUntil(() => Stages.CurrPageId == 9001);
            WaitForStage();
            Battle.TeleportPlayerAgentTo(new Vector2(15, 0));
            TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.TimeAttackMenu));
            Engine.Step();
        }
        Assert.Empty(Engine.Exceptions);
    }
}
