/*
 * The tests play scripted events, either on a saved page or through a holder built at run time,
 * then check the UI, the camera, save values and the slot file as read back. StartEventPage
 * continues a slot saved at page 1020, where a holder at the origin opens a dialog, an item
 * message and a modal question. EnterTheHolderUpToTheQuestion leads up to that question, so the
 * two branch tests differ only in the key that answers it. RunHolder fires ad hoc chains without
 * the hero walking into them. SavedSlot re-reads the save files, so assertions see what was
 * written to disk.
 */
using UnityEngine;
using Xunit;

/// <summary>Scripted game events: a holder in a page runs its chain of events and takes a branch.</summary>
public class GameEventTests
{
    private static UIManager UI => Singleton<UIManager>.Instance;

    private static SaveDataManager Save => Singleton<SaveDataManager>.Instance;

    private static BattleManager2D Battle => Singleton<BattleManager2D>.Instance;

    /// <summary>Boots to the title with slot 0 saved at page 1020, continues it from the title menu and waits for the hero.</summary>
    private static void StartEventPage()
    {
        TestWorld.ContinueSavedGame(1020, 1);
        Engine.Run(20);
    }

    /// <summary>Walks the hero into the page's holder and answers its dialog line and item message; the modal question then shows.</summary>
    private static void EnterTheHolderUpToTheQuestion()
    {
        // Teleporting to the origin puts the hero in the holder. One step runs after the dialog
        // shows, then Return moves on to the message window and again to the modal window.
        Battle.TeleportPlayerAgentTo(Vector2.zero);
        TestWorld.RunUntil(() => UI.IsShowingDialog);
        Engine.Step();
        TestWorld.PressTo(KeyCode.Return, EMenuType.ShowMessageWindow);
        TestWorld.PressTo(KeyCode.Return, EMenuType.ModalWindow);
    }

    /// <summary>Puts a holder with the given events (single-quoted JSON) in the page, as a page would, and lets it fire.</summary>
    public static void RunHolder(string events)
    {
        GameObject obj = new GameObject("Holder");
        // The object stays inactive while its components are added, so the holder is enabled only
        // after its JsonString is set.
        obj.SetActive(false);
        obj.AddComponent<BoxCollider2D>();
        GameEventHolder holder = obj.AddComponent<GameEventHolder>();
        // The events are wrapped in one GameEventChain: three events read
        // {'className':'GameEventChain','GameEvents':[e1,e2,e3]}.
        holder.JsonString = "{'className':'GameEventChain','GameEvents':[" + events + "]}";
        obj.SetActive(true);
        // StreightActive is called right after activation, so the chain fires without the hero
        // moving.
        holder.StreightActive();
    }

    /// <summary>The saved slot 0 as read back from its file.</summary>
    private static ProtagRuntimeData SavedSlot()
    {
        // Reading all the files first makes GetGameData(0) return the slot as it is stored, not as
        // it is held in play.
        Save.ReadAllSaveFiles();
        return Save.GetGameData(0).CharaData;
    }

    [Fact]
    public void EnteringTheHolderRunsItsChainAndTheBranchTheModalAnswerChooses()
    {
        StartEventPage();
        // The camera controller is taken before the event, so its zoom can be checked both during
        // and after the chain.
        BaseCameraController camera = Singleton<ManagerRoot>.Instance.CameraCtrl.Target;

        EnterTheHolderUpToTheQuestion();
        Assert.True(UI.IsShowingUI(EMenuType.FilmCoverWindow));
        Assert.True(camera.IsZooming);
        Assert.Equal(1, Save.CurrProtagData.GetStoryItemCount(3003));
        Assert.Equal(1, Save.GetEventValue("EV_Met"));
        // Return accepts the question. Waiting until both the event and the film cover are gone
        // lets the chain finish its branch and its save.
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => !UI.IsInGameEvent && !UI.IsShowingUI(EMenuType.FilmCoverWindow));

