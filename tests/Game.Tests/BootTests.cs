/*
 * Boots the game in the test world by calling the initializers GameInitialize calls, in the same
 * order, and running frames between them with Engine.Step or TestWorld.RunUntil wherever a later
 * step waits on an earlier one. All state sits in static singletons shared by every test, so
 * BootToTitle calls TestWorld.Reset before any of them is initialized, and the assembly turns off
 * parallel test runs so two boots never overlap. BootToTitle is public so other test classes start
 * from the title menu. The one test here checks the phase, the first-play flag and the title
 * music.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The boot behind the licence check: GameInitialize's remaining steps, in its order, up to the title screen.</summary>
public class BootTests
{
    /// <summary>Takes GameInitialize's steps after the Steam check, with frames between them as its yields give.</summary>
    public static void BootToTitle()
    {
        // Reset comes before any Init so no singleton keeps state from an earlier test.
        TestWorld.Reset();
        Singleton<GameInfo>.Instance.Initialize();
        MonoBehaviourSingleton<PreloadAssetMono>.Instance.Initialize();
        // RunUntil runs frames until its condition is true, so InitializeStep2 starts only after
        // the preload reports ready.
        TestWorld.RunUntil(() => MonoBehaviourSingleton<PreloadAssetMono>.Instance.IsReadyPreload);
        MonoBehaviourSingleton<PreloadAssetMono>.Instance.InitializeStep2();
        Engine.Step();
        Singleton<ManagerRoot>.Instance.Init();
        Engine.Step();
        AbsSingleton<ConfigManager>.Instance.Init();
        Engine.Step();
        // Save data is set up only once both hold: GlobalCfg is set and every config table is
        // ready.
        TestWorld.RunUntil(() => Singleton<ManagerRoot>.Instance.GlobalCfg != null && AbsSingleton<ConfigManager>.Instance.IsReady);
        Singleton<SaveDataManager>.Instance.Init();
        Engine.Step();
        Singleton<UIManager>.Instance.Init();
        // The null test comes first so isReady is read only once UIMultipleLanguage exists; the
        // audio setup below comes only after the language text is ready.
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.UIMultipleLanguage != null && Singleton<UIManager>.Instance.UIMultipleLanguage.isReady);
        Singleton<AudioClipPool>.Instance.Init();
        Singleton<AudioManager>.Instance.Init();
        Engine.Step();
        Singleton<FXManager>.Instance.Init();
        Engine.Step();
        Singleton<SpriteFxManager>.Instance.Init();
        Engine.Step();
        Singleton<UserInputManager>.Instance.Init();
        Engine.Step();
        // The game manager's input handler is registered only after UserInputManager.Init has run.
        Singleton<UserInputManager>.Instance.AddButtonStateListoner(Singleton<ManagerRoot>.Instance.GM.HandleInputCommands);
        Engine.Step();
        Singleton<StageManager>.Instance.Init();
        Engine.Step();
        Singleton<BattleManager2D>.Instance.Init();
        Engine.Step();
        Singleton<RewardManager>.Instance.Init();
        Engine.Step();
        // A second wait: the preload and the UI pool's sprites must both be valid before
        // AfterInitExecute is called.
        TestWorld.RunUntil(() => MonoBehaviourSingleton<PreloadAssetMono>.Instance.IsReadyPreload && Singleton<UIPool>.Instance.IsSpriteValid);
        Singleton<UIManager>.Instance.AfterInitExecute();
        // The last step runs as a coroutine on GM, so its yield puts a frame between this call and
        // the phase change that RunUntil waits for.
        Singleton<ManagerRoot>.Instance.GM.StartCoroutine(EnterTitle());
        TestWorld.RunUntil(() => Singleton<ManagerRoot>.Instance.GM.GamePhase == EGamePhase.TitleScreen);
        // Read after the phase change; the test below expects this flag to be false once
        // BootToTitle returns.
        if (Singleton<SaveDataManager>.Instance.GameSettings.IsFirstPlay)
        {
            // A first play asks for the language over the title menu; confirming it shows the title.
            TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(EMenuType.OptionLanguageMenu));
            TestWorld.Press(KeyCode.Return);
        }
        // Both paths end here, waiting until the title menu is on screen.
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(EMenuType.TitleMenu));
    }

    /// <summary>GameInitialize's last step, from its coroutine after one more frame.</summary>
    private static IEnumerator EnterTitle()
    {
        // A null yield resumes the coroutine on the next frame.
        yield return null;
        Singleton<ManagerRoot>.Instance.GM.GamePhase = EGamePhase.TitleScreen;
        Singleton<ManagerRoot>.Instance.GM.LoadGameScene("GameScene");
    }

    [Fact]
    public void BootReachesTheTitleMenuWithItsMusic()
    {
        BootToTitle();

        Assert.Empty(Engine.Exceptions);
        Assert.True(Singleton<UIManager>.Instance.IsShowingUI(EMenuType.TitleMenu));
        Assert.Equal(EGamePhase.TitleScreen, Singleton<ManagerRoot>.Instance.GM.GamePhase);
        Assert.False(Singleton<SaveDataManager>.Instance.GameSettings.IsFirstPlay);
        string bgm = Singleton<ManagerRoot>.Instance.GlobalCfg.TitleBGMName;
        Assert.Equal("BGM_Title", bgm);
        // The music is polled with RunUntil over every AudioSource rather than asserted at once,
        // so it may start some frames after the menu.
        TestWorld.RunUntil(() => Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == bgm));
    }
}
