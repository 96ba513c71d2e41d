/*
 * Drives the title screen with simulated key presses and checks menus, save slots and the settings
 * file. Every test starts from BootTests.BootToTitle, then alternates TestWorld.Press (key down
 * for one frame, up the next) with RunUntil waits on UIManager state, because menu changes land a
 * frame or more after the key. Results are read back from the Singleton instances (UIManager,
 * SaveDataManager, StageManager, ManagerRoot) and, for options, from the settings file on disk.
 * Every test ends by asserting that Engine.Exceptions stayed empty, so an error thrown inside a
 * frame fails the test even when the screens look right.
 */
using UnityEngine;
using Xunit;

/// <summary>The UI framework, the title screen, save-slot and character select, and the options, driven by keys from the title menu.</summary>
public class TitleTests
{
    /// <summary>
    /// Expression-bodied, so each access re-reads the singleton; this picks up the fresh instance
    /// that each test's boot creates after the static fields are cleared.
    /// </summary>
    private static UIManager UI => Singleton<UIManager>.Instance;

    private static GameManager GM => Singleton<ManagerRoot>.Instance.GM;

    /// <summary>Presses a key and waits until the menu shows.</summary>
    private static void PressTo(KeyCode key, EMenuType menu)
    {
        // Unlike TestWorld.PressTo, this steps no extra frame after the menu appears, so tests
        // that need the new menu to take input add an Engine.Step themselves.
        TestWorld.Press(key);
        // RunUntil throws after its default 600 frames, so a key that never opens the menu fails
        // the test here.
        TestWorld.RunUntil(() => UI.IsShowingUI(menu));
    }

    /// <summary>Presses a key the given number of times.</summary>
    private static void Tap(KeyCode key, int times = 1)
    {
        // Each press takes two frames; times of zero presses nothing.
        for (int i = 0; i < times; i++)
        {
            TestWorld.Press(key);
        }
    }

    /// <summary>The settings file as the game reads it.</summary>
    private static GameSettingSaveData SettingsFile()
    {
        GameSettingSaveData file = XUtil.ReadJDIFromFile<GameSettingSaveData>(Singleton<SaveDataManager>.Instance.GameSettingPath, out bool failed);
        // A failed read is a test failure, not a default settings object.
        Assert.False(failed);
        return file;
    }

    [Fact]
    public void NewGameFromTheTitleReachesTheGameSceneWithTheNewSaveInTheSlot()
    {
        BootTests.BootToTitle();

        PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        // The frame that TitleTests.PressTo leaves out, so the slot list takes the next Return.
        Engine.Step();
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.SelectCharacterMenu);
        TestWorld.Press(KeyCode.D);
        PressTo(KeyCode.Return, EMenuType.GameFirstTxtMenu);
        // Return is held down rather than pressed, because the first-text menu only moves on after
        // a held confirm.
        Input.SetKeyInternal(KeyCode.Return, true);
        int held = TestWorld.RunUntil(() => GM.GamePhase == EGamePhase.GameScene, 120);
        Input.SetKeyInternal(KeyCode.Return, false);

