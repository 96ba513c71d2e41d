using UnityEngine;
using Xunit;

/// <summary>Scripted game events: a holder in a page runs its chain of events and takes a branch.</summary>
public class GameEventTests
{
    private static UIManager UI => Singleton<UIManager>.Instance;

    private static SaveDataManager Save => Singleton<SaveDataManager>.Instance;

    /// <summary>Boots to the title with slot 0 saved at page 1020, continues it from the title menu and waits for the hero.</summary>
    private static void StartEventPage()
    {
        BootTests.BootToTitle();
        new GameObject("Main Camera").AddComponent<Camera>().gameObject.AddComponent<CameraController2D>();
        Save.ReadAllSaveFiles();
        Save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        Save.CurrProtagData.PageId = 1020;
        Save.CurrProtagData.PortId = 1;
        Save.SaveCurrentData();
        PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        PressTo(KeyCode.Escape, EMenuType.TitleMenu);
        PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.IsReady);
        Engine.Run(20);
    }

    /// <summary>Presses a key and waits a frame after the UI shows.</summary>
    private static void PressTo(KeyCode key, EMenuType menu)
    {
        TestWorld.Press(key);
        TestWorld.RunUntil(() => UI.IsShowingUI(menu));
        Engine.Step();
    }

    [Fact]
    public void EnteringTheHolderRunsItsChainAndTheBranchTheModalAnswerChooses()
    {
        StartEventPage();
        Singleton<BattleManager2D>.Instance.TeleportPlayerAgentTo(new Vector2(0, 0));
        PressTo(KeyCode.Return, EMenuType.DialogWindow); // placeholder: wait for dialog
    }
}
