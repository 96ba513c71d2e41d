using UnityEngine;
using Xunit;

/// <summary>Rewards, souls, potions and items; level-up; artifacts and their skill trees.</summary>
public class ItemTests
{
    private static UIManager UI => Singleton<UIManager>.Instance;

    /// <summary>Boots to the title and starts a new game in slot 0 as the character select does.</summary>
    private static ProtagRuntimeData NewGame()
    {
        BootTests.BootToTitle();
        SaveDataManager save = Singleton<SaveDataManager>.Instance;
        save.ReadAllSaveFiles();
        save.PlayWithSaveSlot_New(0, EProtagnist.LuYunChuan);
        return save.CurrProtagData;
    }

    [Fact]
    public void SkillTreeWindowActivatesRefusesAndUndoesNodes()
    {
        ProtagRuntimeData data = NewGame();
        Artifact.Artifact sword = data.AddArtifact("Sword");
        sword.RemainMana = 100;
        data.ModifySoul(300);
        UI.ShowUI<ArtifactSkillWindow>(EMenuType.ArtifactSkillWindow, (w, info) =>
        {
            if (w)
                w.RefreshArtifact(sword);
        });
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.ArtifactSkillWindow));

        TestWorld.Press(KeyCode.D);
        TestWorld.Press(KeyCode.Return);
        Assert.True(sword.GetSkillNode("A").IsActivated);
        Assert.Equal(200, data.Soul);
        Assert.Equal(120, sword.ManaCapacity);
        Assert.Equal(100, sword.RemainMana);

        TestWorld.Press(KeyCode.D);
        TestWorld.Press(KeyCode.D);
        TestWorld.Press(KeyCode.Return);
        Assert.False(sword.GetSkillNode("C").IsActivated);
        Assert.True(UI.IsShowingUI(EMenuType.CustomTipWindow));
        TestWorld.Press(KeyCode.Escape);

        Assert.Empty(Engine.Exceptions);
    }
}
