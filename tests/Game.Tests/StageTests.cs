using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Stages and pages: loading a saved page, transfer triggers, shrines and the stage rectangle.</summary>
public class StageTests
{
    private static StageManager Stages => Singleton<StageManager>.Instance;

    private static SaveDataManager Save => Singleton<SaveDataManager>.Instance;

    private static BaseAgent Hero => Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;

    /// <summary>Boots to the title, saves slot 0 at the given page and port, and starts that saved game as the title menu does.</summary>
    private static void StartSavedGame(int pageId, int portId)
    {
        BootTests.BootToTitle();
        Save.ReadAllSaveFiles();
        Save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        Save.CurrProtagData.PageId = pageId;
        Save.CurrProtagData.PortId = portId;
        Save.SaveCurrentData();
        Save.ReadAllSaveFiles();
        Save.PlayWithSaveSlot(0);
        Singleton<ManagerRoot>.Instance.GM.StartWithSelectedCharacter();
        WaitForStage();
    }

    /// <summary>Waits until the stage is ready and the game has placed the player (one frame later).</summary>
    private static void WaitForStage()
    {
        TestWorld.RunUntil(() => Stages.IsReady);
        Engine.Run(2);
    }

    /// <summary>The saved slot 0 as read back from its file.</summary>
    private static ProtagRuntimeData SavedSlot()
    {
        Save.ReadAllSaveFiles();
        return Save.GetGameData(0).CharaData;
    }

    [Fact]
    public void StartingASavedGameLoadsItsPageAtItsPort()
    {
        StartSavedGame(1001, 1);

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(1001, Stages.CurrPageId);
        Assert.Equal("Stage_1001(Clone)", Stages.CurrStageName);
        Assert.Equal(-15f, Hero.FeetPos.x);
        Assert.True(Hero.gameObject.activeSelf);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip != null && a.clip.name == "BGM_Stage");
        ProtagRuntimeData saved = SavedSlot();
        Assert.Equal(new[] { 1001, 1 }, new[] { saved.PageId, saved.PortId });
        Assert.Contains(1001, saved.TraveledPages);
    }

    [Fact]
    public void WalkingIntoATransferTriggerLoadsTheOtherPageAtItsPort()
    {
        StartSavedGame(1001, 1);
        Engine.Run(20);

        Singleton<BattleManager2D>.Instance.TeleportPlayerAgentTo(new Vector2(-18, 0));
        TestWorld.RunUntil(() => Stages.CurrPageId == 1000);
        WaitForStage();

        Assert.Empty(Engine.Exceptions);
        Assert.Equal("Stage_1000(Clone)", Stages.CurrStageName);
        Assert.Equal(15f, Hero.FeetPos.x);
        Assert.Equal(1001, Stages.LastPageId);
        ProtagRuntimeData saved = SavedSlot();
        Assert.Equal(new[] { 1000, 1 }, new[] { saved.PageId, saved.PortId });
    }
}
