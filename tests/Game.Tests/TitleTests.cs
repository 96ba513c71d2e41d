using UnityEngine;
using Xunit;

/// <summary>The UI framework, the title screen, save-slot and character select, and the options, driven by keys from the title menu.</summary>
public class TitleTests
{
    private static UIManager UI => Singleton<UIManager>.Instance;

    private static GameManager GM => Singleton<ManagerRoot>.Instance.GM;

    /// <summary>Presses a key and waits until the menu shows.</summary>
    private static void PressTo(KeyCode key, EMenuType menu)
    {
        TestWorld.Press(key);
        TestWorld.RunUntil(() => UI.IsShowingUI(menu));
    }

    [Fact]
    public void NewGameFromTheTitleReachesTheGameSceneWithTheNewSaveInTheSlot()
    {
        BootTests.BootToTitle();

        PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        Engine.Step();
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.SelectCharacterMenu);
        TestWorld.Press(KeyCode.D);
        PressTo(KeyCode.Return, EMenuType.GameFirstTxtMenu);
        Input.SetKeyInternal(KeyCode.Return, true);
        int held = TestWorld.RunUntil(() => GM.GamePhase == EGamePhase.GameScene, 120);
        System.Console.WriteLine("DBG held " + held);
        Input.SetKeyInternal(KeyCode.Return, false);

        Assert.Empty(Engine.Exceptions);
        GameRuntimeData save = Singleton<SaveDataManager>.Instance.GetGameData(0);
        Assert.Equal(EProtagnist.XiaHouXue, save.CharaData.CharacterEnum);
        Assert.Equal((int)EDifficultyType.Normal, save.CharaData.Difficulty);
    }

    /// <summary>Saves a game in the slot through the game's own calls and shows the title again, as a later start would.</summary>
    private static void SaveSlotAndReshowTitle(int slot, int pageId)
    {
        SaveDataManager saves = Singleton<SaveDataManager>.Instance;
        saves.PlayWithSaveSlot_New(slot, EProtagnist.LuYunChuan);
        saves.CurrProtagData.PageId = pageId;
        saves.CurrProtagData.PlayedTime = 100f;
        saves.SaveCurrentData();
        UI.HideUI(EMenuType.TitleMenu);
        Engine.Step();
        UI.ShowUI(EMenuType.TitleMenu);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.TitleMenu));
    }

    [Fact]
    public void ContinueFromTheTitleLoadsTheSavedSlotIntoTheGameScene()
    {
        BootTests.BootToTitle();
        SaveSlotAndReshowTitle(2, 1001);

        PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        Engine.Step();
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => GM.GamePhase == EGamePhase.GameScene);
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.CurrPageId == 1001);

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(2, Singleton<SaveDataManager>.Instance.CurrSlotIndex);
        Assert.True(Singleton<SaveDataManager>.Instance.CurrProtagData.PlayedTime >= 100f);
    }

    [Fact]
    public void OptionsFromTheTitleSaveTheVolumeAndLanguageAndCancelRestoresTheLanguage()
    {
        BootTests.BootToTitle();
        MultipleLanguageSystem ml = UI.UIMultipleLanguage;
        string first = ml.CurrentLanguage;

        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.PauseOptionMenu);
        TestWorld.Press(KeyCode.S);
        TestWorld.Press(KeyCode.S);
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.OptionAudioMenu);
        TestWorld.Press(KeyCode.A);
        System.Console.WriteLine("DBG vol " + Singleton<AudioManager>.Instance.GetSoundVolume);
        TestWorld.Press(KeyCode.Escape); Engine.Step();
        System.Console.WriteLine("DBG " + UI.IsShowingUI(EMenuType.PauseOptionMenu) + UI.IsShowingUI(EMenuType.TitleMenu)+ UI.IsShowingUI(EMenuType.OptionAudioMenu));
        TestWorld.Press(KeyCode.S);
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.OptionLanguageMenu);
        TestWorld.Press(KeyCode.S);
        string second = ml.CurrentLanguage;
        PressTo(KeyCode.Return, EMenuType.PauseOptionMenu);
        PressTo(KeyCode.Escape, EMenuType.TitleMenu);

        GameSettingSaveData file = XUtil.ReadJDIFromFile<GameSettingSaveData>(Singleton<SaveDataManager>.Instance.GameSettingPath, out bool failed);
        Assert.False(failed);
        Assert.NotEqual(first, second);
        Assert.Equal(second, file.ValidMLName);
        Assert.Equal(0.99f, file.SoundVolume, 0.001f);

        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.PauseOptionMenu);
        TestWorld.Press(KeyCode.S);
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.OptionLanguageMenu);
        TestWorld.Press(KeyCode.S);
        Assert.Equal(first, ml.CurrentLanguage);
        PressTo(KeyCode.Escape, EMenuType.PauseOptionMenu);
        Assert.Equal(second, ml.CurrentLanguage);
        Assert.Empty(Engine.Exceptions);
    }
}