        Assert.Empty(Engine.Exceptions);
        // The hold must last at least 60 frames: if the game scene came after, say, 30 frames, the
        // hold requirement would not be in force and the range check fails.
        Assert.InRange(held, 60, 120);
        GameRuntimeData save = Singleton<SaveDataManager>.Instance.GetGameData(0);
        // Slot 0 and the current game are the same object, not copies.
        Assert.Same(Singleton<SaveDataManager>.Instance.CurrGameData, save);
        Assert.Equal(EProtagnist.XiaHouXue, save.CharaData.CharacterEnum);
        Assert.Equal((int)EDifficultyType.Normal, save.CharaData.Difficulty);
    }

    /// <summary>Saves a game in the slot through the game's own calls and shows the title again, as a later start would.</summary>
    private static void SaveSlotAndReshowTitle(int slot, int pageId, bool cleared = false)
    {
        SaveDataManager saves = Singleton<SaveDataManager>.Instance;
        saves.PlayWithSaveSlot_New(slot, EProtagnist.LuYunChuan);
        saves.CurrProtagData.PageId = pageId;
        saves.CurrProtagData.Cleared = cleared;
        saves.CurrProtagData.PlayedTime = 100f;
        saves.SaveCurrentData();
        // HideUI takes effect on the next frame, so the step lets the title close before ShowUI
        // opens it again with the new slot on disk.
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
        // The game phase changes before the stage has loaded the saved page, so a second wait is
        // needed for page 1001.
        TestWorld.RunUntil(() => Singleton<StageManager>.Instance.CurrPageId == 1001);

        Assert.Empty(Engine.Exceptions);
        Assert.Equal(2, Singleton<SaveDataManager>.Instance.CurrSlotIndex);
        // At least 100 rather than equal, since play time can only have grown since the save.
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
        // Moves from the first options row to the audio entry; later counts are relative to where
        // the cursor was left.
        Tap(KeyCode.S, 3);
        PressTo(KeyCode.Return, EMenuType.OptionAudioMenu);
        TestWorld.Press(KeyCode.A);
        PressTo(KeyCode.Escape, EMenuType.PauseOptionMenu);
        Tap(KeyCode.S, 2);
        PressTo(KeyCode.Return, EMenuType.OptionLanguageMenu);
        TestWorld.Press(KeyCode.S);
        // Read before confirming: the language switches as soon as the cursor moves, not on
        // Return.
        string second = ml.CurrentLanguage;
        PressTo(KeyCode.Return, EMenuType.PauseOptionMenu);
        // Leaving to the title is what writes the settings file checked below.
        PressTo(KeyCode.Escape, EMenuType.TitleMenu);

        GameSettingSaveData file = SettingsFile();
        Assert.NotEqual(first, second);
        Assert.Equal(second, file.ValidMLName);
        // One A press takes the saved volume to 0.99, checked within 0.001.
        Assert.Equal(0.99f, file.SoundVolume, 0.001f);

        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.PauseOptionMenu);
        Tap(KeyCode.S, 2);
        PressTo(KeyCode.Return, EMenuType.OptionLanguageMenu);
        // Moving again previews the other language, so the live value returns to the first one.
        TestWorld.Press(KeyCode.S);
        Assert.Equal(first, ml.CurrentLanguage);
        PressTo(KeyCode.Escape, EMenuType.PauseOptionMenu);
        // Escape drops the preview and restores the confirmed language.
        Assert.Equal(second, ml.CurrentLanguage);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void QuitFromTheTitleEndsTheLoop()
    {
        BootTests.BootToTitle();
        Tap(KeyCode.S, 3);

        // The key is never released; the loop must end on its own.
        Input.SetKeyInternal(KeyCode.Return, true);

        // Run stops after one frame, so the quit item acts on the first frame Return is down.
        Assert.Equal(1, Engine.Run(60));
        Assert.True(Engine.QuitRequested);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATipOverAMenuTakesConfirmAndCancelInTheMenuGoesBack()
    {
        BootTests.BootToTitle();
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.PauseOptionMenu);
        int submits = 0, cancels = 0;
        // Callbacks only count calls, so the test sees which of submit or cancel the tip ran.
        UI.ShowTip(1433, null, () => submits++, () => cancels++);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.CustomTipWindow));

        TestWorld.Press(KeyCode.Return);

        Assert.Equal(1, submits);
        Assert.False(UI.IsShowingUI(EMenuType.CustomTipWindow));
        Assert.True(UI.IsShowingUI(EMenuType.PauseOptionMenu));
        // Return opens the game options from this menu, so an unset mark shows the tip consumed
        // the key and the menu underneath got nothing.
        Assert.False(UI.GetUIVisibleMark(EMenuType.OptionGameMenu));
        PressTo(KeyCode.Escape, EMenuType.TitleMenu);
        Assert.False(UI.IsShowingUI(EMenuType.PauseOptionMenu));
        // Leaving the menu after the tip closed must not run the tip's cancel callback.
        Assert.Equal(0, cancels);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ShowAndHideAreAppliedInLateUpdateWithABackStackAndOneHandlerPerKey()
    {
        BootTests.BootToTitle();
        UI.ShowUI(EMenuType.PauseOptionMenu);
        // ShowUI marks the menu visible at once, but it is only showing after the next late
        // update.
        Assert.True(UI.GetUIVisibleMark(EMenuType.PauseOptionMenu));
        Assert.False(UI.IsShowingUI(EMenuType.PauseOptionMenu));
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.PauseOptionMenu));
        // Showing a menu replaces the title rather than stacking on top of it.
        Assert.False(UI.IsShowingUI(EMenuType.TitleMenu));

        // Escape gives both UI_Cancel and UI_Escape: the tip closes, the menu under it stays.
        int cancels = 0;
        UI.ShowTip(1433, null, () => { }, () => cancels++);
        TestWorld.RunUntil(() => UI.IsShowingUI(EMenuType.CustomTipWindow));
        TestWorld.Press(KeyCode.Escape);
        Assert.Equal(1, cancels);
        Assert.False(UI.IsShowingUI(EMenuType.CustomTipWindow));
        Assert.True(UI.IsShowingUI(EMenuType.PauseOptionMenu));

        UI.HideUI(EMenuType.PauseOptionMenu);
        // Hiding is also deferred: the menu still shows until the frame runs.
        Assert.True(UI.IsShowingUI(EMenuType.PauseOptionMenu));
        Engine.Step();
        Assert.False(UI.IsShowingUI(EMenuType.PauseOptionMenu));
        // The title comes back from the back stack once the menu above it is gone.
        Assert.True(UI.IsShowingUI(EMenuType.TitleMenu));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AUsedSlotAsksToHoldBeforeOverwritingAndAClearedSaveContinuesInANewWorld()
    {
        BootTests.BootToTitle();
        SaveDataManager saves = Singleton<SaveDataManager>.Instance;
        SaveSlotAndReshowTitle(1, 1001, true);

        TestWorld.Press(KeyCode.W);
        PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        Engine.Step();
        PressTo(KeyCode.Return, EMenuType.IntercationHoldTipWindow);
        TestWorld.Press(KeyCode.Escape);
        // Escape on the hold tip returns to the slot list and leaves the used slot untouched.
        Assert.False(UI.IsShowingUI(EMenuType.IntercationHoldTipWindow));
        Assert.True(UI.IsShowingUI(EMenuType.SelectSaveFileMenu));
        PressTo(KeyCode.Escape, EMenuType.TitleMenu);
        // The Cleared flag surviving shows nothing was overwritten.
        Assert.True(saves.GetGameData(1).CharaData.Cleared);

        PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        Engine.Step();
        TestWorld.Press(KeyCode.Return);
        TestWorld.Press(KeyCode.S);
        TestWorld.Press(KeyCode.Return);
        TestWorld.RunUntil(() => GM.GamePhase == EGamePhase.GameScene);

        Assert.Equal(1, saves.CurrSlotIndex);
        // Continuing a cleared save starts the next world: Worlds is 2 and Cleared is reset.
        Assert.Equal(2, saves.CurrProtagData.Worlds);
        Assert.False(saves.CurrProtagData.Cleared);
        Assert.Equal((int)EDifficultyType.Normal, saves.CurrProtagData.Difficulty);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TimeAttackStaysLockedUntilAClearAndTheStaffRollIsSkippedByHoldingConfirm()
    {
        BootTests.BootToTitle();
        TitleMenu title = UI.GetUI<TitleMenu>(EMenuType.TitleMenu);
        Tap(KeyCode.S, 4);
        // The lock tip shows while the cursor is on time attack, before any press.
        Assert.True(title.ObjTimeAttackTip.activeSelf);
        TestWorld.Press(KeyCode.Return);
        Engine.Step();
        // Only the visible mark is checked: a locked item must not even request the menu.
        Assert.False(UI.GetUIVisibleMark(EMenuType.TimeAttackMenu));
        Assert.True(UI.IsShowingUI(EMenuType.TitleMenu));

        Tap(KeyCode.W, 2);
        Assert.False(title.ObjTimeAttackTip.activeSelf);
        PressTo(KeyCode.Return, EMenuType.FinWindowCtrl);
        Input.SetKeyInternal(KeyCode.Return, true);
        int held = TestWorld.RunUntil(() => !UI.IsShowingUI(EMenuType.FinWindowCtrl), 200);
        Input.SetKeyInternal(KeyCode.Return, false);
        // The staff roll needs a hold of 120 to 200 frames before it closes.
        Assert.InRange(held, 120, 200);
        Assert.True(UI.IsShowingUI(EMenuType.TitleMenu));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void VideoOptionsAppliedInTheOptionsAreSavedOnLeaving()
    {
        BootTests.BootToTitle();
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.PauseOptionMenu);
        Tap(KeyCode.S, 4);
        PressTo(KeyCode.Return, EMenuType.OptionVideoMenu);
        // D, S, D changes two video rows; Return after moving down three more rows applies them.
        TestWorld.Press(KeyCode.D);
        TestWorld.Press(KeyCode.S);
        TestWorld.Press(KeyCode.D);
        Tap(KeyCode.S, 3);
        TestWorld.Press(KeyCode.Return);
        PressTo(KeyCode.Escape, EMenuType.PauseOptionMenu);
        PressTo(KeyCode.Escape, EMenuType.TitleMenu);

        // Read before the reset below, which overwrites both values.
        bool fullScreen = Screen.fullScreen;
        int width = Screen.width;
        // The display stand-in is static: put it back for the other tests.
        Screen.SetResolution(1920, 1080, true);

        GameSettingSaveData file = SettingsFile();
        // The applied 1600 by 900 windowed mode is saved only on leaving the options.
        Assert.Equal(1600, file.OptionResolutionX);
        Assert.Equal(900, file.OptionResolutionY);
        Assert.False(fullScreen);
        Assert.Equal(1600, width);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GameOptionsToggledInTheOptionsAreSavedOnLeaving()
    {
        BootTests.BootToTitle();
        GameSettingRuntimeData settings = Singleton<SaveDataManager>.Instance.GameSettings;
        bool showPlayer = settings.ShowPlayer, cameraShake = settings.EnableCameraShake;
        TestWorld.Press(KeyCode.S);
        PressTo(KeyCode.Return, EMenuType.PauseOptionMenu);
        PressTo(KeyCode.Return, EMenuType.OptionGameMenu);
        TestWorld.Press(KeyCode.D);
        // D flips the first row, then A seven rows down flips the second; both saved values must
        // be the inverse of the values read before.
        Tap(KeyCode.S, 7);
        TestWorld.Press(KeyCode.A);
        PressTo(KeyCode.Escape, EMenuType.PauseOptionMenu);
        PressTo(KeyCode.Escape, EMenuType.TitleMenu);

        GameSettingSaveData file = SettingsFile();
        Assert.Equal(!showPlayer, file.ShowPlayer);
        Assert.Equal(!cameraShake, file.EnableCameraShake);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Operator1OnAUsedSlotDeletesTheSaveAfterTheTip()
    {
        BootTests.BootToTitle();
        SaveDataManager saves = Singleton<SaveDataManager>.Instance;
        SaveSlotAndReshowTitle(4, 1001);
        TestWorld.Press(KeyCode.W);
        PressTo(KeyCode.Return, EMenuType.SelectSaveFileMenu);
        Engine.Step();

        // J on a used slot opens the delete tip rather than starting the slot.
        PressTo(KeyCode.J, EMenuType.IntercationTipWindow);
        TestWorld.Press(KeyCode.Return);

        Assert.Null(saves.GetGameData(4));
        // Deletion removes both the slot data and its file, and the slot list stays open.
        Assert.False(System.IO.File.Exists(saves.GetSaveFilePath(4)));
        Assert.True(UI.IsShowingUI(EMenuType.SelectSaveFileMenu));
        Assert.Empty(Engine.Exceptions);
    }
}