        Assert.Empty(Engine.Exceptions);
        Assert.False(camera.IsZooming);
        Assert.False(UI.IsShowingUI(EMenuType.ModalWindow));
        // The slot file shows the accept branch: EV_Answer is 1 and souls are 100, alongside the
        // item and EV_Met that were set before the question.
        ProtagRuntimeData saved = SavedSlot();
        Assert.Equal(1, saved.GetStoryItemCount(3003));
        Assert.Equal(100, saved.Soul);
        Assert.Equal(1, saved.EventMarks["EV_Met"]);
        Assert.Equal(1, saved.EventMarks["EV_Answer"]);
    }

    [Fact]
    public void RefusingTakesTheFirstPassingBranchAndTheMarkKeepsTheHolderFromRunningAgain()
    {
        StartEventPage();
        EnterTheHolderUpToTheQuestion();
        // Escape refuses the question; the branch taken sets EV_Answer to 2 and leaves souls at 0.
        TestWorld.Press(KeyCode.Escape);
        TestWorld.RunUntil(() => !UI.IsInGameEvent);
        Assert.Equal(2, Save.GetEventValue("EV_Answer"));
        Assert.Equal(0, Save.CurrProtagData.Soul);

        // Moving out to x -10 and back re-enters the holder. The mark from the first run keeps it
        // from starting, so no event or dialog follows.
        Battle.TeleportPlayerAgentTo(new Vector2(-10, 0));
        Engine.Run(5);
        Battle.TeleportPlayerAgentTo(Vector2.zero);
        Engine.Run(5);
        Assert.False(UI.IsInGameEvent);
        Assert.False(UI.IsShowingDialog);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ConditionsMustAllPassWithinAGroupAndAnyGroupMayPass()
    {
        BootTests.BootToTitle();
        Save.ReadAllSaveFiles();
        Save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        // Group one needs event A equal to 1 and at least two of story item 6003; group two needs
        // mission mark 1.
        GameEventChain chain = JsonDataItem.FromJsonString<GameEventChain>("{'className':'GameEventChain','ConditionGroups':["
            + "{'className':'GameEventConditionGroup','Conditions':[{'className':'GameEventCondition','EventName':'A','EventValue':1},"
            + "{'className':'GameEventCondition','CheckType':'StoryItemCount','StoryItemId':6003,'EventValue':2,'ValueCompareMode':'GreaterOrEqual'}]},"
            + "{'className':'GameEventConditionGroup','Conditions':[{'className':'GameEventCondition','CheckType':'MissionMark','EventValue':1}]}]}");

        // Trace: A = 1 with no 6003 fails group one, and giving two 6003 passes it. A = 0 fails it
        // again until mission 1 is marked, which passes group two.
        Save.SetEventValue("A", 1);
        Assert.False(chain.CheckCondition());
        Save.CurrProtagData.ChangeStoryItemCount(6003, 2);
        Assert.True(chain.CheckCondition());
        Save.SetEventValue("A", 0);
        Assert.False(chain.CheckCondition());
        Save.AddMissionMark(1);
        Assert.True(chain.CheckCondition());

        // One owned artifact is enough for the has-artifact check.
        GameEventChain gated = JsonDataItem.FromJsonString<GameEventChain>("{'className':'GameEventChain','ConditionGroups':["
            + "{'className':'GameEventConditionGroup','Conditions':[{'className':'GameEventCondition','CheckType':'HasArtifact'}]}]}");
        // The artifact list is cleared first, so the has-artifact check starts from none.
        Save.CurrProtagData.Artifacts.Clear();
        Assert.False(gated.CheckCondition());
        Save.CurrProtagData.AddArtifact("Sword");
        Assert.True(gated.CheckCondition());
    }

    [Fact]
    public void ANonBlockingEventLetsTheChainPassAndForceFinishEndsItByItsCode()
    {
        StartEventPage();
        float start = Battle.PlayerCtrl.CurrentAgent.FeetPos.x;
        // The drive event carries IdentifyCode 7 and is non-blocking, so the mark after it is set
        // while the hero is still walking. The wait and the force finish targeting code 7 then end
        // the walk.
        RunHolder("{'className':'GE_DriveCharacter','DrivePC':true,'DriveMode':'GroundMove','Destination':'(10, 0, 0)','IsNonBlock':true,'IdentifyCode':7},"
            + "{'className':'GE_SetEventMark','EventName':'Passed','EventValue':1},{'className':'GE_Wait','WaitTime':0.5},"
            + "{'className':'GE_ForceFinishEvent','TargetEventIndentifyCode':7}");
        Engine.Run(2);
        Assert.Equal(1, Save.GetEventValue("Passed"));
        // Two frames in, the hero has moved right from its start but is still at or left of x 0.
        Assert.InRange(Battle.PlayerCtrl.CurrentAgent.FeetPos.x, start + 0.01f, 0f);

        // The walk of 20 units at 1 unit/s ends when the forced finish puts the hero at its end.
        TestWorld.RunUntil(() => !UI.IsInGameEvent, 60);
        Engine.Step();
        // Exact equality with 10 shows that the forced finish set the destination outright rather
        // than leaving the hero partway.
        Assert.Equal(10f, Battle.PlayerCtrl.CurrentAgent.FeetPos.x);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EventsThatChangeGameStateLeaveTheirEffects()
    {
        StartEventPage();
        // Trace: 50 souls, 2 essence and two of item 6003 are added. Missions 1 and 2 are marked
        // and 2 is then unmarked, leaving [1]. Count is increased twice to 2. Page 1000 gets a
        // teleport mark, the revive page becomes the current page 1020, and GE_SaveGame writes all
        // of it so SavedSlot can see it.
        RunHolder("{'className':'GE_AddRemoveItem','ItemType':'Souls','Amount':50,'IsNonBlock':true},"
            + "{'className':'GE_AddRemoveItem','ItemType':'Essence','Amount':2,'IsNonBlock':true},"
            + "{'className':'GE_AddRemoveItem','ItemType':'StoryItem','Id':6003,'Amount':2,'IsNonBlock':true},"
            + "{'className':'GE_ChangeMissionMark','MissionId':1},{'className':'GE_ChangeMissionMark','MissionId':2},"
            + "{'className':'GE_ChangeMissionMark','MissionId':2,'IsAddingMark':false},"
            + "{'className':'GE_SetEventMark','EventName':'Count','EventValue':1,'Increase':true},"
            + "{'className':'GE_SetEventMark','EventName':'Count','EventValue':1,'Increase':true},"
            + "{'className':'GE_ChangeTeleportMark','PageId':1000},{'className':'GE_SetRevivePage'},{'className':'GE_SaveGame'}");
        TestWorld.RunUntil(() => !UI.IsInGameEvent);
        ProtagRuntimeData saved = SavedSlot();
        Assert.Equal(new[] { 50, 2, 2, 2, 1020 }, new[] { saved.Soul, saved.Essence, saved.GetStoryItemCount(6003), saved.EventMarks["Count"], saved.RevivePageId });
        Assert.Equal(new[] { 1 }, saved.MissionMarks);
        Assert.Contains(1000, saved.TeleportPages);

        // The second holder clears the marks and moves to page 1000. The file then shows no
        // mission marks and page 1000, so the transfer was saved as well.
        RunHolder("{'className':'GE_ClearMissionMarks'},{'className':'GE_TransferToPage','PageId':1000,'PortId':1}");
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.CurrPageId == 1000 && Singleton<StageManager>.Instance.IsReady);
        saved = SavedSlot();
        Assert.Empty(saved.MissionMarks);
        Assert.Equal(1000, saved.PageId);

        Engine.Run(20);
        // After twenty frames on the new page, GE_ClearGame must show FinWindowCtrl and set both
        // the slot's Cleared flag and the settings' HasClearedLYC.
        RunHolder("{'className':'GE_ClearGame'}");
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.FinWindowCtrl));
        Assert.True(Save.CurrProtagData.Cleared);
        Assert.True(Save.GameSettings.HasClearedLYC);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BlockingItemAndMissionEventsThatShowNothingStillFinish()
    {
        StartEventPage();
        // Story item 9999, an equip named 'Nothing' and a tipped mission removal are all blocking,
        // yet the chain must still reach the final Done mark.
        RunHolder("{'className':'GE_AddRemoveItem','ItemType':'StoryItem','Id':9999,'Amount':1},"
            + "{'className':'GE_AddRemoveItem','ItemType':'Equip','Name':'Nothing'},"
            + "{'className':'GE_ChangeMissionMark','MissionId':1,'IsAddingMark':false,'ShowUpTip':true},"
            + "{'className':'GE_SetEventMark','EventName':'Done','EventValue':1}");
        TestWorld.RunUntil(() => !UI.IsInGameEvent);
        Assert.Equal(1, Save.GetEventValue("Done"));
        // The FinishMissionHUD appears after the chain ends, from the mission event that has
        // ShowUpTip set.
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.FinishMissionHUD));
        Assert.Empty(Engine.Exceptions);
    }
}
