/*
 * Runs the startup sequence. Start runs as a coroutine and starts ShowLogo alongside it. It then
 * initializes the game's singleton managers in a fixed order, yielding a frame between steps and
 * polling readiness flags before continuing. The two coroutines share _finishLogoShow, which
 * ShowLogo sets at its end. Start waits for that flag before it switches to the title phase and
 * loads the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameInitialize : MonoBehaviour {

	public Image ZalriVanLogo;
	public Image WildFireLogo;

    public LaunchLoadingScreenCtrl LaunchLoading;
    /// <summary>
    /// Counts unscaled seconds across both logo phases and is never reset, so the second phase's
    /// limit is the sum of both durations.
    /// </summary>
    private float _logoTimer;
    private bool _finishLogoShow;
    public string GameSceneName = "GameScene";
    public float ZalrivanLogoTime = 4.0f;//顯示時間
    public float WildFireLogoTime = 6.0f;//顯示時間

    /// <summary>
    /// True only once the multi-language UI component exists and reports ready, and the config
    /// manager is ready too.
    /// </summary>
    private bool IsUIComponentReady
    {
        get
        {
            return Singleton<UIManager>.Instance.UIMultipleLanguage != null
                && Singleton<UIManager>.Instance.UIMultipleLanguage.isReady
                            && AbsSingleton<ConfigManager>.Instance.IsReady;
        }
    }

    IEnumerator Start()
    {
        Application.targetFrameRate = 120;
        StartCoroutine(ShowLogo());

        Singleton<PlatformManager>.Instance.Init();
        if (!Singleton<PlatformManager>.Instance.IsInited)
        {
            Application.Quit();
        }

        yield return null;

        Singleton<GameInfo>.Instance.Initialize();

        Debug.Log("Game start=>" + Time.realtimeSinceStartup);

        MonoBehaviourSingleton<PreloadAssetMono>.Instance.Initialize();
        // The Initialize call alone does not make the preload ready, so this loop polls every
        // frame until it is ready.
        while (!MonoBehaviourSingleton<PreloadAssetMono>.Instance.IsReadyPreload)
        {
            yield return null;
        }
        Debug.Log(" Preload Assets is Ready!");
        MonoBehaviourSingleton<PreloadAssetMono>.Instance.InitializeStep2();

        yield return null;

        Singleton<ManagerRoot>.Instance.Init();

        yield return null;

        AbsSingleton<ConfigManager>.Instance.Init();

        yield return null;


        // Both the global config on ManagerRoot and ConfigManager are required before save data
        // and the UI are initialized.
        while (Singleton<ManagerRoot>.Instance.GlobalCfg == null
            || !AbsSingleton<ConfigManager>.Instance.IsReady)
        {
            yield return null;
        }

        Singleton<SaveDataManager>.Instance.Init();

        yield return null;

        Singleton<UIManager>.Instance.Init();
        while (!IsUIComponentReady)
        {
            yield return null;
        }

        Debug.Log(" UIManager is Ready!");

        Singleton<AudioClipPool>.Instance.Init();
        Singleton<AudioManager>.Instance.Init();

        yield return null;

        Singleton<FXManager>.Instance.Init();

        yield return null;

        Singleton<SpriteFxManager>.Instance.Init();
        yield return null;

		Singleton<UserInputManager>.Instance.Init();
		yield return null;

		// This uses ManagerRoot's GM, so it must stay after ManagerRoot.Init and after
		// UserInputManager.Init.
		Singleton<UserInputManager>.Instance.AddButtonStateListoner(Singleton<ManagerRoot>.Instance.GM.HandleInputCommands);
		yield return null;

        Singleton<StageManager>.Instance.Init();
        yield return null;

        Singleton<BattleManager2D>.Instance.Init();

        yield return null;

        Singleton<RewardManager>.Instance.Init();

        yield return null;
        // Waits again for the preload, and also for the UIPool sprites, before the UI's post-init
        // step runs.
        while (!MonoBehaviourSingleton<PreloadAssetMono>.Instance.IsReadyPreload
            || !Singleton<UIPool>.Instance.IsSpriteValid
        )
        {
            yield return null;
        }
        Debug.Log(" Preload Assets is Ready!");

        Singleton<UIManager>.Instance.AfterInitExecute();

        yield return null;

        // Even when loading finishes early, the scene load waits for the logo sequence, which
        // takes 4 + 6 = 10 unscaled seconds with the defaults.
        while (!_finishLogoShow)
        {
            yield return null;
        }
        Singleton<ManagerRoot>.Instance.GM.GamePhase = EGamePhase.TitleScreen;
        Singleton<ManagerRoot>.Instance.GM.LoadGameScene(GameSceneName);
    }

    IEnumerator ShowLogo()
    {
        // Unscaled time keeps the logo durations independent of Time.timeScale.
        while (_logoTimer < ZalrivanLogoTime)
        {
            _logoTimer += Time.unscaledDeltaTime;
            yield return null;
        }

        ShowWildFireLogo();

        yield return null;

        while (_logoTimer < ZalrivanLogoTime + WildFireLogoTime)
        {
            _logoTimer += Time.unscaledDeltaTime;
            yield return null;
        }

        ShowLoadingIcon();
        _finishLogoShow = true;
    }

    void ShowWildFireLogo()
    {
        // The implicit bool check skips the step when no Image is assigned.
        if (WildFireLogo && WildFireLogo.enabled == false)
            WildFireLogo.enabled = true;
    }

    void ShowLoadingIcon()
    {
        if (LaunchLoading && LaunchLoading.gameObject.activeSelf == false)
            LaunchLoading.gameObject.SetActive(true);       
    }
}
