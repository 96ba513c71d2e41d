/*
 * Drives a saved game at page 1000 and checks that several windows and HUDs open from game events,
 * shrine interaction, item gains, a battle or console input, then go away again. Each test starts
 * with StartSavedGame, feeds events or keys through TestWorld and Engine, which advance frames,
 * and reads state from UIManager, GameManager and the hero. CloseAndMove is the shared exit check:
 * it presses a key, waits until the window and any game event are gone, and proves the hero
 * answers a move key again. Every test ends by asserting that Engine recorded no exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Screens the game shows from its own paths: the mission tip, the tutorial and book windows, the broken shrine's menu and the story, arrow and monitor HUDs.</summary>
public class MissingScreenTests
{
    /// <summary>
    /// Read through the singleton on each access, so a test always sees the instance that is
    /// current at that moment.
    /// </summary>
    private static UIManager UI => Singleton<UIManager>.Instance;

    private static GameManager GM => Singleton<ManagerRoot>.Instance.GM;

    private static BaseAgent Hero => Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;

    /// <summary>Boots to the title with slot 0 saved at page 1000's port 1 and continues it from the title menu.</summary>
    private static void StartSavedGame()
    {
        TestWorld.ContinueSavedGame(1000, 1);
        // Gives the continued game 20 frames before the first check.
        Engine.Run(20);
    }

    /// <summary>Closes the shown window with the key, and checks the hero then takes a move command again.</summary>
    private static void CloseAndMove(EMenuType window, KeyCode key)
    {
        // Control must still be forbidden while the window shows; otherwise the later check that
        // control returns would prove nothing.
        Assert.True(GM.ForbidControl);
        TestWorld.Press(key);
        // Waits until neither the window nor a game event is showing; the extra Step lets one more
        // frame pass before control is checked.
        TestWorld.RunUntil(() => !UI.IsShowingUI(window) && !UI.IsInGameEvent);
        Engine.Step();
        Assert.False(GM.ForbidControl);
        // Holding D for two frames must set the animator's move parameter to 1, which shows the
        // input reached the hero; releasing D and running two frames leaves no key held for the
        // next step.
        Input.SetKeyInternal(KeyCode.D, true);
        Engine.Run(2);
        Assert.Equal(1, Hero.AgentAnimator.GetInteger("move"));
        Input.SetKeyInternal(KeyCode.D, false);
        Engine.Run(2);
    }

    [Fact]
    public void TheMissionTipTutorialAndBookWindowsOpenFromTheirEventsAndHandControlBackWhenClosed()
    {
        StartSavedGame();

        // The JSON names the event class and its fields; ShowUpTip true is what should bring up
        // ChangeMissionWindow for mission 1.
        GameEventTests.RunHolder("{'className':'GE_ChangeMissionMark','MissionId':1,'ShowUpTip':true}");
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.ChangeMissionWindow));
        Engine.Step();
        CloseAndMove(EMenuType.ChangeMissionWindow, KeyCode.Return);

        // The tutorial takes confirm once its key hint has faded in.
        GameEventTests.RunHolder("{'className':'GE_TutorialWindow','TitleMLId':2122,'DescriptionMLId':1057,'VideoName':'Dodge'}");
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.TutorialWindowCtrl));
        // The KeyLayout child's CanvasGroup alpha is polled as the fade-in gauge; 0.5 is the
        // threshold the test waits for.
        CanvasGroup hint = UI.GetUI<TutorialWindowCtrl>(EMenuType.TutorialWindowCtrl).transform.Find("KeyLayout").GetComponent<CanvasGroup>();
        TestWorld.RunUntil(() => hint.alpha >= 0.5f);
        // While the tutorial shows, the game still counts as being in a game event, which
        // CloseAndMove then waits to clear.
        Assert.True(UI.IsInGameEvent);
        CloseAndMove(EMenuType.TutorialWindowCtrl, KeyCode.Return);

        // ParameterValue is passed as a string and typed as an MLId, so the book's content text
        // must equal the localized value for 1057.
        GameEventTests.RunHolder("{'className':'GE_OpenMenu','TargetMenu':'IntercationBookWindow','ParameterType':'MLId','ParameterValue':'1057'}");
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.IntercationBookWindow));
        Engine.Step();
        Assert.Equal(UI.UIMultipleLanguage.GetValueOfId(1057), UI.GetUI<IntercationBookWindow>(EMenuType.IntercationBookWindow).transform.Find("DestRoot/Viewport/Content").GetComponent<XTextMeshUGUI>().text);
        // The book window is closed with Escape, unlike the two windows above, which close with
        // Return.
        CloseAndMove(EMenuType.IntercationBookWindow, KeyCode.Escape);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RestingAtABrokenShrineOpensItsMenuWithoutThePotionRefill()
    {
        StartSavedGame();
        // The shrine is flagged broken before the hero reaches it, so the interaction that follows
        // must pick the broken menu.
        Singleton<StageManager>.Instance.CurrStage.Shrine.IsBrokenShrine = true;
        // Teleporting to x -10 brings the hero to where the interactive hint shows; J then
        // triggers the shrine.
        Singleton<BattleManager2D>.Instance.TeleportPlayerAgentTo(new Vector2(-10, 0));
        TestWorld.RunUntil(() => UI.IsShowingInteractiveHint);

        TestWorld.Press(KeyCode.J);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.FaneBrokenMenu));
        Engine.Step();

        Assert.False(UI.IsShowingUI(EMenuType.FaneMenu));
        // The broken menu is read through the FaneMenu component; its Root/AddPotion child must be
        // inactive, which is what leaves out the potion refill.
        Assert.False(UI.GetUI<FaneMenu>(EMenuType.FaneBrokenMenu).transform.Find("Root/AddPotion").gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AGainedStoryItemReachesTheStoryHudsABattleShowsAnOffScreenArrowAndTheConsoleTogglesTheMonitor()
    {
        StartSavedGame();
        ProtagRuntimeData data = Singleton<SaveDataManager>.Instance.CurrProtagData;
        // Gaining one of item 3003 must, after a single frame, show the scroll HUD at full alpha
        // and add a matching row to the story list HUD.
        data.ChangeStoryItemCount(3003, 1);
        Engine.Step();
        Transform scroll = UI.GetUI<StoryScrollCtrl>(EMenuType.StoryScrollHUD).transform.Find("Item");
        Assert.Equal(1f, scroll.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("灵力残片 × 1", scroll.Find("Name").GetComponent<XTextMeshUGUI>().text);
        Assert.Contains(UI.GetUI<StoryListHUD>(EMenuType.StoryListHUD).GetComponentsInChildren<StoryListItem>(true), i => i.DStoryItem == data.GetStoryItem(3003));
        // Waits up to 180 frames for the scroll to fade fully out before the battle part begins.
        TestWorld.RunUntil(() => scroll.GetComponent<CanvasGroup>().alpha <= 0f, 180);

        // A monster spawned far left of the hero at the right end is off screen: its arrow shows at the left edge.
        Hero.AgentAnimator.SetBool("inBattleStance", true);
        // Spawning at x -15 puts the monster on the hero's left; the test waits until any
        // ArrowHUDCtrl shows.
        Singleton<BattleManager2D>.Instance.EncounterWithEnemy(new SpawnInfo(2001, false, new Vector2(-15, 0)));
        TestWorld.RunUntil(() => Object.FindObjectsOfType<ArrowHUDCtrl>().Any(a => a.IsShowing));
        Engine.Step();
        // Single requires exactly one arrow showing; a negative anchored x places it left of its
        // anchor, on the monster's side.
        Assert.True(Object.FindObjectsOfType<ArrowHUDCtrl>().Single(a => a.IsShowing).GetComponent<RectTransform>().anchoredPosition.x < 0);

        UI.ShowUI(EMenuType.ConsoleCommand);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.ConsoleCommand));
        Engine.Step();
        ConsoleCtrlInGame console = UI.GetUI<ConsoleCtrlInGame>(EMenuType.ConsoleCommand);
        // onEndEdit is invoked directly as if "fps" had been typed and submitted; the same command
        // a second time hides the monitor.
        console.CommandField.onEndEdit.Invoke("fps");
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.GameMonitorHUD));
        Engine.Step();
        // The stage line names the current page id 1000 and the stage object's instance name with
        // its (Clone) suffix.
        Assert.Equal("当前page信息 CurrPageId:1000  CurrStageName: Stage_1000(Clone) ", UI.GetUI<GameMonitor>(EMenuType.GameMonitorHUD).TxtStage.text);
        console.CommandField.onEndEdit.Invoke("fps");
        TestWorld.RunUntil(() => !UI.IsShowingUI(EMenuType.GameMonitorHUD));
        Assert.Empty(Engine.Exceptions);
    }
}
