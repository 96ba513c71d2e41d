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
        BootTests.BootToTitle();
        new GameObject("Main Camera").AddComponent<Camera>().gameObject.AddComponent<CameraController2D>();
        Save.ReadAllSaveFiles();
        Save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        Save.CurrProtagData.PageId = pageId;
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

    /// <summary>Shows the console as its code expects and returns it once shown.</summary>
    private static ConsoleCtrlInGame ShowConsole()
    {
        UI.ShowUI(EMenuType.ConsoleCommand);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.ConsoleCommand));
        return UI.GetUI<ConsoleCtrlInGame>(EMenuType.ConsoleCommand);
    }

    /// <summary>Types a command into the console's field and ends the edit, as Enter does; returns the log text it added.</summary>
    private static string Type(ConsoleCtrlInGame console, string command)
    {
        string before = console.LogText.text;
        console.CommandField.text = command;
        console.CommandField.onEndEdit.Invoke(command);
        Engine.Step();
        return console.LogText.text.Substring(before.Length);
    }

    [Fact]
    public void ConsoleCommandsAddSoulsSetHpListTheCommandsAndRejectUnknownOnes()
    {
        StartSavedGame(1000);
        ConsoleCtrlInGame console = ShowConsole();

        System.Console.WriteLine("LOG[" + Type(console, "add soul 100") + "] " + Singleton<ManagerRoot>.Instance.GM.GamePhase + " " + string.Join("|", Engine.Exceptions));
        Assert.Equal(100, Save.CurrProtagData.Soul);
        Type(console, "sethp 7");
        Assert.Equal(7, Battle.PlayerCtrl.CurrentAgent.Properties.Hp.PropValue);
        string help = Type(console, "help");
        Assert.Contains("add soul [数量]", help);
        Assert.Contains("无效的命令: fly", Type(console, "fly"));
        Assert.Equal("", console.CommandField.text);
        Assert.Empty(Engine.Exceptions);
    }
}
