/*
 * Plays through story and debug features of a continued save: video events with their subtitles,
 * the clear-game ending, follower NPCs, an ambient Spine actor, small-talk bubbles and the in-game
 * console. Each test continues a slot at page 1000 or 1040 through TestWorld, drives frames with
 * Engine.Run, Engine.Step and TestWorld.RunUntil, and gives input by key presses or by holding a
 * key with Input.SetKeyInternal. Game events are started by building a GameEventHolder in code
 * from a single-quoted JSON chain, and console commands are typed through the console's input
 * field. Every test ends by asserting Engine.Exceptions is empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Story videos and subtitles, the ending, the developer console, follower NPCs and ambient actors.</summary>
public class ConsoleVideoNpcTests
{
    private static UIManager UI => Singleton<UIManager>.Instance;

    private static SaveDataManager Save => Singleton<SaveDataManager>.Instance;

    private static BattleManager2D Battle => Singleton<BattleManager2D>.Instance;

    /// <summary>Boots to the title with slot 0 saved at the page's port 1 and continues it from the title menu.</summary>
    private static void StartSavedGame(int pageId)
    {
        // Twenty frames pass after the continue before the caller acts on the page.
        TestWorld.ContinueSavedGame(pageId, 1);
        Engine.Run(20);
    }

    /// <summary>Shows the console as its code expects and returns it once shown.</summary>
    private static ConsoleCtrlInGame ShowConsole()
    {
        // Showing is asked for, frames run until it is shown, and one more frame passes before the
        // console is fetched and used.
        UI.ShowUI(EMenuType.ConsoleCommand);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.ConsoleCommand));
        Engine.Step();
        return UI.GetUI<ConsoleCtrlInGame>(EMenuType.ConsoleCommand);
    }

    /// <summary>Types a command into the console's field and ends the edit, as Enter does; returns the log text it added.</summary>
    private static string Type(ConsoleCtrlInGame console, string command)
    {
        // The log must only grow between the two reads: the result is the tail past the old
        // length, so a log "a" becoming "a ok" returns " ok".
        string before = console.LogText.text;
        console.CommandField.text = command;
        // Invoking onEndEdit with the command takes the place of pressing Enter, and a frame is
        // stepped before the log is read again.
        console.CommandField.onEndEdit.Invoke(command);
        Engine.Step();
        return console.LogText.text.Substring(before.Length);
    }

    /// <summary>Puts a holder with the given events (single-quoted JSON) in the page, as a page would, and lets it fire.</summary>
    private static void RunHolder(string events)
    {
        GameObject obj = new GameObject("Holder");
        // The object is inactive while the collider and the JSON are added, so the holder starts
        // with its JSON already set, then it is fired with StreightActive.
        obj.SetActive(false);
        obj.AddComponent<BoxCollider2D>();
        // The events are wrapped in a GameEventChain, so the argument is a comma-separated list of
        // event objects.
        obj.AddComponent<GameEventHolder>().JsonString = "{'className':'GameEventChain','GameEvents':[" + events + "]}";
        obj.SetActive(true);
        obj.GetComponent<GameEventHolder>().StreightActive();
    }

    /// <summary>The text each subtitle track of the video window shows.</summary>
    private static string[] Subtitles()
    {
        Transform root = UI.GetUI<VideoPlayWindow>(EMenuType.VideoPlayWindow).transform;
        // Reads the Subtitle_Frist and Subtitle_Second tracks under CanvasRoot in that order, so
        // index 0 is the first track.
        return new[] { "Frist", "Second" }.Select(n => root.Find("CanvasRoot/Subtitle_" + n).GetComponent<XTextMeshUGUI>().text).ToArray();
    }

    /// <summary>The lines of the small-talk bubbles showing.</summary>
    private static string[] Talks()
    {
        // Bubbles that exist but aren't showing are left out, so an empty array means no talk is
        // visible.
        return Object.FindObjectsOfType<SmallTalkHUDCtrl>().Where(t => t.IsShowing).Select(t => t.TalkContent.text).ToArray();
    }

    /// <summary>A video event, then an event mark the chain sets after it.</summary>
    private const string PlayVideoThenMark = "{'className':'GE_PlayVideo','SubtitleId':1},{'className':'GE_SetEventMark','EventName':'EV_Seen','EventValue':1}";

    /// <summary>Sets page 1040's NPC Guide following.</summary>
    private const string FollowGuide = "{'className':'GE_NPCFollow','NPCInfos':[{'className':'GE_NPCFollow+FollowerInfo','NPCName':'Guide'}]}";

    [Fact]
    public void AVideoEventShowsItsSubtitlesAndHandsBackToTheChainWhenTheVideoEnds()
    {
        StartSavedGame(1000);

        RunHolder(PlayVideoThenMark);
        // Waiting on the first track as well as the window keeps the subtitle assert from reading
        // before the text is set.
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.VideoPlayWindow) && Subtitles()[0] != "");
        Assert.Equal(new[] { "城门开了。", "江河记得。" }, Subtitles());
        // The mark after the video is still 0 while it plays, so the chain is held until the video
        // ends.
        Assert.Equal(0, Save.GetEventValue("EV_Seen"));
        TestWorld.RunUntil(() => !UI.IsShowingUI(EMenuType.VideoPlayWindow));
        TestWorld.RunUntil(() => !UI.IsInGameEvent);

        // Only after the window closes and the event ends does the mark reach 1.
        Assert.Equal(1, Save.GetEventValue("EV_Seen"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WithoutItsVideoFileTheAVProWindowWaitsUntilConfirmIsHeldASecondWithoutLettingGo()
    {
        StartSavedGame(1000);
        // AVPro mode is turned on in this save's settings; with no video file, the window is
        // expected to wait for a held confirm.
        Save.GameSettings.isModeAVpro = true;
        RunHolder(PlayVideoThenMark);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.VideoPlayWindow));

        // Confirm is held 40 frames, let go for 20, then held 40 again; the window still shows and
        // the mark is still 0, so the first hold did not count toward the second.
        Input.SetKeyInternal(KeyCode.Return, true);
        Engine.Run(40);
        Input.SetKeyInternal(KeyCode.Return, false);
        Engine.Run(20);
        Input.SetKeyInternal(KeyCode.Return, true);
        Engine.Run(40);
        Assert.True(UI.IsShowingUI(EMenuType.VideoPlayWindow));
        Assert.Equal(0, Save.GetEventValue("EV_Seen"));
        // Still holding, the window must close within the 30 frames given to RunUntil, that is
        // between 41 and 70 frames into the second hold.
        TestWorld.RunUntil(() => !UI.IsShowingUI(EMenuType.VideoPlayWindow), 30);
        Input.SetKeyInternal(KeyCode.Return, false);
        TestWorld.RunUntil(() => !UI.IsInGameEvent);

        Assert.Equal(1, Save.GetEventValue("EV_Seen"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheEndingOfAClearedGameReturnsToTheTitleOnceConfirmIsHeld()
    {
        StartSavedGame(1000);
        RunHolder("{'className':'GE_ClearGame'}");
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.FinWindowCtrl));

        // Confirm is held, not pressed, until the title menu shows, within the 200 frames given to
        // RunUntil.
        Input.SetKeyInternal(KeyCode.Return, true);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.TitleMenu), 200);
        Input.SetKeyInternal(KeyCode.Return, false);

        Assert.Equal(EGamePhase.TitleScreen, Singleton<ManagerRoot>.Instance.GM.GamePhase);
        Assert.False(UI.IsShowingUI(EMenuType.FinWindowCtrl));
        // Reaching the ending sets HasClearedLYC in the game settings, and the title music is
        // polled until it plays again.
        Assert.True(Save.GameSettings.HasClearedLYC);
        TestWorld.RunUntil(() => Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == "BGM_Title"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFollowerSetFollowingWalksAfterThePlayerAndStopsInBattle()
    {
        StartSavedGame(1040);
        // The follower is set by an event, so the asserts wait until the event chain has ended.
        RunHolder(FollowGuide);
        TestWorld.RunUntil(() => !UI.IsInGameEvent);
        FollowerNPC guide = Object.FindObjectOfType<FollowerNPC>();
        Assert.True(guide.IsFollowing);
        // A following NPC is listed in StageManager.Follwers.
        Assert.Contains(guide, Singleton<StageManager>.Instance.Follwers);

        Battle.TeleportPlayerAgentTo(new Vector2(5, 0));
        // Waits until the guide is past x = -13 with its move animation at 0, then gives it 30
        // more frames.
        TestWorld.RunUntil(() => guide.transform.position.x > -13 && guide.Anim.GetInteger("move") == 0);
        Engine.Run(30);
        // Stopped, the guide stands behind the player, no farther than StopFollowDistance from the
        // player's feet, with a positive x scale.
        Assert.InRange(Battle.PlayerCtrl.CurrentAgent.FeetPos.x - guide.transform.position.x, 0, guide.StopFollowDistance);
        Assert.True(guide.transform.localScale.x > 0);

        // Stopped, it waits while the player is nearer than FollowDistance.
        float x = guide.transform.position.x;
        // x is compared exactly, so any step at all by the guide would fail the assert.
        Battle.TeleportPlayerAgentTo(new Vector2(x + 2.5f, 0));
        Engine.Run(30);
        Assert.Equal(x, guide.transform.position.x);

        // An enemy spawned at x = 15 starts a battle; moving the player to x = 10 then leaves the
        // guide exactly where it stood, with its battle flag set in the animator.
        Battle.EncounterWithEnemy(new SpawnInfo(2001, false, new Vector2(15, 0)));
        TestWorld.RunUntil(() => Battle.IsInBattle);
        Battle.TeleportPlayerAgentTo(new Vector2(10, 0));
        Engine.Run(30);
        Assert.Equal(x, guide.transform.position.x);
        Assert.True(guide.Anim.GetBool("battle"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFollowerWalkingIntoANavigationTriggerIsTeleportedToItsDestination()
    {
        StartSavedGame(1040);
        RunHolder(FollowGuide);
        TestWorld.RunUntil(() => !UI.IsInGameEvent);
        FollowerNPC guide = Object.FindObjectOfType<FollowerNPC>();

        // With the player sent to x = -19 the guide goes past x = -16, then must reach x > -12
        // within 30 frames, a jump back to the right that walking left would not give.
        Battle.TeleportPlayerAgentTo(new Vector2(-19, 0));
        TestWorld.RunUntil(() => guide.transform.position.x < -16);
        TestWorld.RunUntil(() => guide.transform.position.x > -12, 30);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFollowerIsSavedAndComesBackFollowingWhenTheSlotIsContinued()
    {
        StartSavedGame(1040);
        RunHolder(FollowGuide);
        TestWorld.RunUntil(() => !UI.IsInGameEvent);
        // Escape opens the pause menu; seven presses of S move down its entries, and Return picks
        // the one the test expects to lead to the title menu.
        TestWorld.PressTo(KeyCode.Escape, EMenuType.PausePreMenu_New);
        for (int i = 0; i < 7; i++)
        {
            TestWorld.Press(KeyCode.S);
        }
        TestWorld.PressTo(KeyCode.Return, EMenuType.TitleMenu);
        // Leaving to the title removes every follower from the scene.
        Assert.Empty(Object.FindObjectsOfType<FollowerNPC>());

        // Return on the title opens the save list, and a second Return continues the slot, from
        // which the follower is expected back.
        TestWorld.PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.IsReady && Object.FindObjectsOfType<FollowerNPC>().Any(f => f.IsFollowing));
        FollowerNPC guide = Object.FindObjectsOfType<FollowerNPC>().Single(f => f.IsFollowing);
        Assert.Equal("Guide", guide.name);
        // It comes back following, named Guide, at x = -10.
        Assert.Equal(-10f, guide.transform.position.x);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnAmbientActorPicksEachNextAnimationByWeight()
    {
        StartSavedGame(1040);
        // Counts each animation start on the ambient actor's Spine state; a name other than these
        // three would throw in the handler, since the dictionary has no entry for it.
        Spine.AnimationState state = Object.FindObjectOfType<XSpine.SpineAutoActController>().SpineAnim.AnimationState;
        var picks = new System.Collections.Generic.Dictionary<string, int> { { "idle", 0 }, { "sway", 0 }, { "bend", 0 } };
        state.Start += entry => picks[entry.Animation.Name]++;

        // Over 1200 frames idle is never picked, 350 to 450 picks are made, and bend takes 68 to
        // 82 percent of them; 300 bend and 100 sway gives 400 picks and a share of 0.75.
        Engine.Run(1200);

        Assert.Equal(0, picks["idle"]);
        Assert.InRange(picks["sway"] + picks["bend"], 350, 450);
        Assert.InRange(picks["bend"] / (float)(picks["sway"] + picks["bend"]), 0.68f, 0.82f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheConsoleTeleportIsRefusedInBattleAndAfterKillAllTakesTheFollowerAlong()
    {
        StartSavedGame(1040);
        RunHolder(FollowGuide);
        TestWorld.RunUntil(() => !UI.IsInGameEvent);
        // The battle starts before the console opens, so the first teleport is refused with its
        // message.
        Battle.EncounterWithEnemy(new SpawnInfo(2001, false, new Vector2(15, 0)));
        TestWorld.RunUntil(() => Battle.IsInBattle);
        ConsoleCtrlInGame console = ShowConsole();

        Assert.Contains("战斗中不能传送", Type(console, "teleport 1000"));
        // After kill all and closing the console, frames run until the battle is over; a second
        // console then teleports to page 1000.
        Type(console, "kill all");
        TestWorld.Press(KeyCode.Escape);
        TestWorld.RunUntil(() => !Battle.IsInBattle);
        Type(ShowConsole(), "teleport 1000");
        TestWorld.Press(KeyCode.Escape);
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.CurrPageId == 1000 && Singleton<StageManager>.Instance.IsReady);
        // Two frames after the page is ready, the guide must still be following, at the page's
        // valid entry x.
        Engine.Run(2);

        FollowerNPC guide = Object.FindObjectOfType<FollowerNPC>();
        Assert.True(guide.IsFollowing);
        Assert.Equal(Singleton<StageManager>.Instance.GetValidEnterPosition().x, guide.transform.position.x);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SmallTalkShowsItsTimedLinesOnEnteringAndWaitsItsCooldownAfterLeaving()
    {
        StartSavedGame(1040);
        // x = 12 brings up the talk on page 1040: the first line shows alone, the second comes
        // within 40 frames, and all bubbles are gone within 120.
        Battle.TeleportPlayerAgentTo(new Vector2(12, 0));
        TestWorld.RunUntil(() => Talks().Length > 0);
        Assert.Equal(new[] { "城门开了。" }, Talks());
        TestWorld.RunUntil(() => Talks().Contains("江河记得。"), 40);
        TestWorld.RunUntil(() => Talks().Length == 0, 120);

        // Stepping out for 2 frames and back shows nothing for 30 frames, but after 100 frames out
        // talk shows again within 10 frames of returning.
        Battle.TeleportPlayerAgentTo(new Vector2(0, 0));
        Engine.Run(2);
        Battle.TeleportPlayerAgentTo(new Vector2(12, 0));
        Engine.Run(30);
        Assert.Empty(Talks());
        Battle.TeleportPlayerAgentTo(new Vector2(0, 0));
        Engine.Run(100);
        Battle.TeleportPlayerAgentTo(new Vector2(12, 0));
        TestWorld.RunUntil(() => Talks().Length > 0, 10);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ConsoleCommandsAddSoulsSetHpListTheCommandsAndRejectUnknownOnes()
    {
        StartSavedGame(1000);
        ConsoleCtrlInGame console = ShowConsole();

        // Each command is checked by its effect on the save or the hero, or by the text it adds to
        // the log.
        Type(console, "add soul 100");
        Assert.Equal(100, Save.CurrProtagData.Soul);
        Type(console, "sethp 7");
        Assert.Equal(7, Battle.PlayerCtrl.CurrentAgent.Properties.Hp.PropValue);
        string help = Type(console, "help");
        Assert.Contains("add soul [数量]", help);
        Assert.Contains("无效的命令: fly", Type(console, "fly"));
        Assert.Contains("不存在道具 9999", Type(console, "add item 9999 1"));
        Type(console, "add item 3003 2");
        Assert.Equal(2, Save.CurrProtagData.GetStoryItemCount(3003));
        // After the edits the input field is empty again.
        Assert.Equal("", console.CommandField.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BackQuoteOpensTheConsoleWhereDelItemTakesOffAHeldItemAndEscapeClosesIt()
    {
        // The save is given two of item 3003 before the game continues, and BackQuote opens the
        // console here in place of ShowUI.
        TestWorld.ContinueSavedGame(1000, 1, save => save.CurrProtagData.ChangeStoryItemCount(3003, 2));
        TestWorld.Press(KeyCode.BackQuote);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.ConsoleCommand));
        Engine.Step();
        ConsoleCtrlInGame console = UI.GetUI<ConsoleCtrlInGame>(EMenuType.ConsoleCommand);

        // Removing one of two reports the count left, 1; an unknown item id gets the same
        // not-found message as add.
        Assert.Contains("当前持有数 1", Type(console, "del item 3003 1"));
        Assert.Equal(1, Save.CurrProtagData.GetStoryItemCount(3003));
        Assert.Contains("不存在道具 9999", Type(console, "del item 9999 1"));
        TestWorld.Press(KeyCode.Escape);
        Engine.Run(2);
        Assert.False(UI.IsShowingUI(EMenuType.ConsoleCommand));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GmTurnsTheHerosInvincibilityOnAndOff()
    {
        StartSavedGame(1000);
        ConsoleCtrlInGame console = ShowConsole();
        BaseAgent hero = Battle.PlayerCtrl.CurrentAgent;

        // Each toggle is checked on the hero only after the console is closed and two frames run;
        // the second gm turns it off.
        Assert.Contains("打开无敌模式", Type(console, "gm"));
        TestWorld.Press(KeyCode.Escape);
        Engine.Run(2);
        Assert.True(hero.IsInvicible);
        Assert.Contains("关闭无敌模式", Type(ShowConsole(), "gm"));
        TestWorld.Press(KeyCode.Escape);
        Engine.Run(2);
        Assert.False(hero.IsInvicible);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FillingEpFlashesTheRiseOnTheHudAndEscapeHidesTheConsoleDroppingItsEchoes()
    {
        StartSavedGame(1000);
        ConsoleCtrlInGame console = ShowConsole();
        CapacityProp ep = Battle.PlayerCtrl.CurrentAgent.Properties.GetCapacityProp(ECharPropType.EP);
        // EP is set to half its cap and given 5 frames before the fill.
        ep.PropValue = ep.PropCap / 2;
        Engine.Run(5);

        Type(console, "fill ep");
        TestWorld.Press(KeyCode.Escape);
        Engine.Run(2);

        Assert.False(UI.IsShowingUI(EMenuType.ConsoleCommand));
        Assert.Equal(ep.PropCap, ep.PropValue);
        Transform hud = UI.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD).transform;
        // After filling from half, the EpBar's Recover image shows 0.5, and a reopened console's
        // log no longer holds the command's echo.
        Assert.Equal(0.5f, hud.Find("EpBar/Recover").GetComponent<UnityEngine.UI.Image>().fillAmount);
        Assert.DoesNotContain("fill ep", ShowConsole().LogText.text);
        Assert.Empty(Engine.Exceptions);
    }
}
